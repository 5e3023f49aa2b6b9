/*
 * Runs one command from the command line, either through a dialog or as a console job. Every
 * command shares one FeedHandler loaded from the subscriptions file. The browse and import
 * commands add feeds through subscribe, which stores each feed and prints it. The read and preview
 * commands look up their URL through subscribed and load the feeds store themselves. Results and
 * errors go to the console, and a dialog closed without OK changes nothing.
 */
using System;
using System.Windows.Forms;

namespace doppler
{
	/// <summary>
	/// Starts the program with the command given in its arguments
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			// Built before the switch, so every command, the usage text included, first reads
			// feeds.xml; the Settings it creates also makes the download folder.
			FeedHandler feedHandler = new FeedHandler();
			// The command with the count of its words, so that one missing a word shows the usage
			switch(args.Length == 0 ? "" : args[0] + " " + args.Length)
			{
				case "browse 1":
					frmBrowseOpml browse = new frmBrowseOpml();
					// Only OK subscribes; closing the dialog any other way subscribes none of the
					// checked feeds.
					if(browse.ShowDialog() == DialogResult.OK)
					{
						foreach(FeedItem feedItem in browse.selectedFeeds)
							subscribe(feedHandler, feedItem);
					}
					break;
				case "bloglines 3":
					frmBlogLinesCategory category = new frmBlogLinesCategory();
					category.strUsername = args[1];
					category.strPassword = args[2];
					if(category.ShowDialog() == DialogResult.OK)
						Console.WriteLine(category.strPath);
					break;
				case "import 2":
					OpmlFeed opmlFeed = new OpmlReader().Retrieve(args[1]);
					if(opmlFeed.ErrorMessage != null)
						Console.WriteLine(opmlFeed.ErrorMessage);
					else
					{
						foreach(OpmlOutline opmlOutline in opmlFeed.Outlines)
						{
							FeedItem feedItem = new FeedItem();
							feedItem.Title = opmlOutline.Title;
							feedItem.Url = opmlOutline.xmlUrl;
							subscribe(feedHandler, feedItem);
						}
					}
					break;
				case "read 2":
					RssFeedsHandler rssFeedsHandler = RssFeedsHandler.load();
					// With blnStore set, the fresh items take their Read flags from the stored
					// copy and the feed is saved, so posts already read open as read; the form
					// gets that same store.
					RssFeed rssFeed = new RssReader(rssFeedsHandler, feedHandler).Retrieve(subscribed(feedHandler, args[1]), true);
					if(rssFeed.ErrorMessage != null)
						Console.WriteLine(rssFeed.ErrorMessage);
					else
						new frmTextReader(rssFeed, rssFeedsHandler).ShowDialog();
					break;
				case "preview 3":
					Settings settings = new Settings();
					// args[2] must parse as an int, and the parse runs before the Preview is
					// built.
					new Preview(int.Parse(args[2]), args[1], settings.DownloadLocation, subscribed(feedHandler, args[1]), feedHandler, RssFeedsHandler.load()).readRss();
					break;
				default:
					Console.WriteLine("Usage:");
					Console.WriteLine("  browse                     browse a podcast directory and subscribe the checked feeds");
					Console.WriteLine("  bloglines USER PASSWORD    pick a folder of the user's Bloglines subscriptions");
					Console.WriteLine("  import FILE-OR-URL         subscribe the feeds of an opml file");
					Console.WriteLine("  read FEEDURL               read a feed's posts");
					Console.WriteLine("  preview FEEDURL MAXMB      download and open the first enclosure of a feed");
					break;
			}
		}

		/// <summary>
		/// AddItem skips a URL that is already subscribed, but the line is printed anyway, so the
		/// output lists every feed offered, not only the new ones.
		/// </summary>
		private static void subscribe(FeedHandler feedHandler, FeedItem feedItem)
		{
			feedHandler.AddItem(feedItem);
			Console.WriteLine(feedItem.Title + "\t" + feedItem.Url);
		}

		/// <summary>
		/// The subscribed feed with this URL, or a new one where there is none
		/// </summary>
		private static FeedItem subscribed(FeedHandler feedHandler, string strUrl)
		{
			// A URL that isn't subscribed yields a FeedItem holding only its Url, so read and
			// preview also work on feeds that were never subscribed.
			FeedItem feedItem = feedHandler.feedList.getByUrl(strUrl);
			if(feedItem == null)
			{
				feedItem = new FeedItem();
				feedItem.Url = strUrl;
			}
			return feedItem;
		}
	}
}
