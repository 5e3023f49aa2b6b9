// Stand-in for AxSHDocVw, the wrapper of Internet Explorer's COM control, which this machine
// lacks: no page is rendered, the viewer shows the text of the file it is navigated to.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_NewWindow3Event
	{
		public string bstrUrl;
		public bool cancel;
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object uRL;
	}

	public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);

	public class AxWebBrowser : TextBox, ISupportInitialize
	{
		public ContainerControl ContainingControl;
		public AxHost.State OcxState;

		// Raised when a page opens a new window, which a plain text view never does
		public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;

		public AxWebBrowser()
		{
			Multiline = true;
			ReadOnly = true;
			ScrollBars = ScrollBars.Both;
		}

		public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			Text = File.ReadAllText(url);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
