using System;

namespace doppler
{
	/// <summary>
	/// A feed's channel and its items
	/// </summary>
	[Serializable()]
	public class RssFeed
	{
		public string Url;
		public string Title;
		public string Link;
		public RssItems Items;
		public string ErrorMessage;
	}
}
