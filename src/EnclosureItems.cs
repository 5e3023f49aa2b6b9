/*
 * Holds enclosure entries in a serializable list that is read by position, appended to without
 * duplicate checks, and trimmed by index with a bounds-checked result.
 */
using System;
using System.Collections;
using System.Runtime;

namespace doppler
{
	/// <summary>
	/// Summary description for EnclosureItems.
	/// </summary>
	[Serializable()]	
	public class EnclosureItems : CollectionBase
	{
		public EnclosureItem this[int item]
		{
			get{return getItem(item);}
		}

		public void Add(EnclosureItem enclosureItem)
		{
			base.List.Add(enclosureItem);
		}

		/// <summary>
		/// Out-of-range indexes, including any index on an empty list, return false instead of
		/// throwing.
		/// </summary>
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
		
		public EnclosureItem getItem(int Index)
		{
			return (EnclosureItem) base.List[Index];
		}
	}
}
