using System;
using System.Configuration;
using System.IO;

namespace doppler
{
	/// <summary>
	/// The program's settings, read from the appSettings of its .config file.
	/// </summary>
	public class Settings
	{
		// Folder of the history, the log, the feeds store and the downloads; a relative path
		// stands beside the program
		public string DownloadLocation;
		// Milliseconds a web request may take
		public int TimeOut;
		// 0 = No logging, 1 = Error logging, 2 = Informational logging
		public int LogLevel;

		public Settings()
		{
			DownloadLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DownloadLocation"]);
			Directory.CreateDirectory(DownloadLocation);
			TimeOut = int.Parse(ConfigurationManager.AppSettings["TimeOut"]);
			LogLevel = int.Parse(ConfigurationManager.AppSettings["LogLevel"]);
		}
	}
}
