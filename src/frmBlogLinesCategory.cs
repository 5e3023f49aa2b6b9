/*
 * Shows the user's BlogLines subscription folders as a tree so one can be picked. On Load,
 * populateTree fetches the subscription list as OPML with basic authentication and adds every
 * outline not typed rss as a node, with getCategories recursing into nested folders. Selecting a
 * node copies its tree path into strPath and enables OK. The caller must set strUsername and
 * strPassword before showing the form and reads strPath after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO ;
using System.Xml;
using System.Net ;

namespace doppler
{
	/// <summary>
	/// Summary description for frmBlogLinesCategory.
	/// </summary>
	public class frmBlogLinesCategory : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TreeView treeOPML;
		/// <summary>
		/// Used as basic-auth credentials when the form loads, so they must be set before
		/// ShowDialog.
		/// </summary>
		public string strUsername ;
		public string strPassword ;
		/// <summary>
		/// Null until a node is selected; it then holds TreeNode.FullPath, so a folder "News"
		/// inside "Tech" gives "Tech\News" with the default separator.
		/// </summary>
		public string strPath ;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		public frmBlogLinesCategory()
		{
			InitializeComponent();
		}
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
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBlogLinesCategory));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.treeOPML = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Enabled = false;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(210, 220);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 25);
			this.buttonOK.TabIndex = 35;
			this.buttonOK.Text = "&OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(295, 220);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 25);
			this.buttonCancel.TabIndex = 36;
			this.buttonCancel.Text = "&Cancel";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Title = "Select Application";
			// 
			// treeOPML
			// 
			this.treeOPML.ImageIndex = -1;
			this.treeOPML.ImageList = this.imageList1;
			this.treeOPML.Location = new System.Drawing.Point(5, 5);
			this.treeOPML.Name = "treeOPML";
			this.treeOPML.SelectedImageIndex = -1;
			this.treeOPML.Size = new System.Drawing.Size(365, 210);
			this.treeOPML.TabIndex = 37;
			this.treeOPML.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeOPML_AfterSelect);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// frmBlogLinesCategory
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(376, 253);
			this.ControlBox = false;
			this.Controls.Add(this.treeOPML);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmBlogLinesCategory";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select BlogLines category";
			this.Load += new System.EventHandler(this.frmBlogLinesCategory_Load);
			this.ResumeLayout(false);

		}
		#endregion
		
		// FORM EVENTS
		private void populateTree()
		{
			Cursor.Current = Cursors.WaitCursor;
			treeOPML.Nodes.Clear();
			// Paired with EndUpdate in the finally block so the tree repaints even when the
			// download or parse throws.
			treeOPML.BeginUpdate();
			WebClient client = new WebClient();
			Stream stream = null;
			try
			{
				//Header usage
				client.Headers.Add("User-Agent", "Doppler "+Application.ProductVersion);
				//Basic authentication
				client.Credentials = new NetworkCredential(strUsername,strPassword);
				// Read OPML
				stream = client.OpenRead("https://rpc.bloglines.com/listsubs");
				// Read XML
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(stream);
				XmlNode bodyNode = xmlDoc.DocumentElement.SelectSingleNode("body");
				if(bodyNode!=null)
				{
					// Matches outlines with no type attribute as well as any type other than rss,
					// so folders are kept and feed entries are left out.
					XmlNodeList bodyNodes = bodyNode.SelectNodes("outline[not(@type='rss')]");
					if(bodyNodes!=null)
					{
						foreach(XmlNode outlineNode in bodyNodes)
						{
							string strName = "" ;
							// Prefers the title attribute and falls back to text; an outline with
							// neither throws, and the catch below reports it.
							if(outlineNode.Attributes["title"]!=null)
								strName = outlineNode.Attributes["title"].InnerText ;
							else
								strName = outlineNode.Attributes["text"].InnerText ;
							TreeNode tn = treeOPML.Nodes.Add(strName);
							tn.ImageIndex =0;
							tn.SelectedImageIndex =2;
							getCategories(outlineNode,tn);
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Network, authentication and XML errors all end here; nodes added before the
				// failure stay in the tree.
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if(stream!=null)
					stream.Close();
				treeOPML.EndUpdate();
				Cursor.Current = Cursors.Default;
			}		
		}
		
		/// <summary>
		/// Adds each non-rss child outline of node under treeNode and recurses depth-first, so
		/// nesting in the OPML becomes nesting in the tree.
		/// </summary>
		private void getCategories(XmlNode node,TreeNode treeNode)
		{
			Cursor.Current = Cursors.WaitCursor;
			string strFullpath = "" ;
			string strFeedname = "" ;
			if(node.Attributes["title"]!=null)
				strFeedname = node.Attributes["title"].InnerText ;
			else
				strFeedname = node.Attributes["text"].InnerText ;
			
			strFullpath = strFeedname ;
			XmlNodeList nodeList = node.SelectNodes("outline[not(@type='rss')]");
			if(nodeList!=null)
			{
				foreach(XmlNode outlineNode in nodeList)
				{
					string strName = "" ;
					if(outlineNode.Attributes["title"]!=null)
						strName = outlineNode.Attributes["title"].InnerText ;
					else
						strName = outlineNode.Attributes["text"].InnerText ;
					TreeNode tn = treeNode.Nodes.Add(strName);
					tn.ImageIndex =0;
					tn.SelectedImageIndex =2;
					getCategories(outlineNode,tn);
				}
			}
			Cursor.Current = Cursors.Default;
		}

		private void frmBlogLinesCategory_Load(object sender, System.EventArgs e)
		{
			populateTree();
		}

		private void treeOPML_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			strPath = e.Node.FullPath ;
			// OK starts disabled in InitializeComponent, so the dialog cannot be accepted before
			// some node is chosen.
			buttonOK.Enabled = true ;
		}
	}
}
