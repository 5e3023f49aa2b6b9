/*
 * Downloads a feed through a WebRequest and parses it with XPath into an RssFeed with items and
 * their enclosures. With the store flag set, it then merges the result with the feeds store.
 * RdfMode must be set before Retrieve, because it switches every path to the RSS 1.0 layout.
 * Download and parse failures are caught: raiseError puts the message on the returned feed and
 * raises Error, so callers check ErrorMessage.
 */
namespace doppler
{
	using System;
	using System.Net;
	using System.Xml;

	/// <summary>
	/// 
	/// Class to read in an rss feed, RSS 2.0 or, in RdfMode, RSS 1.0
	/// 
	/// </summary>
	public class RssReader
	{
		public event RssReaderErrorEventHandler Error;

		public bool RdfMode
		{
			get {return rdfMode;}
			set {rdfMode = value;}
		}

		private bool rdfMode;
		private RssFeedsHandler rssFeedsHandler;

		public RssReader(RssFeedsHandler rssFeedsHandlerIn, FeedHandler feedHandlerIn)
		{
			rssFeedsHandler = rssFeedsHandlerIn;
		}

		/// <summary>
		/// 
		/// Downloads and parses the feed; with blnStore the feed is saved into the feeds store,
		/// its items keeping what the stored copy says of their Read
		/// 
		/// </summary>
		public RssFeed Retrieve(FeedItem feedItem, bool blnStore)
		{
			RssFeed rssFeed = new RssFeed();
			rssFeed.Url = feedItem.Url;
			rssFeed.Items = new RssItems();
			WebResponse response = null;
			try
			{
				WebRequest request = WebRequest.Create(feedItem.Url);
				// The settings value is in milliseconds and is read again for each call.
				request.Timeout = new Settings().TimeOut;
				response = request.GetResponse();
				XmlDocument doc = new XmlDocument();
				// With no resolver, loading fetches no DTD or external entity that the feed refers
				// to.
				doc.XmlResolver = null;
				doc.Load(response.GetResponseStream());

				XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
				ns.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				ns.AddNamespace("rss", "http://purl.org/rss/1.0/");
				ns.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
				// RSS 1.0 keeps its elements in a namespace, and its items beside the channel
				string p = rdfMode ? "rss:" : "";
				// RSS 2.0 nests channel under rss; RSS 1.0 puts it under rdf:RDF in the RSS 1.0
				// namespace.
				XmlNode channel = doc.SelectSingleNode(rdfMode ? "/rdf:RDF/rss:channel" : "/rss/channel", ns);
				if(channel == null)
				{
					raiseError(rssFeed, "Unable to find rss <channel> node");
					return rssFeed;
				}
				rssFeed.Title = getText(channel, p + "title", ns);
				rssFeed.Link = getText(channel, p + "link", ns);
				// RSS 1.0 items are siblings of the channel, so they are taken from the document
				// and not from the channel.
				XmlNodeList itemNodes = rdfMode ? doc.SelectNodes("/rdf:RDF/rss:item", ns) : channel.SelectNodes("item");
				foreach(XmlNode itemNode in itemNodes)
				{
					RssItem rssItem = new RssItem();
					rssItem.Title = getText(itemNode, p + "title", ns);
					rssItem.Link = getText(itemNode, p + "link", ns);
					rssItem.Description = getText(itemNode, p + "description", ns);
					rssItem.Pubdate = getText(itemNode, rdfMode ? "dc:date" : "pubDate", ns);
					rssItem.Guid = getText(itemNode, p + "guid", ns);
					// The merge below matches posts on Guid; a post with neither guid nor link
					// keeps a null Guid, which equals any other null Guid.
					if(rssItem.Guid == null)
						rssItem.Guid = rssItem.Link;
					// The list is created at the first enclosure, so a post without enclosures
					// keeps Enclosures null.
					foreach(XmlNode enclosureNode in itemNode.SelectNodes(p + "enclosure/@url", ns))
					{
						if(rssItem.Enclosures == null)
							rssItem.Enclosures = new EnclosureItems();
						EnclosureItem enclosureItem = new EnclosureItem();
						enclosureItem.EnclosureURL = enclosureNode.Value;
						rssItem.Enclosures.Add(enclosureItem);
					}
					rssFeed.Items.Add(rssItem);
				}
			}
			catch(Exception ex)
			{
				// The items parsed so far stay on the feed, and the return skips the store step,
				// so a failed read is never saved.
				raiseError(rssFeed, ex.Message);
				return rssFeed;
			}
			finally
			{
				// This runs on every exit, including the early return when no channel is found.
				if(response != null)
					response.Close();
			}

			if(blnStore)
			{
				// The result is used without a null check; only its Items is tested for null.
				RssFeed storedFeed = rssFeedsHandler.getFeed(rssFeed.Url);
				// Each stored item passes its Read to every fresh item with the same Guid. For
				// example, if the stored Two is read, a fresh Two and One end up with Two read and
				// One unread.
				for(int i = 0; storedFeed.Items != null && i < storedFeed.Items.Count; i++)
				{
					for(int j = 0; j < rssFeed.Items.Count; j++)
					{
						if(rssFeed.Items[j].Guid == storedFeed.Items[i].Guid)
							rssFeed.Items[j].Read = storedFeed.Items[i].Read;
					}
				}
				rssFeedsHandler.AddItem(rssFeed);
			}
			return rssFeed;
		}

		private static string getText(XmlNode node, string xpath, XmlNamespaceManager ns)
		{
			XmlNode textNode = node.SelectSingleNode(xpath, ns);
			return textNode == null ? null : textNode.InnerText;
		}

		private void raiseError(RssFeed rssFeed, string strMessage)
		{
			rssFeed.ErrorMessage = strMessage;
			// ErrorMessage is set even when nobody listens to Error.
			if(Error != null)
			{
				RssReaderErrorEventArgs errArgs = new RssReaderErrorEventArgs();
				errArgs.Message = strMessage;
				Error(this, errArgs);
			}
		}
	}
}
