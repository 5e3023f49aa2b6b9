/*
 * End-to-end tests that run Program.Main once per command against canned web content. ProxyFixture
 * writes the responses under a temp folder, starts a local proxy script that serves them and
 * points WebRequest's default proxy at it, so the code's fixed URLs resolve there. It is built
 * once for the class and killed afterwards. Each test starts with an empty download folder, drives
 * the dialogs through Helpers.Run and checks the printed output, the form controls and the files
 * left behind.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using GlacialComponents.Controls;
using Xunit;
using static doppler.Helpers;

namespace doppler
{
	// The stand-in proxy of stubs/servers, serving the fixed URLs of the code from a folder of
	// its own
	public class ProxyFixture : IDisposable
	{
		/// <summary>
		/// The proxy process, kept so Dispose can end it.
		/// </summary>
		Process proxy;

		public ProxyFixture()
		{
			// Technology holds Tech Talk and a nested Gadgets folder. Music links to music.opml,
			// which is served, and to gone.opml, which is not, so opening it fails.
			Serve("directory.example/ipodderDirectory.opml", "<opml><body><outline text='Technology'><outline text='Tech Talk' type='link' url='http://feeds.example/tech.xml'/>"
				+ "<outline text='Gadgets'><outline text='Gadget Hour' type='link' url='http://feeds.example/gadgets.xml'/></outline></outline>"
				+ "<outline text='Music'><outline text='More' type='link' url='http://directory.example/music.opml'/><outline text='Gone' type='link' url='http://directory.example/gone.opml'/></outline></body></opml>");
			Serve("directory.example/music.opml", "<opml><body><outline text='Jazz'><outline text='Late Jazz' type='link' url='http://feeds.example/jazz.xml'/></outline></body></opml>");
			// The second directory in the browse dialog's list, with News as its only category.
			Serve("www.allpodcasts.com/Directory/AllOpml.aspx", "<opml><body><outline title='News'><outline title='Morning' type='link' xmlUrl='http://feeds.example/news.xml'/></outline></body></opml>");
			// The bloglines tests pass ann with pw to succeed and with wrong to fail.
			Serve("rpc.bloglines.com/users", "ann:pw\n");
			// Subscriptions holds one folder, Podcasts, above Music with the Jazz feed, plus a
			// feed T beside it. Podcasts has only a text attribute.
			Serve("rpc.bloglines.com/ann.opml", "<opml><body><outline title='Subscriptions'><outline text='Podcasts'><outline title='Music'><outline title='Jazz' type='rss' xmlUrl='j'/>"
				+ "</outline></outline><outline title='T' type='rss' xmlUrl='t'/></outline></body></opml>");
			// Two comes first, with an escaped description, a pubDate and two enclosures, the exe
			// before the mp3; One has only a title and a link.
			Serve("feeds.example/tech.xml", "<rss><channel><title>Tech</title><link>http://feeds.example/</link>"
				+ "<item><title>Two</title><link>http://feeds.example/2</link><description>&lt;i&gt;second&lt;/i&gt;</description><pubDate>Tue, 08 Dec 2026 09:00:00 GMT</pubDate>"
				+ "<enclosure url='http://feeds.example/media/setup.exe'/><enclosure url='http://feeds.example/media/two.mp3'/></item>"
				+ "<item><title>One</title><link>http://feeds.example/1</link></item></channel></rss>");
			// The only enclosure served; setup.exe and gone.mp3 have no response file.
			Serve("feeds.example/media/two.mp3", "ID3 sound");
			// The feed's one enclosure has no response file, so its download fails.
			Serve("feeds.example/gone.xml", "<rss><channel><item><enclosure url='http://feeds.example/media/gone.mp3'/></item></channel></rss>");

			// Walks up from the build folder until it finds the folder that holds the proxy
			// script.
			string script = AppDomain.CurrentDomain.BaseDirectory;
			while(!File.Exists(Path.Combine(script, "stubs/servers/proxy.py")))
				script = Path.GetDirectoryName(script.TrimEnd('/'));
			ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(script, "stubs/servers/proxy.py") + "\" \"" + Path.Combine(Path.GetTempPath(), "podcast-tests/web") + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			proxy = Process.Start(start);
			// Stderr is drained in the background so the child can't block on a full pipe.
			proxy.BeginErrorReadLine();
			// The first stdout line ends with the proxy's address, and its last space-separated
			// word becomes the proxy for every WebRequest.
			WebRequest.DefaultWebProxy = new WebProxy("http://" + proxy.StandardOutput.ReadLine().Split(' ').Last());
			ServicePointManager.ServerCertificateValidationCallback = delegate { return true; };
		}

		static void Serve(string path, string text)
		{
			// Everything is written under podcast-tests/web, the folder the proxy is started with.
			Write("web/" + path, text);
		}

		public void Dispose()
		{
			proxy.Kill();
		}
	}

	/// <summary>
	/// xUnit builds one ProxyFixture for all these tests and a new instance of this class per test,
	/// so Clean runs before each test.
	/// </summary>
	public class JobTests : IClassFixture<ProxyFixture>
	{
		public JobTests(ProxyFixture proxy)
		{
			Clean();
		}

		[Fact]
		public void Browse_loads_the_directories_and_subscribes_the_checked_feeds()
		{
			// Set when the error dialog for gone.opml appears, which proves it was shown.
			Form message = null;
			string output = Run(form =>
			{
				if(!(form is frmBrowseOpml))
				{
					message = form;
					form.Close();
					return;
				}
				frmBrowseOpml browse = (frmBrowseOpml)form;
				TreeView tree = browse.treeOPML;
				Assert.Equal(new[] { "Technology", "Music" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
				// Checking a category checks its feeds, nested ones too; unchecking one drops it
				tree.Nodes[0].Checked = true;
				Assert.Equal(new[] { "Tech Talk", "Gadget Hour" }, browse.selectedFeeds.Cast<FeedItem>().Select(f => f.Title));
				// Gadget Hour is dropped again, leaving Tech Talk as the only feed selected.
				tree.Nodes[0].Nodes[1].Nodes[0].Checked = false;
				// Selecting a link to an opml file loads it under the link
				tree.SelectedNode = tree.Nodes[1].Nodes[0];
				// Nodes[1].Nodes[0] is the More link; music.opml's Jazz folder and its Late Jazz
				// feed hang under it.
				Assert.Equal("Late Jazz", tree.Nodes[1].Nodes[0].Nodes[0].Nodes[0].Text);
				// One that can't be read shows the error and loads nothing
				tree.SelectedNode = tree.Nodes[1].Nodes[1];
				Assert.Empty(tree.Nodes[1].Nodes[1].Nodes);
				// Index 1 switches to the second directory and replaces the tree with its News
				// category.
				Find<ComboBox>(browse).SelectedIndex = 1;
				Assert.Equal("News", tree.Nodes[0].Text);
				// Only Tech Talk is printed, so the selection made before the switch survives it.
				Click(browse, "&Subscribe selected");
			}, "browse");

			Assert.NotNull(message);
			Assert.Equal("Tech Talk\thttp://feeds.example/tech.xml" + Environment.NewLine, output);
			Assert.Equal("http://feeds.example/tech.xml", new FeedHandler().feedList.Cast<FeedItem>().Single().Url);
		}

		[Fact]
		public void Browse_closed_subscribes_nothing()
		{
			// Closing with a checked category must print nothing and leave feeds.xml empty.
			string output = Run(form =>
			{
				((frmBrowseOpml)form).treeOPML.Nodes[0].Checked = true;
				Click(form, "&Close");
			}, "browse");

			Assert.Equal("", output);
			Assert.Empty(new FeedHandler().feedList);
		}

		[Fact]
		public void Bloglines_lists_the_folders_and_prints_the_chosen_path()
		{
			string output = Run(form =>
			{
				TreeView tree = Find<TreeView>(form);
				// Only Podcasts is listed under Subscriptions, since T is a feed and not a folder.
				Assert.Equal(1, tree.Nodes[0].Nodes.Count);
				tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
				Click(form, "&OK");
			}, "bloglines", "ann", "pw");

			// The chosen folder's path from the root, joined with backslashes.
			Assert.Equal("Subscriptions\\Podcasts\\Music" + Environment.NewLine, output);
		}

		[Fact]
		public void Bloglines_with_a_wrong_password_shows_the_error_instead_of_a_tree()
		{
			// Records the order of the forms: the error message has to come before the category
			// dialog.
			Form[] forms = new Form[2];
			int treeNodes = -1;
			string output = Run(form =>
			{
				forms[forms[0] == null ? 0 : 1] = form;
				if(form is frmBlogLinesCategory)
				{
					treeNodes = Find<TreeView>(form).Nodes.Count;
					Click(form, "&Cancel");
				}
				else
					form.Close();
			}, "bloglines", "ann", "wrong");

			Assert.False(forms[0] is frmBlogLinesCategory);
			Assert.True(forms[1] is frmBlogLinesCategory);
			// The category dialog still opens after the error, but with an empty tree.
			Assert.Equal(0, treeNodes);
			Assert.Equal("", output);
		}

		[Fact]
		public void Read_lists_the_posts_and_keeps_a_chosen_one_read()
		{
			Run(form =>
			{
				GlacialList list = Find<GlacialList>(form);
				// The posts keep feed order, and the second column shows pubDate.
				Assert.Equal(new[] { "Two", "One" }, list.Items.Cast<GLItem>().Select(i => i.Text));
				Assert.Equal("Tue, 08 Dec 2026 09:00:00 GMT", list.Items[0].SubItems[1].Text);
				// An unread post is bold; selecting it marks it read and drops the bold.
				Assert.True(list.Items[0].Font.Bold);
				list.Items[0].Selected = true;
				Assert.False(list.Items[0].Font.Bold);
				// The viewer shows the title in bold and the description's markup escaped, as
				// text.
				Assert.Contains("<b>Two</b>", Find<AxWebBrowser>(form).Text);
				// The post's own markup is shown as text
				Assert.Contains("<td>&lt;i&gt;second&lt;/i&gt;</td>", Find<AxWebBrowser>(form).Text);
				Click(form, "&Close");
			}, "read", "http://feeds.example/tech.xml");

			// A second run reads the store that the first run saved: Two stays read, while One,
			// never selected, is still bold.
			Run(form =>
			{
				GlacialList list = Find<GlacialList>(form);
				Assert.False(list.Items[0].Font.Bold);
				Assert.True(list.Items[1].Font.Bold);
				form.Close();
			}, "read", "http://feeds.example/tech.xml");
		}

		[Fact]
		public void Read_of_a_feed_that_is_not_there_prints_the_error()
		{
			// A null act makes any shown form fail the run, so this also checks that only text was
			// printed.
			Assert.Contains("404", Run(null, "read", "http://feeds.example/none.xml"));
		}

		[Fact]
		public void Preview_refuses_the_exe_and_downloads_the_mp3()
		{
			// The caption of the first form other than the progress window, which is expected to
			// be the refusal shown for the exe.
			string caption = null;
			Exception opening = Record.Exception(() => Run(form =>
			{
				if(!(form is frmProgress))
				{
					caption = form.Text;
					form.Close();
				}
			}, "preview", "http://feeds.example/tech.xml", "1"));

			// The exe is refused and the mp3, the next enclosure, is downloaded into the download
			// folder.
			Assert.Equal("Not previewing", caption);
			Assert.Equal("ID3 sound", File.ReadAllText(Path.Combine(new Settings().DownloadLocation, "two.mp3")));
			// Mono hands no data file to a player: Process.Start refuses it
			Assert.True(opening == null || opening is Win32Exception);
		}

		[Fact]
		public void Preview_opens_no_failed_download_and_keeps_one_of_no_stated_length()
		{
			// Process.Start of the missing file would throw
			Run(null, "preview", "http://feeds.example/gone.xml", "1");
			// The failed download leaves no file behind.
			Assert.False(File.Exists(Path.Combine(new Settings().DownloadLocation, "gone.mp3")));

			// Binding port 0 gets a free port from the system; the listener is stopped so
			// HttpListener can take that port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			HttpListener server = new HttpListener();
			server.Prefixes.Add(url);
			server.Start();
			server.BeginGetContext(result =>
			{
				HttpListenerResponse response = server.EndGetContext(result).Response;
				// A chunked reply carries no Content-Length, so the download has no stated length
				// to check against.
				response.SendChunked = true;
				response.OutputStream.Write(Encoding.ASCII.GetBytes("ID3 sound"), 0, 9);
				response.Close();
			}, null);
			string file = Path.Combine(new Settings().DownloadLocation, "chunked.mp3");
			// Gives 9, the number of bytes in the body, and keeps the file.
			Assert.Equal(9, Preview.DownloadFile(url + "chunked.mp3", file, 1024));
			server.Stop();
			Assert.Equal("ID3 sound", File.ReadAllText(file));
		}

		[Fact]
		public void Import_subscribes_each_feed_of_an_opml_file_or_prints_its_error()
		{
			// A is inside Folder and B two levels deep; the folders themselves have no xmlUrl.
			string path = Write("import.opml", "<opml><body><outline text='Folder'><outline text='A' type='rss' xmlUrl='http://a/rss'/>"
				+ "<outline text='Inner'><outline text='B' type='rss' xmlUrl='http://b/rss'/></outline></outline></body></opml>");

			// Both nested feeds are subscribed in document order, and the folders are not.
			Assert.Equal("A\thttp://a/rss" + Environment.NewLine + "B\thttp://b/rss" + Environment.NewLine, Run(null, "import", path));
			Assert.Equal(new[] { "http://a/rss", "http://b/rss" }, new FeedHandler().feedList.Cast<FeedItem>().Select(f => f.Url));

			// A truncated file prints the reader's message and subscribes nothing.
			Assert.StartsWith("Xml error", Run(null, "import", Write("bad.opml", "<opml>")));
		}
	}
}
