/*
 * Sorts GLSubItem cells by parsing their text as dates, but only when the comparer targets column
 * 2; for any other column every pair compares equal.
 */
using System;
using System.Collections;
using GlacialComponents.Controls;
namespace doppler
{
	class ListViewItemComparer:IComparer
	{
		private int col;

        public ListViewItemComparer()
		{
            // The default targets column 2, so the date comparison applies.
            col = 2;
		}

		public ListViewItemComparer(int column)
		{
			col = column;
		}

		public int Compare(object x, object y)
		{
           if (col == 2)  //if we're comparing the date added column then return the oldest first.
           {
               string st1 = ((GLSubItem)x).Text;
               string st2 = ((GLSubItem)y).Text;
               if (st1 != "" && st1 != null && st2 != "" && st2 != null)
               {
                   return DateTime.Compare(DateTime.Parse(st1), DateTime.Parse(st2));
               }
               else if ((st1 != ""))
               {
                   // Reached when either text is empty or null and st1 is not "", so x sorts after
                   // y.
                   return 1;
               }
               else
               {
                   return -1;
               }
           }
           return 0;
        }
	}
}
