/*
 * Stores feed items in a serializable list read and written by position; Add keeps duplicates, and
 * a set-only indexer replaces by Guid.
 */
using System;
using System.Collections;
using System.Runtime;

namespace doppler
{
	/// <summary>
	/// Summary description for RssItems.
	/// </summary>
	[Serializable()]	
	public class RssItems : CollectionBase
	{
		public RssItem this[int item]
		{
			get{return getItem(item);}
			set{List[item]=value;}
		}

		/// <summary>
		/// Only the first item with the Guid is replaced; with no match nothing changes, and there
		/// is no getter.
		/// </summary>
		public RssItem this[string strGUID]
		{
			set
			{
				for(int i=0; i<base.List.Count; i++)
				{
					if (((RssItem)base.List[i]).Guid == strGUID)
					{				
						base.List[i] = value;
						break;
					}
				}
			}
		}

		public void Add(RssItem rssItem)
		{
			base.List.Add(rssItem);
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
		
		private RssItem getItem(int Index)
		{
			return (RssItem) base.List[Index];
		}
	}
}
