/*
 * Carries an error message as event data; the message starts as null.
 */
using System;
using System.Windows.Forms;

namespace doppler
{	
	public class RssReaderErrorEventArgs : EventArgs
	{
		private string message;
		public string Message
		{
			get{return message;}
			set{message=value;}
		}

		public RssReaderErrorEventArgs()
		{
		}
	}

	
}
