/*
 * Lists an RssFeed's items by title and date, with unread items in bold. Selecting an item marks
 * it read, saves it through the RssFeedsHandler, writes an HTML page for it to a fixed temp file
 * and shows that page in the embedded browser control. Links that would open a new window go to
 * the system's default handler when they are absolute http or https URLs, and the control's own
 * window is always cancelled. The list is filled from rssFeed when the form loads, so the
 * constructor's arguments must be supplied first.
 */
namespace doppler
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using AxSHDocVw;
	using GlacialComponents.Controls;
	using System.IO;
	using System.Text;
	/// <summary>
	/// Summary description for frmTextReader.
	/// </summary>
	public class frmTextReader : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonClose;
		private RssFeed rssFeed;
		private RssFeedsHandler rssHandler;
		private GlacialComponents.Controls.GlacialList listItems;
		private System.Windows.Forms.Panel panel1;
		private AxSHDocVw.AxWebBrowser viewer;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmTextReader(RssFeed rssFeedIn, RssFeedsHandler rssHandlerIn)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			rssFeed = rssFeedIn;
			rssHandler = rssHandlerIn;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			GlacialComponents.Controls.GLColumn column1 = new GlacialComponents.Controls.GLColumn();
			GlacialComponents.Controls.GLColumn column2 = new GlacialComponents.Controls.GLColumn();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTextReader));
			this.buttonClose = new System.Windows.Forms.Button();
			this.listItems = new GlacialComponents.Controls.GlacialList();
			this.panel1 = new System.Windows.Forms.Panel();
			this.viewer = new AxSHDocVw.AxWebBrowser();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.viewer)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(472, 504);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(104, 32);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "&Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// listItems
			// 
			this.listItems.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.listItems.BackColor = System.Drawing.SystemColors.Window;
			column1.Name = "columnTitle";
			column1.Text = "Title";
			column1.Width = 400;
			column2.Name = "columnDate";
			column2.Text = "Date";
			column2.Width = 160;
			this.listItems.Columns.AddRange(new GlacialComponents.Controls.GLColumn[] {
																						  column1,
																						  column2});
			this.listItems.GridLineStyle = GlacialComponents.Controls.GLGridLineStyles.gridDashed;
			this.listItems.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
			this.listItems.ImageList = null;
			this.listItems.ItemHeight = 17;
			this.listItems.Location = new System.Drawing.Point(8, 8);
			this.listItems.Name = "listItems";
			this.listItems.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
			this.listItems.SelectionColor = System.Drawing.Color.FromArgb(((System.Byte)(251)), ((System.Byte)(151)), ((System.Byte)(31)));
			this.listItems.Size = new System.Drawing.Size(568, 224);
			this.listItems.TabIndex = 4;
			this.listItems.UnfocusedSelectionColor = System.Drawing.Color.FromArgb(((System.Byte)(251)), ((System.Byte)(151)), ((System.Byte)(31)));
			this.listItems.Click += new System.EventHandler(this.listItems_Click);
			this.listItems.SelectedIndexChanged += new GlacialComponents.Controls.GlacialList.ClickedEventHandler(this.listItems_SelectedIndexChanged);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.viewer);
			this.panel1.Location = new System.Drawing.Point(8, 240);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(568, 256);
			this.panel1.TabIndex = 5;
			// 
			// viewer
			// 
			this.viewer.ContainingControl = this;
			this.viewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewer.Enabled = true;
			this.viewer.Location = new System.Drawing.Point(0, 0);
			this.viewer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("viewer.OcxState")));
			this.viewer.Size = new System.Drawing.Size(566, 254);
			this.viewer.TabIndex = 0;
			this.viewer.NewWindow3 += new AxSHDocVw.DWebBrowserEvents2_NewWindow3EventHandler(this.viewer_NewWindow3);
			// 
			// frmTextReader
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(584, 547);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.listItems);
			this.Controls.Add(this.buttonClose);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmTextReader";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Read posts";
			this.Load += new System.EventHandler(this.frmTextReader_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.viewer)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void frmTextReader_Load(object sender, System.EventArgs e)
		{
			// The list is rebuilt on each Load, so it always reflects the feed's current items.
			listItems.Items.Clear();
			listItems.BeginUpdate();
			for(int i = 0; i < rssFeed.Items.Count; i++)
			{
				RssItem rssItem = rssFeed.Items[i];
				GLItem glItem = new GLItem();
				// Bold marks unread items; read items keep the list's default font.
				if(!rssItem.Read)
					glItem.Font = new Font("Microsoft Sans Serif", 8, System.Drawing.FontStyle.Bold);
				glItem.Text = rssItem.Title;
				// Sub-item 1 is the Date column; a null or empty Pubdate shows as blank.
				if(rssItem.Pubdate != null && rssItem.Pubdate != "")
				{
					glItem.SubItems[1].Text = rssItem.Pubdate;
				}
				else
				{
					glItem.SubItems[1].Text = "";
				}
				// The RssItem rides in Tag so the selection handler can get it back.
				glItem.Tag = rssItem;
				listItems.Items.Add(glItem);
			}
			listItems.EndUpdate();
		}

		private void listItems_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Every feed-supplied value is HtmlEncoded, so a Description of "&lt;b&gt;hi&lt;/b&gt;"
		/// shows those characters literally instead of bold text.
		/// </summary>
		private void writeItemHTML(RssFeed rssFeed, RssItem rssItem)
		{
			// The leading comment makes the browser control treat the local file as internet
			// content instead of local-machine content.
			StringBuilder sb = new StringBuilder("<!-- saved from url=(0014)about:internet -->\r\n<html>");
			sb.Append("<head>");
			sb.Append("<style type=\"text/css\">");
			sb.Append("body {font-family:Verdana,Sans-serif; font-size:10pt; margin:0; padding:0; background:#fff; color:#000}");
			sb.Append("td,form {font-family:Verdana,Sans-serif; font-size:10pt;}");
			sb.Append("A {color:#66c; text-decoration: none;}");
			sb.Append("A.black {color:#000; text-decoration: none;}");
			sb.Append("A:hover, A:active {text-decoration: underline;}");
			sb.Append("</style>");
			// Target "new" sends clicked links to a new window, which viewer_NewWindow3
			// intercepts; href makes relative links resolve against the feed's link.
			sb.Append("<base target=\"new\" href=\"" + System.Net.WebUtility.HtmlEncode(rssFeed.Link) + "\">");
			sb.Append("</head>");
			sb.Append("<body>");
			sb.Append("<table width=\"100%\" bgcolor=\"#fb971f\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			sb.Append("<tr><td>");
			sb.Append("\t&nbsp;<a href=\"" + System.Net.WebUtility.HtmlEncode(rssFeed.Link) +  "\" class=\"black\">" + System.Net.WebUtility.HtmlEncode(rssFeed.Title) + "</a><br/>");
			sb.Append("\t&nbsp;<a href=\"" + System.Net.WebUtility.HtmlEncode(rssItem.Link) + "\" class=\"black\"><b>" + System.Net.WebUtility.HtmlEncode(rssItem.Title) + "</b></a><br/>");
			EnclosureItems ei = rssItem.Enclosures;
			if (ei != null)
			{
				if (ei.Count > 0)
				{
					for (int i = 0; i < ei.Count; i++)
					{
						EnclosureItem item = ei[i];
						sb.Append(" &nbsp;<a href=\"" + System.Net.WebUtility.HtmlEncode(item.EnclosureURL) + "\" class=\"black\">link to enclosure</a><br/>");
					}
				}
			}
			sb.Append("</td><td align=\"right\">");
			sb.Append("</td></tr>");
			sb.Append("<tr bgcolor=\"#666666\" height=\"1\"><td colspan=\"2\"></td></tr>");
			sb.Append("</table>");
			sb.Append("<table width=\"100%\" cellpadding=\"2\" cellspacing=\"2\" border=\"0\"><tr><td>");
			sb.Append(System.Net.WebUtility.HtmlEncode(rssItem.Description));
			sb.Append("</td></tr></table>");
			sb.Append("</body>");
			sb.Append("</html>");
			// Writing to a fixed name overwrites the previous page, so every open reader form
			// shares one file.
			StreamWriter sw = new StreamWriter(System.IO.Path.GetTempPath() + "dopplerrss.html");
			sw.Write(sb.ToString());
			sw.Close();			
		}

		private void textMessage_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void listItems_SelectedIndexChanged(object source, GlacialComponents.Controls.GLClickEventArgs e)
		{		
			// Only the first selected item is shown.
			if(listItems.SelectedItems.Count > 0)
			{
				GLItem glItem = (GLItem)this.listItems.SelectedItems[0];
				listItems.BeginUpdate();
				// Clearing the bold set in Load shows the item as read.
				glItem.Font = new Font("Microsoft Sans Serif", 8, System.Drawing.FontStyle.Regular);
				listItems.EndUpdate();
				RssItem rssItem = (RssItem)glItem.Tag;
				// Read is set before UpdateRssItem so the handler stores the change.
				rssItem.Read = true;
				rssHandler.UpdateRssItem(rssFeed, rssItem);
				// The page must be written before Navigate loads it from disk.
				writeItemHTML(this.rssFeed, rssItem);
				string filename = System.IO.Path.GetTempPath() + "dopplerrss.html";
				// One boxed 0 fills every optional by-ref argument that the ActiveX Navigate
				// signature requires.
				Object dummyObject = 0;
				viewer.Navigate(filename, ref dummyObject, ref dummyObject, ref dummyObject, ref dummyObject);
			}
		}

		private void viewer_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			MessageBox.Show(e.uRL.ToString());
		}

		private void viewer_NewWindow3(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow3Event e)
		{
			Uri uri;
			// Only absolute http or https URLs are launched; others, such as file or javascript
			// URLs, are dropped.
			if(Uri.TryCreate(e.bstrUrl, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				System.Diagnostics.Process.Start(uri.AbsoluteUri);
			// Cancelling every time stops the control from opening its own window, whether or not
			// the URL was launched.
			e.cancel = true;
		}
	}
}
