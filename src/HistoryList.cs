using System;
using System.Collections;

namespace doppler
{
	/// <summary>
	/// Summary description for HistoryList.
	/// </summary>
	[System.Serializable]
	public class HistoryList : System.Collections.CollectionBase
	{
		public HistoryItem this[ int item ]
		{
			get{return getItem(item);}
			set{setItem(item, value);}
		}

		public void Add(HistoryItem feedItem)
		{
			List.Add(feedItem);
		}

		/// <summary>
		/// Returns false for an out-of-range index instead of throwing, as the inherited RemoveAt
		/// would.
		/// </summary>
		public bool Remove(int index)
		{
			// Check to see if there is a item at the supplied index.
			if ((index > (Count - 1)) || (index < 0))
			{
				return false;
			}
			List.RemoveAt( index );
			return true;
		}

		private HistoryItem getItem(int Index)
		{
			return (HistoryItem)List[Index];
		}

		private void setItem(int Index, HistoryItem Item)
		{
			List[Index] = Item;
		}
		
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to rebuild the list from
		/// history.xml.
		/// </summary>
		public HistoryList()
		{
		}
	}
}
