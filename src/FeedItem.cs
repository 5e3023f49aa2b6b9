using System;

namespace doppler
{
	/// <summary>
	/// A subscribed feed
	/// </summary>
	[Serializable()]
	public class FeedItem
	{
		public string Title;
		public string Url;

		public FeedItem()
		{
		}
	}
}
