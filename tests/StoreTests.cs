/*
 * These tests check that RssFeedsHandler and History persist their changes. Each change is made on
 * one instance and then checked on a freshly loaded one, so the change must have reached the
 * backing file. The constructor calls Clean, and because xUnit builds a new instance for each test
 * method, this runs before every test. The last test also checks that a file which fails to read
 * or write does not leave the history blocked for another thread.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using static doppler.Helpers;

namespace doppler
{
	public class StoreTests
	{
		public StoreTests()
		{
			Clean();
		}

		/// <summary>
		/// Builds a feed with the given Url and one item per link, with no other fields set.
		/// </summary>
		static RssFeed Feed(string url, params string[] links)
		{
			RssFeed feed = new RssFeed();
			feed.Url = url;
			feed.Items = new RssItems();
			foreach(string link in links)
			{
				RssItem item = new RssItem();
				item.Link = link;
				feed.Items.Add(item);
			}
			return feed;
		}

		[Fact]
		public void The_feeds_store_keeps_each_change_through_save_and_load()
		{
			RssFeedsHandler handler = RssFeedsHandler.load();
			Assert.Empty(handler.rssFeeds);
			handler.AddItem(Feed("a", "a1", "a2"));
			handler.AddItem(Feed("b"));
			handler.AddItem(Feed("c"));

			// The handler is reloaded so that the check sees what AddItem saved.
			handler = RssFeedsHandler.load();
			Assert.True(handler.feedExist("c"));
			Assert.False(handler.feedExist("x"));
			Assert.Equal(2, handler.getFeed("a").Items.Count);
			// For an unknown URL, getFeed returns a feed whose Url is null, not null itself.
			Assert.Null(handler.getFeed("x").Url);

			RssFeed read = Feed("a", "a1");
			read.Items[0].Read = true;
			// The handler must find the stored feed and items from these fresh copies, which carry
			// only the feed Url and each item's Link.
			handler.UpdateRssItem(read, read.Items[0]);
			handler.DeleteRssItem(read, Feed("a", "a2").Items[0]);
			RssFeed renamed = Feed("b");
			renamed.Title = "B";
			// UpdateItem takes the current URL and the replacement feed.
			handler.UpdateItem("b", renamed);
			handler = RssFeedsHandler.load();
			Assert.True(handler.getFeed("a").Items[0].Read);
			Assert.Equal(1, handler.getFeed("a").Items.Count);
			Assert.Equal("B", handler.getFeed("b").Title);

			handler.DeleteItem("c");
			// With c already removed by URL, index 0 is feed a, so only b remains.
			handler.DeleteItem(0);
			handler = RssFeedsHandler.load();
			Assert.Equal("b", handler.rssFeeds[0].Url);
			Assert.Equal(1, handler.rssFeeds.Count);
		}

		static HistoryItem Item(string guid, string fileName, string feedUrl)
		{
			HistoryItem item = new HistoryItem();
			item.guid = guid;
			item.FileName = fileName;
			item.FeedUrl = feedUrl;
			return item;
		}

		[Fact]
		public void The_history_keeps_each_change_in_its_file()
		{
			History history = new History();
			Assert.Empty(history.historyList);
			history.AddItem(Item("g1", "one.mp3", "a"));
			history.AddItem(Item("g2", "two.mp3", "a"));
			history.AddItem(Item("g3", "three.mp3", "b"));

			// A second instance reads the same file and sees every item the first one added.
			History other = new History();
			Assert.True(other.itemGUIDExists("g3"));
			Assert.False(other.itemGUIDExists("g4"));
			Assert.True(other.itemURLExists("two.mp3"));
			// itemURLExists matches on FileName, not guid.
			Assert.False(other.itemURLExists("g2"));
			Assert.Equal(2, other.getHistoryItems("a").Count);

			// The item matches by FileName alone, and true reports that an item was removed.
			Assert.True(history.DeleteItem(Item(null, "one.mp3", null)));
			Assert.True(history.DeleteItemByGuid("g3"));
			Assert.False(history.DeleteItemByGuid("g3"));
			// other loaded before the deletions, so it must ReRead to see them.
			other.ReRead();
			Assert.Equal("g2", other.historyList[0].guid);
			Assert.Equal(1, other.historyList.Count);

			history.ClearAll();
			Assert.Empty(new History().historyList);
		}

		[Fact]
		public void A_history_file_that_fails_to_read_or_write_leaves_the_history_free_for_others()
		{
			// The history is kept as history.xml in Settings.DownloadLocation.
			string file = Path.Combine(new Settings().DownloadLocation, "history.xml");
			// The root element is never closed, so reading fails.
			File.WriteAllText(file, "<ArrayOfHistoryItem>");
			Assert.ThrowsAny<InvalidOperationException>(() => new History());
			File.Delete(file);
			History history = new History();
			// A directory at the file's path makes writing fail.
			Directory.CreateDirectory(file);
			Assert.ThrowsAny<Exception>(() => history.AddItem(Item("g1", "one.mp3", "a")));
			// Removing the directory frees the path again for the thread below.
			Directory.Delete(file);

			// Another thread waits for the history while one holds it
			Assert.True(Task.Run(() => new History().AddItem(Item("g1", "one.mp3", "a"))).Wait(5000));
		}
	}
}
