using System;

namespace doppler
{
	/// <summary>
	/// The outlines read from an opml file
	/// </summary>
	[System.Serializable]
	public class OpmlFeed
	{
		public OpmlOutlines Outlines;
		public string ErrorMessage;
	}
}
