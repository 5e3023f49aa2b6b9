using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace doppler
{
	/// <summary>
	/// Summary description for Preview.
	/// </summary>
	public class Preview
	{
		private string strUrl;
		private string strPath;
		private FeedItem item;
		private int maxLength;
		private FeedHandler feedHandler;
		private RssFeedsHandler rssFeedsHandler;

		public Preview(int intLength, string strFeedURL, string strDownloadLocation, FeedItem fItem, FeedHandler feedHandlerIn, RssFeedsHandler rssFeedHandlerIn)
		{
			strUrl = strFeedURL;
			strPath = strDownloadLocation;
			item = fItem;
			feedHandler = feedHandlerIn;
			rssFeedsHandler = rssFeedHandlerIn;
			maxLength = intLength;
		}

		/// <summary>
		/// Downloads and opens the enclosures of the first item whose enclosure list is not null,
		/// then returns, so later items are never previewed.
		/// </summary>
		public void readRss()
		{
			RssReader rdr = new RssReader(rssFeedsHandler, feedHandler);
			rdr.RdfMode=false;
			RssFeed myFeed = rdr.Retrieve(item, true);

			// Only a null or empty error message counts as success; otherwise nothing is previewed
			// and nothing is shown.
			if((myFeed.ErrorMessage==null) || (myFeed.ErrorMessage==""))
			{
				RssItems myItems = myFeed.Items;
				int myItmCount = myItems.Count;	
				for(int i=0; i<myItmCount; i++)
				{					
					// Keeps the UI responsive while items are scanned on the UI thread.
					Application.DoEvents();
					RssItem myItem = myItems[i];
					if(myItem.Enclosures!=null)
					{						
						for(int x=0; x<myItem.Enclosures.Count; x++)
						{
							EnclosureItem encItem = myItem.Enclosures[x];
							// Takes the text after the last slash or backslash, so "a/b\c.mp3"
							// gives "c.mp3"; with neither, the index is -1 and the whole URL is
							// kept.
							int intNameStart = Math.Max(encItem.EnclosureURL.LastIndexOf("/"), encItem.EnclosureURL.LastIndexOf("\\"));
							string strFilename = encItem.EnclosureURL.Substring(intNameStart+1);
							string strFullPath = strPath + @"\" + strFilename;
							// With no dot, LastIndexOf gives -1 and the whole file name becomes
							// the extension.
							string strFilenameExt = strFilename.Substring(strFilename.LastIndexOf(".")+1).ToLower();
							// A name holding characters that are invalid in file names, such as
							// "?" from a query string, is sent to the unsupported branch.
							if(strFilename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
							{
								strFilenameExt = "";
							}
							switch(strFilenameExt)
							{
								case "mp3":
								case "mp4":
								case "wmv":
								case "mov":
								case "avi":
								case "aac":
								case "m4b":
								case "jpg":
								case "bmp":
								case "gif":
									// maxLength is in megabytes, so 5 gives 5*1024*1024 = 5242880
									// bytes; the product is computed in int, so maxLength must
									// stay below 2048.
									if(DownloadFile(encItem.EnclosureURL, strFullPath, Convert.ToInt64(maxLength*1024*1024)) > 0)
										System.Diagnostics.Process.Start(strFullPath);
									break;
								default:
									MessageBox.Show("Unsupported or unsafe enclosure type encountered.", "Not previewing", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
									break;
							}
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns the bytes written, or 0 on any exception. The loop stops only after the total
		/// passes maxBytes, so a file can exceed maxBytes by up to one 1024-byte buffer.
		/// </summary>
		public static int DownloadFile(string remoteFilename, string localFilename, long maxBytes)
		{
			// Function will return the number of bytes processed
			// to the caller, or 0 when the download failed. Initialize to 0 here.
			int bytesProcessed = 0;

			Settings st = new Settings();
			frmProgress dlg = new frmProgress();

			// Assign values to these objects here so that they can
			// be referenced in the finally block
			Stream remoteStream = null;
			Stream localStream = null;
			WebResponse response = null;

			// Use a try/catch/finally block as both the WebRequest and Stream
			// classes throw exceptions upon error
			try
			{
				// Create a request for the specified remote file name
				WebRequest request = WebRequest.Create(remoteFilename);
				request.Timeout = st.TimeOut;
				if (request != null)
				{
					// Send the request to the server and retrieve the
					// WebResponse object 
					response = request.GetResponse();
					if (response != null)
					{
						// Once the WebResponse object has been retrieved,
						// get the stream object associated with the response's data
						remoteStream = response.GetResponseStream();

						// Create the local file
						try
						{
							localStream = new FileStream(localFilename, FileMode.Create, FileAccess.Write);
						}
						catch
						{
							if (localStream != null) { localStream.Close(); }
							// If this fallback also throws, the outer catch logs the error and the
							// method returns 0.
							localStream = File.Create(localFilename);					
						}

						// Allocate a 1k buffer
						byte[] buffer = new byte[1024];

						// Simple do/while loop to read from stream until
						// no bytes are returned
						if (response.ContentLength >= 0 && response.ContentLength < maxBytes)
						{
							// A known length under the cap sizes the bar exactly; otherwise the
							// bar allows maxBytes plus one buffer, the most the loop can write.
							dlg.progressBar1.Maximum = Convert.ToInt32(response.ContentLength);
						}
						else
						{
							dlg.progressBar1.Maximum = Convert.ToInt32(maxBytes)+1024;
						}
						dlg.Show();
						int bytesRead;
						do
						{
							// Read the next block from the remote stream
							bytesRead = remoteStream.Read (buffer, 0, buffer.Length);

							// Write data from the local buffer to
							// the local file
							localStream.Write (buffer, 0, bytesRead);

							// Increment total bytes processed
							bytesProcessed += bytesRead;
							// A value above Maximum throws, so a body longer than ContentLength
							// ends the download as a failure.
							dlg.progressBar1.Value = bytesProcessed;
							// Lets the progress dialog repaint between blocking reads on the UI
							// thread.
							Application.DoEvents();

						} while ((bytesRead > 0) && (bytesProcessed <= maxBytes));       

						dlg.Hide();
						dlg.Close();

						}
				}
				

			}
			catch(Exception e)
			{
				Logger log = new Logger();
				log.logMsg(e.Message +", while downloading "+remoteFilename, true, "Preview");
				// Partial downloads also report 0, so callers never open a file whose download
				// threw.
				bytesProcessed = 0;
			}
			finally
			{
				// Close the response and streams objects here 
				// to make sure they're closed even if an exception
				// is thrown at some point
				if (response != null) { response.Close(); }
				if (remoteStream != null) { remoteStream.Close(); }
				if (localStream != null) { localStream.Close(); }
				// Runs on every path, including when the dialog was never shown.
				dlg.Dispose();
			}

			// Return total bytes processed to caller.
			return bytesProcessed;
		}

		/// <summary>
		/// Returns the server-reported ContentLength, which is -1 when unknown, or 0 when the
		/// request fails.
		/// </summary>
		private long getDownloadsize(string remoteFilename)
		{
			Settings st = new Settings();
			WebResponse response = null;
			long lngFilesize=0;
			
			try
			{	
				WebRequest  req    = WebRequest.Create(remoteFilename);
				req.Timeout = st.TimeOut;
				response  = req.GetResponse();
				lngFilesize   += response.ContentLength;
				response.Close();
			}
			catch(Exception ex)
			{                
				Logger log = new Logger();			
				log.logMsg(ex.Message, true, "Preview");
			}
			finally
			{
				if (response != null) { response.Close(); }
			}

			return lngFilesize;
		}
	}
}
