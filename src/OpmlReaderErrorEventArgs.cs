/*
 * Carries to Error event handlers the same text OpmlReader also stores in OpmlFeed.ErrorMessage.
 */
using System;

namespace doppler
{
	/// <summary>
	/// Summary description for ApplicationMessageEventArgs.
	/// </summary>
	public class OpmlReaderErrorEventArgs : EventArgs
	{
		public string Message
		{
			get {return message;}
			set {message = value;}
		}
		private string message;

		public OpmlReaderErrorEventArgs()
		{
		}
	}
}
