/*
 * These tests check RssReader.Retrieve against feeds written as local files and reached through
 * file URIs. Each test builds a reader over a freshly loaded RssFeedsHandler and a new
 * FeedHandler, calls Retrieve, and checks the fields of the returned RssFeed. The cases cover an
 * RSS 2.0 channel, an RSS 1.0 document read with RdfMode set, and three kinds of failure.
 */
using System;
using System.Linq;
using Xunit;
using static doppler.Helpers;

namespace doppler
{
	public class RssReaderTests
	{
		/// <summary>
		/// Writes the XML through Helpers.Write and gives a new FeedItem the returned path as an
		/// absolute file URI, so Retrieve is handed a URL rather than a path.
		/// </summary>
		static FeedItem Feed(string name, string xml)
		{
			FeedItem feedItem = new FeedItem();
			feedItem.Url = new Uri(Write(name, xml)).AbsoluteUri;
			return feedItem;
		}

		[Fact]
		public void Retrieve_reads_an_rss_2_channel_and_its_items()
		{
			FeedItem feedItem = Feed("rss2.xml", "<rss version='2.0'><channel><title>T</title><link>http://t/</link>"
				+ "<item><title>A</title><link>http://t/a</link><description>about a</description><pubDate>Tue, 08 Dec 2026 09:00:00 GMT</pubDate>"
				+ "<guid>g-a</guid><enclosure url='http://t/a.exe'/><enclosure url='http://t/a.mp3'/></item>"
				+ "<item><title>B</title><link>http://t/b</link></item></channel></rss>");

			RssFeed feed = new RssReader(RssFeedsHandler.load(), new FeedHandler()).Retrieve(feedItem, false);

			Assert.Null(feed.ErrorMessage);
			// The feed's Url echoes the requested URL, while Link comes from the channel.
			Assert.Equal(new[] { feedItem.Url, "T", "http://t/" }, new[] { feed.Url, feed.Title, feed.Link });
			RssItem a = feed.Items[0], b = feed.Items[1];
			// Pubdate must equal the source text, so it is kept as a string and not parsed.
			Assert.Equal(new[] { "A", "http://t/a", "about a", "Tue, 08 Dec 2026 09:00:00 GMT", "g-a" }, new[] { a.Title, a.Link, a.Description, a.Pubdate, a.Guid });
			// Both enclosures must be kept, in document order.
			Assert.Equal(new[] { "http://t/a.exe", "http://t/a.mp3" }, a.Enclosures.Cast<EnclosureItem>().Select(e => e.EnclosureURL));
			// Without a guid the link stands for it; without enclosures there is no list
			Assert.Equal("http://t/b", b.Guid);
			Assert.Null(b.Enclosures);
		}

		[Fact]
		public void Retrieve_in_RdfMode_reads_rss_1_items_beside_the_channel()
		{
			RssReader reader = new RssReader(RssFeedsHandler.load(), new FeedHandler());
			// RdfMode is set before Retrieve because RSS 1.0 items sit beside the channel element,
			// not inside it.
			reader.RdfMode = true;

			RssFeed feed = reader.Retrieve(Feed("rss1.xml", "<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns='http://purl.org/rss/1.0/'"
				+ " xmlns:dc='http://purl.org/dc/elements/1.1/'><channel><title>R</title><link>http://r/</link></channel>"
				+ "<item><title>X</title><link>http://r/x</link><dc:date>2026-12-08</dc:date></item></rdf:RDF>"), false);

			Assert.Equal("R", feed.Title);
			RssItem x = feed.Items.Cast<RssItem>().Single();
			// The item has no guid, so Guid falls back to its link, and Pubdate comes from
			// dc:date.
			Assert.Equal(new[] { "X", "http://r/x", "2026-12-08" }, new[] { x.Title, x.Guid, x.Pubdate });
		}

		/// <summary>
		/// The three failures are a missing file, XML that is never closed, and an rss root that
		/// has no channel.
		/// </summary>
		[Theory]
		[InlineData("missing.xml", null)]
		[InlineData("bad.xml", "<rss><channel>")]
		[InlineData("nochannel.xml", "<rss version='2.0'><item><title>A</title></item></rss>")]
		public void Retrieve_reports_a_failure_in_its_message_and_its_Error_event_and_stores_nothing(string name, string xml)
		{
			Clean();
			FeedItem feedItem = new FeedItem();
			// In the missing case the URL names a file that the test never writes.
			feedItem.Url = xml == null ? new Uri(System.IO.Path.GetTempPath() + "podcast-tests/none/" + name).AbsoluteUri : Feed(name, xml).Url;
			RssFeedsHandler handler = RssFeedsHandler.load();
			RssReader reader = new RssReader(handler, new FeedHandler());
			string raised = null;
			// Captures the Error message so it can be compared with the feed's ErrorMessage.
			reader.Error += (sender, e) => raised = e.Message;

			RssFeed feed = reader.Retrieve(feedItem, true);

			Assert.NotEmpty(feed.ErrorMessage);
			Assert.Equal(feed.ErrorMessage, raised);
			// Retrieve was called with true, yet no feed may be stored under the failed URL.
			Assert.False(handler.feedExist(feedItem.Url));
		}
	}
}
