using System;

namespace doppler
{
	/// <summary>
	/// A downloaded file and the feed it came from
	/// </summary>
	[System.Serializable]
	public class HistoryItem
	{
		public string guid;
		public string FileName;
		public string FeedUrl;
	}
}
