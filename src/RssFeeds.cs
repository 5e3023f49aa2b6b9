/*
 * Keeps feeds in a serializable list keyed in practice by Url. Add replaces an entry with the same
 * Url instead of appending, and lookup, replacement and removal by Url scan the list in order.
 */
using System;
using System.Collections;
using System.Runtime;

namespace doppler
{
	[Serializable()]	
	public class RssFeeds : CollectionBase
	{
		public RssFeed this[int item]
		{
			get{return getItem(item);}
			set{setItem(item, value);}
		}

		public RssFeed this[string strUrl]
		{
			get
			{
				RssFeed ret;
				int i;
				for(i=0; i<base.List.Count; i++)
				{
					ret = (RssFeed)base.List[i];
					if (ret.Url == strUrl)
					{				
						return ret;				
					}
				}
				// An unknown Url yields a fresh empty feed, never null, so a null check cannot
				// tell a miss from a real feed.
				return new RssFeed();
			}

			set
			{
				RssFeed tmpItem;
				for(int i=0; i<base.List.Count; i++)
				{
					tmpItem = (RssFeed)base.List[i];
					// Every matching entry is replaced; with no match the assignment is silently
					// dropped.
					if (tmpItem.Url == strUrl)
					{				
						base.List[i] = value;				
					}
				}
			}
		}

        
		public void Add(RssFeed rssFeed)
		{
			bool found = false;
			for(int i=0; i<base.List.Count; i++)
			{				
				if (((RssFeed)base.List[i]).Url == rssFeed.Url)
				{
					found = true;
					base.List[i] = rssFeed;
					break;
				}
			}
			if (!found)
			{
				base.List.Add(rssFeed);
			}
		}

		public bool Remove(int index)
		{
			if(index > Count - 1 || index < 0)
			{
				return false;
			}
			else
			{
				base.List.RemoveAt(index);
				return true;
			}
		}

		/// <summary>
		/// Only the first entry with the Url is removed; returns false when none matches.
		/// </summary>
		public bool Remove(string strUrl)
		{
			bool returner = false;
			for(int i=0; i<base.List.Count; i++)
			{
				if (((RssFeed)base.List[i]).Url == strUrl)
				{
					base.List.RemoveAt(i);
					returner = true;
					break;
				}
			}
			return returner;
		}
        
		private RssFeed getItem(int Index)
		{
			return (RssFeed) base.List[Index];
		}

		private void setItem(int Index, RssFeed rssFeed)
		{
			base.List[Index] = rssFeed;
		}

	}
}
