// Stand-in for GlacialComponents.Controls, a third-party list control that no package registry
// serves: a working list on ListView, with only the members that the program uses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GlacialComponents.Controls
{
	public enum GLGridLineStyles
	{
		gridNone,
		gridDashed
	}

	public class GLClickEventArgs : EventArgs
	{
	}

	public class GLColumn : ColumnHeader
	{
	}

	public class GLSubItem : ListViewItem.ListViewSubItem
	{
	}

	public class GLItem : ListViewItem
	{
		// The second column's cell is there before the item is in a list
		public GLItem()
		{
			SubItems.Add(new GLSubItem());
		}
	}

	public class GlacialList : ListView
	{
		public delegate void ClickedEventHandler(object source, GLClickEventArgs e);

		public new event ClickedEventHandler SelectedIndexChanged;

		public Color HotTrackingColor;
		public int ItemHeight;
		public Color SelectedTextColor;
		public Color SelectionColor;
		public Color UnfocusedSelectionColor;

		public GlacialList()
		{
			View = View.Details;
			FullRowSelect = true;
			MultiSelect = false;
			HideSelection = false;
		}

		public GLGridLineStyles GridLineStyle
		{
			get {return GridLines ? GLGridLineStyles.gridDashed : GLGridLineStyles.gridNone;}
			set {GridLines = value != GLGridLineStyles.gridNone;}
		}

		public ImageList ImageList
		{
			get {return SmallImageList;}
			set {SmallImageList = value;}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if(SelectedIndexChanged != null)
				SelectedIndexChanged(this, new GLClickEventArgs());
		}
	}
}
