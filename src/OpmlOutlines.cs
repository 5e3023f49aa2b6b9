using System;
using System.Collections;

namespace doppler
{
	/// <summary>
	/// Summary description for OpmlOutlines.
	/// </summary>
	[System.Serializable]
	public class OpmlOutlines : System.Collections.CollectionBase
	{
		/// <summary>
		/// Read-only indexer; entries change only through Add and Remove.
		/// </summary>
		public OpmlOutline this[ int outline ]
		{
			get{return getOutline(outline);}
		}

		public void Add(OpmlOutline opmlOutline)
		{
			List.Add(opmlOutline);
		}

		/// <summary>
		/// An out-of-range index returns false rather than throwing.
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

		private OpmlOutline getOutline(int Index)
		{
			return (OpmlOutline)List[Index];
		}
	}
}
