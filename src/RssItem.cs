using System;

namespace doppler
{
	/// <summary>
	/// A post of a feed; Enclosures is null for a post without enclosures
	/// </summary>
	[Serializable()]
	public class RssItem
	{
		public string Guid;
		public string Link;
		public string Title;
		public string Description;
		public string Pubdate;
		public bool Read;
		public EnclosureItems Enclosures;
	}
}
