/*
 * Reads an OPML document from a URL or path into an OpmlFeed whose Outlines collection gets one
 * OpmlOutline per chosen outline element. Retrieve finds the top-level node named by RootNodeName,
 * then its child named by BodyNodeName, then recurses through nested outlines. It raises
 * FeedLoaded, OpmlNodeFound and BodyNodeFound as each stage succeeds, and reports failures through
 * both OpmlFeed.ErrorMessage and the Error event. Retrieve2 and RetrieveBlogLinesCategories
 * instead pick outlines that are not type="rss" with XPath and copy only title and xmlUrl. The
 * node-name properties only affect Retrieve, so set them before calling it.
 */
namespace doppler
{
	using System;
	using System.Web;
	using System.Xml;

	/// <summary>
	/// 
	/// Class to read in bloglines opml file and output
	/// 
	/// </summary>
	public class OpmlReader
	{			
		#region Events

		/// <summary>
		/// Raised only by Retrieve with empty EventArgs, in the order loaded, root found, body
		/// found; a later one never fires if an earlier stage fails.
		/// </summary>
		public event System.EventHandler FeedLoaded; 
		public event System.EventHandler OpmlNodeFound; 
		public event System.EventHandler BodyNodeFound; 
		/// <summary>
		/// Raised for a missing root node, a missing body node or an XmlException, each time after
		/// ErrorMessage is set; other exceptions from loading are not caught and reach the caller.
		/// </summary>
		public event OpmlReaderErrorEventHandler Error;

		#endregion

		#region Settings

		/// <summary>
		/// Compared with exact, case-sensitive string equality against top-level node names, so
		/// "OPML" would not match the default "opml".
		/// </summary>
		public string RootNodeName
		{
			get {return rootNodeName;}
			set {rootNodeName = value;}
		}

		public string HeadNodeName
		{
			get {return headNodeName;}
			set {headNodeName = value;}
		}

		/// <summary>
		/// Matched the same way against the root's children; a matching node with no children is
		/// skipped.
		/// </summary>
		public string BodyNodeName
		{
			get {return bodyNodeName;}
			set {bodyNodeName = value;}
		}
		#endregion

		#region Retrieval

		/// <summary>
		/// Uses a fresh reader with default node names and no event handlers, so callers learn of
		/// failures only through ErrorMessage.
		/// </summary>
		public static OpmlFeed GetFeed(string Url)
		{
			OpmlReader opmlReader = new OpmlReader();
			return opmlReader.Retrieve(Url);
		}

		/// <summary>
		/// 
		/// Reads all the via categories major categories
		/// 
		/// </summary>
		/// <param name="Url"></param>
		/// <returns></returns>
		public OpmlFeed Retrieve2(string Url, string strCategory)
		{
			// Each outline at any depth becomes a flat OpmlOutline; nesting is not kept.
			OpmlFeed opmlFeed = new OpmlFeed();
			opmlFeed.Outlines = new OpmlOutlines();
			
			XmlDocument doc = new XmlDocument();
			
			XmlTextReader xr = new XmlTextReader(Url);
			// With no resolver, external DTDs and entities named in the document are not fetched.
			xr.XmlResolver = null;
			
			try
			{
				// The reader is closed even if parsing throws, but the exception still propagates,
				// unlike in Retrieve.
				doc.Load(xr);
			}
			finally
			{
				xr.Close();
			}
			
			XmlNode root = doc.DocumentElement;
			// ".//" matches outline elements at any depth. Example: a folder outline titled "Tech"
			// is kept, while one with type="rss" or titled "Subscriptions" is dropped.
			XmlNodeList xmlCategoryFeedNodes = root.SelectNodes(".//outline[not(@type='rss') and not(@title='Subscriptions')]");
			
			foreach(XmlNode curr in xmlCategoryFeedNodes)
			{
				OpmlOutline opmlOutline = new OpmlOutline();
				
				// assign title
				opmlOutline.Title= curr.Attributes["title"].InnerText;
				// assign url of feed
				
				if(curr.Attributes["xmlUrl"] != null)
					opmlOutline.xmlUrl = curr.Attributes["xmlUrl"].InnerText;
				// When xmlUrl is absent the field keeps whatever default OpmlOutline gives it.
				opmlFeed.Outlines.Add(opmlOutline);

			}
			return opmlFeed;

		}

		public OpmlFeed RetrieveBlogLinesCategories(string Url)
		{
			// Same steps as Retrieve2, except that outlines titled "Subscriptions" are kept as
			// well.
			OpmlFeed opmlFeed = new OpmlFeed();
			opmlFeed.Outlines = new OpmlOutlines();
			
			XmlDocument doc = new XmlDocument();
			XmlTextReader xr = new XmlTextReader(Url);
			xr.XmlResolver = null;
			
			try
			{
				doc.Load(xr);
			}
			finally
			{
				xr.Close();
			}
			
			XmlNode root = doc.DocumentElement;
			XmlNodeList xmlCategoryFeedNodes = root.SelectNodes(".//outline[not(@type='rss')]");
			
			foreach(XmlNode curr in xmlCategoryFeedNodes)
			{
				OpmlOutline opmlOutline = new OpmlOutline();
				
				// assign title
				opmlOutline.Title= curr.Attributes["title"].InnerText;
				// assign url of feed
				
				if(curr.Attributes["xmlUrl"] != null)
					opmlOutline.xmlUrl = curr.Attributes["xmlUrl"].InnerText;
				opmlFeed.Outlines.Add(opmlOutline);

			}
			return opmlFeed;

		}
		/// <summary>
		/// 
		/// Reads Bloglines OPML to extract feeds
		/// 
		/// </summary>
		/// <param name="Url"></param>
		/// <returns></returns>
        public OpmlFeed Retrieve(string Url)
		{
			
			// Temporary data variables
			OpmlFeed opmlFeed = new OpmlFeed();
			opmlFeed.Outlines = new OpmlOutlines();
						
			XmlTextReader xr = new XmlTextReader(Url);
			// External DTDs and entities are not fetched while the document loads.
			xr.XmlResolver = null;
			XmlDocument doc = new XmlDocument();
						
			try
			{
				// Load XML Opml file into xml class
				doc.Load(xr);
				
				// Raise event to say that feed loaded successfully
				if(FeedLoaded != null)
					FeedLoaded(this, new EventArgs());

				// Try and get root node
				XmlNode opmlXmlNode = null;
				// Scans only the document's direct children, such as the XML declaration, comments
				// and the root element; a root with no children counts as not found.
				for(int i = 0; i < doc.ChildNodes.Count; i++)
				{
					if(doc.ChildNodes[i].Name == rootNodeName && doc.ChildNodes[i].ChildNodes.Count > 0)
					{
						opmlXmlNode = doc.ChildNodes[i];
						// Raise event to say that root node was found
						if(OpmlNodeFound != null)
							OpmlNodeFound(this, new EventArgs());
						break;
					}
				}

				if(opmlXmlNode != null)
				{
					XmlNode bodyXmlNode = null;
					for(int i = 0; i < opmlXmlNode.ChildNodes.Count; i++)
					{
						if(opmlXmlNode.ChildNodes[i].Name == bodyNodeName && opmlXmlNode.ChildNodes[i].ChildNodes.Count > 0)
						{
							bodyXmlNode = opmlXmlNode.ChildNodes[i];
							// Raise event to say that body node was found
							if(BodyNodeFound != null)
								BodyNodeFound(this, new EventArgs());
							break;
						}
					}

					if(bodyXmlNode != null)
					{
						// Each body child is handed to the recursive parser; children that are not
						// outlines add nothing.
						for(int i = 0; i < bodyXmlNode.ChildNodes.Count; i ++)
						{
							parseOutlineItems(opmlFeed, bodyXmlNode.ChildNodes[i]);
						}
					}
					else
					{
						// Cannot find channel node
						opmlFeed.ErrorMessage = "Unable to find opml <seehannel> node";
						if(Error != null)
						{
							OpmlReaderErrorEventArgs errArgs = new OpmlReaderErrorEventArgs();
							errArgs.Message=opmlFeed.ErrorMessage;
							Error(this, errArgs);
						}
					}
				}
				else
				{
					// Cannot find root node
					opmlFeed.ErrorMessage = "Unable to find root <opml> node";
					if(Error != null)
					{
						OpmlReaderErrorEventArgs errArgs = new OpmlReaderErrorEventArgs();
						errArgs.Message=opmlFeed.ErrorMessage;
						Error(this, errArgs);
					}
				}
			} 
			catch (XmlException ex)
			{
				opmlFeed.ErrorMessage = "Xml error: " + ex.Message;
				if(Error != null)
				{
					OpmlReaderErrorEventArgs errArgs = new OpmlReaderErrorEventArgs();
					errArgs.Message=opmlFeed.ErrorMessage;
					Error(this, errArgs);
				}
				// The finally block still closes the reader before this early return.
				return opmlFeed;
			}
			finally
			{
				xr.Close();
			}
			return opmlFeed;
		}
		#endregion

		#region Parsers
		/// <summary>
		/// Walks one node. If it has children, each outline child with type="rss" is added without
		/// visiting its own children, and any other outline child is searched recursively. A
		/// childless outline is added as a leaf. Example: body child A holds B (type="rss") and
		/// folder C, which holds D (no type). B is added, C is searched, and D is added as a leaf,
		/// giving B, D; A and C are never added.
		/// </summary>
		private void parseOutlineItems(OpmlFeed opmlFeed, XmlNode bodyXmlNode)
		{
			bool found = false;
			// Go through all nodes
			if(bodyXmlNode.ChildNodes.Count > 0)
			{
				for(int i = 0; i < bodyXmlNode.ChildNodes.Count; i++)
				{
					switch(bodyXmlNode.ChildNodes[i].Name)
					{
						case "outline":
								// Parse attributes
							found = false;
							XmlAttributeCollection atts = bodyXmlNode.ChildNodes[i].Attributes;
							for(int j = 0; j < atts.Count; j++)
							{
								switch(atts[j].Name)
								{
									case "type":
										if(atts[j].InnerText == "rss")
										{
											// Set current as feed object
											opmlFeed.Outlines.Add(getOpmlOutline(bodyXmlNode.ChildNodes[i]));
											found = true;
										}
										break;
								}
								// Comeout of loop if feed found
								if(found)
								{
									break;
								}
							}
							// Keep looking
							if(!found)
								parseOutlineItems(opmlFeed, bodyXmlNode.ChildNodes[i]);
							break;
					}
				}
			}
			else
			{
				switch(bodyXmlNode.Name)
				{
					case "outline":						
											opmlFeed.Outlines.Add(getOpmlOutline(bodyXmlNode));
						break;
					default:
						return;
				}
			}
		}

		/// <summary>
		/// 
		/// Populates an OpmlOutline structure based on the attributes supplied in the <outline> node
		/// 
		/// </summary>
		/// <param name="xmlNode"></param>
		/// <returns></returns>
		private OpmlOutline getOpmlOutline(XmlNode xmlNode)
		{
			// Create temporary item ready for insertion into collection
			OpmlOutline opmlOutline = new OpmlOutline();
			XmlAttributeCollection atts = xmlNode.Attributes;
			for(int j = 0; j < atts.Count; j++)
			{
				// Upper-casing makes attribute names case-insensitive, so "xmlUrl" and "XMLURL"
				// both match. Pairs such as title/text and url/htmlUrl share a field, so the later
				// attribute wins. Values are stored as raw strings, and unknown attributes are
				// ignored.
				switch(atts[j].Name.ToUpper())
				{
					case "TITLE":
					case "TEXT":
						opmlOutline.Title = atts[j].InnerText;
						break;
					case "XMLURL":
						opmlOutline.xmlUrl = atts[j].InnerText;
						break;
					case "URL":
					case "HTMLURL":
						opmlOutline.htmlUrl = atts[j].InnerText;
						break;
				    case "DESCRIPTION":
						opmlOutline.Description = atts[j].InnerText;
						break;
					case "ITUNES":
						opmlOutline.iTunes = atts[j].InnerText;
						break;
					case "ISCHECKED":
						opmlOutline.isChecked = atts[j].InnerText;
						break;
					case "NUMFILES":
						opmlOutline.numFiles = atts[j].InnerText;
						break;
					case "MAXMB":
						opmlOutline.maxMB = atts[j].InnerText;
						break;
					case "WMP":
						opmlOutline.WMP = atts[j].InnerText;
						break;
				}
			}
			return opmlOutline;
		}
		#endregion

		#region Private Variables
		
		/// <summary>
		/// Defaults that Retrieve uses unless the properties are changed.
		/// </summary>
		private string rootNodeName	= "opml";
		private string headNodeName	= "head";
		private string bodyNodeName	= "body";

		#endregion
	}
}
