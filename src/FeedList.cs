using System;
using System.Collections;

namespace doppler
{
	/// <summary>
	/// A list of FeedItems
	/// </summary>
	[System.Serializable]
	public class FeedList : System.Collections.CollectionBase
	{
		public FeedItem this[ int item ]
		{
			get{return (FeedItem)List[item];}
		}

		public void Add(FeedItem feedItem)
		{
			List.Add(feedItem);
		}

		public void Remove(string strUrl)
		{
			FeedItem feedItem = getByUrl(strUrl);
			if(feedItem != null)
				List.Remove(feedItem);
		}

		/// <summary>
		/// Gives the first FeedItem with this URL, or null when there is none
		/// </summary>
		public FeedItem getByUrl(string strUrl)
		{
			for(int i = 0; i < Count; i++)
			{
				if(this[i].Url == strUrl)
					return this[i];
			}
			return null;
		}
	}
}
