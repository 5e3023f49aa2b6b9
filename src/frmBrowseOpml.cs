/*
 * Lets the user browse podcast directories published as OPML and tick feeds to subscribe to.
 * populateTree downloads the directory picked in the combo box and builds folder nodes from
 * outlines not typed link; link outlines become leaves whose Tag holds their URL, and
 * getCategories repeats this for nested folders. Leaves pointing to another .opml file are
 * expanded on first selection by loading that file under them. Checking nodes adds their URLs to
 * selectedFeeds, which the caller reads after the Subscribe button closes the form with OK.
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
	/// Summary description for frmBrowseOpml.
	/// </summary>
	public class frmBrowseOpml : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TreeView treeOPML;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label labelUrl;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonSubscribe;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboDirectory;
		/// <summary>
		/// Rebuilt empty on each Load; holds one FeedItem per checked URL and persists across
		/// directory switches.
		/// </summary>
		public FeedList selectedFeeds ;
		public frmBrowseOpml()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBrowseOpml));
			this.treeOPML = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.labelUrl = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonSubscribe = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.comboDirectory = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// treeOPML
			// 
			this.treeOPML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.treeOPML.CheckBoxes = true;
			this.treeOPML.ImageList = this.imageList1;
			this.treeOPML.Location = new System.Drawing.Point(8, 40);
			this.treeOPML.Name = "treeOPML";
			this.treeOPML.Size = new System.Drawing.Size(392, 240);
			this.treeOPML.TabIndex = 0;
			this.treeOPML.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeOPML_AfterCheck);
			this.treeOPML.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeOPML_AfterSelect);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// labelUrl
			// 
			this.labelUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelUrl.Location = new System.Drawing.Point(8, 288);
			this.labelUrl.Name = "labelUrl";
			this.labelUrl.Size = new System.Drawing.Size(392, 24);
			this.labelUrl.TabIndex = 1;
			this.labelUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(336, 320);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(64, 24);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "&Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonSubscribe
			// 
			this.buttonSubscribe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSubscribe.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonSubscribe.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSubscribe.Location = new System.Drawing.Point(224, 320);
			this.buttonSubscribe.Name = "buttonSubscribe";
			this.buttonSubscribe.Size = new System.Drawing.Size(104, 24);
			this.buttonSubscribe.TabIndex = 3;
			this.buttonSubscribe.Text = "&Subscribe selected";
			this.buttonSubscribe.Click += new System.EventHandler(this.buttonSubscribe_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Directory";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboDirectory
			// 
			this.comboDirectory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboDirectory.Location = new System.Drawing.Point(80, 8);
			this.comboDirectory.Name = "comboDirectory";
			this.comboDirectory.Size = new System.Drawing.Size(320, 21);
			this.comboDirectory.TabIndex = 5;
			this.comboDirectory.SelectedIndexChanged += new System.EventHandler(this.comboDirectory_SelectedIndexChanged);
			// 
			// frmBrowseOpml
			// 
			this.AcceptButton = this.buttonSubscribe;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(408, 350);
			this.Controls.Add(this.comboDirectory);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonSubscribe);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.labelUrl);
			this.Controls.Add(this.treeOPML);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmBrowseOpml";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = " Browse Directory";
			this.Load += new System.EventHandler(this.frmBrowseOpml_Load);
			this.ResumeLayout(false);

		}
		#endregion
		
		// FORM EVENTS
		private void frmBrowseOpml_Load(object sender, System.EventArgs e)
		{
			selectedFeeds = new FeedList();
			comboDirectory.Items.Clear() ;
			comboDirectory.Items.Add("ipodder.org") ;
			comboDirectory.Items.Add("allpodcasts.com") ;
			// No combo item is selected yet, so Text is empty and populateTree uses its default
			// directory.
			populateTree();			
		}
	
		

		private void populateTree()
		{
			Cursor.Current = Cursors.WaitCursor;
			treeOPML.Nodes.Clear();
			treeOPML.BeginUpdate();
			WebClient client = new WebClient();
			Stream stream = null;
			string strDirectory="" ;
			try
			{
				// Any text other than the allpodcasts entry, including empty, falls to the default
				// URL.
				switch (comboDirectory.Text)
				{
					case "allpodcasts.com":
						strDirectory = "http://www.allpodcasts.com/Directory/AllOpml.aspx";
						break ;
					default:
						strDirectory = "http://directory.example/ipodderDirectory.opml" ;
						break ;
				}
				// READ OPML
				stream = client.OpenRead(strDirectory);
				// Read XML
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(strDirectory);
				XmlNode bodyNode = xmlDoc.DocumentElement.SelectSingleNode("body");
				XmlNodeList bodyNodes = bodyNode.SelectNodes("outline[not(@type='link')]");
				if(bodyNodes!=null)
				{
					foreach(XmlNode outlineNode in bodyNodes)
					{
						string strName = "" ;
						if(outlineNode.Attributes["title"]!=null)
							strName = outlineNode.Attributes["title"].InnerText ;
						else
							strName = outlineNode.Attributes["text"].InnerText ;
						
						TreeNode tn = treeOPML.Nodes.Add(strName);
						tn.ImageIndex =0;
						tn.SelectedImageIndex =2;
						// Find categories of current outline
						XmlNodeList nodeList = outlineNode.SelectNodes("outline[(@type='link')]");
						foreach(XmlNode node in nodeList)
						{
							string strNodename = "" ;
							if(node.Attributes["title"]!=null)
								strNodename = node.Attributes["title"].InnerText ;
							else
								strNodename = node.Attributes["text"].InnerText ;
							TreeNode tn1 = new TreeNode(strNodename);
							string strNodeUrl = "" ;
							if(node.Attributes["xmlUrl"]!=null)
								strNodeUrl = node.Attributes["xmlUrl"].InnerText ;
							else
								strNodeUrl = node.Attributes["url"].InnerText ;
							// A Tag is what marks a node as a link: AfterCheck adds only tagged
							// nodes to selectedFeeds and AfterSelect treats untagged nodes as
							// plain folders.
							tn1.Tag = strNodeUrl ;
							if(strNodeUrl.Substring(strNodeUrl.LastIndexOf(".")+1).ToLower()=="opml")
							{
								// Image text
								tn1.ImageIndex =0;
								tn1.SelectedImageIndex =2;
							}
							else
							{
								// Image Definition
								tn1.ImageIndex =1;
								tn1.SelectedImageIndex =1;
							}
							tn.Nodes.Add(tn1);
						}//Eof:XmlNode in xmlNodelist
						// Called after the leaves are added, so within a folder the links come
						// before its subfolders.
						getCategories(outlineNode,tn);
					}
				}//Eof:OPML not null
			}
			catch(Exception ex)
			{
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
		/// Mirrors one level of populateTree for each nested folder: add the folder node, its link
		/// leaves, then recurse.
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
			XmlNodeList nodeList = node.SelectNodes("outline[not(@type='link')]");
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
					XmlNodeList outlineNodeList = outlineNode.SelectNodes("outline[@type='link']");
					foreach(XmlNode outlineNode1 in outlineNodeList)
					{
						string strNodename = "" ;
						if(outlineNode1.Attributes["title"]!=null)
							strNodename = outlineNode1.Attributes["title"].InnerText ;
						else
							strNodename = outlineNode1.Attributes["text"].InnerText ;
						TreeNode tn1 = new TreeNode(strNodename);
						string strNodeurl = "" ;
						if(outlineNode1.Attributes["xmlUrl"]!=null)
							strNodeurl = outlineNode1.Attributes["xmlUrl"].InnerText ;
						else
							strNodeurl = outlineNode1.Attributes["url"].InnerText ;
						tn1.Tag = strNodeurl ;
						if(strNodeurl.Substring(strNodeurl.LastIndexOf(".")+1).ToLower()=="opml")
						{
							// Image text
							tn1.ImageIndex =0;
							tn1.SelectedImageIndex =2;
						}
						else
						{
							// Image Definition
							tn1.ImageIndex =1;
							tn1.SelectedImageIndex =1;
						}
						tn.Nodes.Add(tn1);
					}
					getCategories(outlineNode,tn);
				}
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Setting Checked on a child raises AfterCheck for that child too, so a check or uncheck
		/// cascades to all descendants, adding or removing every tagged one.
		/// </summary>
		private void treeOPML_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node.Checked)
			{
				if(e.Node.Tag!=null)
				{
					// Skips URLs already present, so a feed listed under two folders, or
					// re-checked, is stored once.
					if(selectedFeeds.getByUrl(e.Node.Tag.ToString())==null)
					{
						// Any tagged node is added, including links to .opml directories.
						FeedItem fi = new FeedItem();
						fi.Title = e.Node.Text ;
						fi.Url = e.Node.Tag.ToString();
						selectedFeeds.Add(fi);
					}
				}
				for(int i=0;i<e.Node.Nodes.Count;i++)
				{
					e.Node.Nodes[i].Checked = true ;
				}
			}
			else
			{
				if(e.Node.Tag!=null)
				{
					// Removal is by URL string, matching how the entry was looked up when added.
					selectedFeeds.Remove(e.Node.Tag.ToString());
				}
				for(int i=0;i<e.Node.Nodes.Count;i++)
				{
					e.Node.Nodes[i].Checked = false ;
				}

			}
		}

		/// <summary>
		/// Links to .opml files load their contents under the node the first time they are
		/// selected; other links show their URL in labelUrl and folders clear it.
		/// </summary>
		private void treeOPML_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node.Tag!=null)
			{
				string strUrl = e.Node.Tag.ToString();
				if(strUrl.Substring(strUrl.LastIndexOf(".")+1).ToLower()=="opml")
				{
					// Guards against loading twice; a file that yielded no nodes is fetched again
					// on the next selection.
					if(e.Node.Nodes.Count==0)
					{
						// Loadnodes
						WebClient client = new WebClient();
						Stream stream = null;
						try
						{
							stream = client.OpenRead(strUrl);
							// Read XML
							XmlDocument xmlDoc = new XmlDocument();
							xmlDoc.XmlResolver = null;
							xmlDoc.Load(stream);
							XmlNode bodyNode = xmlDoc.DocumentElement.SelectSingleNode("body");
							XmlNodeList bodyNodes = bodyNode.SelectNodes("outline[not(@type='link')]");
							if(bodyNodes!=null)
							{
								foreach(XmlNode outlineNode in bodyNodes)
								{
									string strName = "" ;
									if(outlineNode.Attributes["title"]!=null)
										strName = outlineNode.Attributes["title"].InnerText ;
									else
										strName = outlineNode.Attributes["text"].InnerText ;
						
									// New nodes hang under the selected link node rather than the
									// tree root, with the same folder and leaf layout as
									// populateTree.
									TreeNode tn = e.Node.Nodes.Add(strName);
									tn.ImageIndex =0;
									tn.SelectedImageIndex =2;
									// Find categories of current outline
									XmlNodeList nodeList = outlineNode.SelectNodes("outline[(@type='link')]");
									foreach(XmlNode node in nodeList)
									{
										string strNodename = "" ;
										if(node.Attributes["title"]!=null)
											strNodename = node.Attributes["title"].InnerText ;
										else
											strNodename = node.Attributes["text"].InnerText ;
										TreeNode tn1 = new TreeNode(strNodename);
										string strNodeUrl = "" ;
										if(node.Attributes["xmlUrl"]!=null)
											strNodeUrl = node.Attributes["xmlUrl"].InnerText ;
										else
											strNodeUrl = node.Attributes["url"].InnerText ;
										tn1.Tag = strNodeUrl ;
										if(strNodeUrl.Substring(strNodeUrl.LastIndexOf(".")+1).ToLower()=="opml")
										{
											// Image text
											tn1.ImageIndex =0;
											tn1.SelectedImageIndex =2;
										}
										else
										{
											// Image Definition
											tn1.ImageIndex =1;
											tn1.SelectedImageIndex =1;
										}
										tn.Nodes.Add(tn1);
									}//Eof:XmlNode in xmlNodelist
									getCategories(outlineNode,tn);
								}
							}
						}
						catch(Exception ex)
						{
							MessageBox.Show(ex.Message);
						}
						finally
						{
							if(stream!=null)
								stream.Close();
							client.Dispose();
						}
					}

				}
				else
				{
					// An .opml link never reaches this branch, so labelUrl keeps its previous text
					// when one is selected.
					labelUrl.Text = e.Node.Tag.ToString();
				}
			}
			else
			{
				labelUrl.Text = "" ;
			}
		}

		/// <summary>
		/// Closing needs no code: the button's DialogResult is Cancel and it is the form's
		/// CancelButton.
		/// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// The button's DialogResult of OK closes the form, leaving selectedFeeds with the checked
		/// feeds for the caller.
		/// </summary>
		private void buttonSubscribe_Click(object sender, System.EventArgs e)
		{
		
		}

		private void comboDirectory_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Repopulate tree
			populateTree();
		}
	}
}
