namespace doppler
{
	using System.Threading;
	using System.IO;
	using System.Xml.XPath;
	using System.Xml.Serialization;
	using System.Web;
		
	/// <summary>
	/// 
	/// Used to handle the reading and writing of the history file
	/// 
	/// </summary>
	public class History
	{		
		/// <summary>
		/// Loaded from history.xml at construction. Every mutating method below writes the whole
		/// list back to the file before it returns.
		/// </summary>
		public HistoryList historyList;
		private Mutex mut;

		/// <summary>
		/// 
		/// Constructor. Reads the whole history file into memory
		/// 
		/// </summary>
		public History()
		{
			// This is a named mutex, so every process and thread that opens the same name shares
			// it, and access to the history file is serialized. A thread may acquire it again
			// while already holding it. That lets AddItem, ClearAll and the Delete methods call
			// WriteHistoryList inside their own lock. Each WaitOne needs its own ReleaseMutex.
			mut=new Mutex(false, "DopplerHistoryHandler");		
			historyList = ReadHistoryList();
		}

		/// <summary>
		/// 
		/// Reads the whole history file into memory again and discards current presets
		/// 
		/// </summary>
		public void ReRead()
		{
			mut.WaitOne();
			try
			{
				// Replaces the whole in-memory list with the file contents.
				historyList = ReadHistoryList();
			}
			finally
			{
				mut.ReleaseMutex();
			}
		}

		/// <summary>
		/// 
		/// Clears all entries in the history list
		/// Scrap that file!
		/// 
		/// </summary>
		public void ClearAll()
		{
			mut.WaitOne();
			try
			{
				historyList = new HistoryList();
				// Overwrites the file with an empty list rather than deleting it.
				this.WriteHistoryList();		
			}
			finally
			{
				mut.ReleaseMutex();
			}
		}

		/// <summary>
		/// 
		/// Writes and updates the current history list to the file
		/// 
		/// </summary>
		public void WriteHistoryList()
		{
			mut.WaitOne();
			Settings settings = new Settings();
			// For a download location D the file is D followed by \history.xml.
			string filename = settings.DownloadLocation + "\\history.xml";
			
			XmlSerializer serializer;
			TextWriter writer = null;
			try
			{
				serializer = new XmlSerializer(this.historyList.GetType());
				// Opening a StreamWriter on a path truncates any existing file, so the file holds
				// exactly the current list.
				writer = new StreamWriter(filename);
				serializer.Serialize(writer, historyList);
			}
			finally
			{
				if(writer != null)
					writer.Close();
				mut.ReleaseMutex();
			}
		}

		public bool itemGUIDExists(string strGuid)
		{			
			for(int i=0; i < historyList.Count; i++)
			{
				// Linear scan. == is ordinal string equality, so a null argument matches entries
				// whose guid is null.
				if(historyList[i].guid == strGuid)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// 
		/// Checks if entry with particular URL on disk exists
		/// 
		/// </summary>
		public bool itemURLExists(string strURL)
		{
			bool flag = false;
			for(int i = 0; i < historyList.Count; i++)
			{
				if(historyList[i].FileName == strURL)
				{
					flag = true;
					break;
				}
			}
			return flag;
		}

		/// <summary>
		/// 
		/// Adds a permanent entry to the history list
		/// 
		/// </summary>
		public void AddItem(HistoryItem histItem)
		{
			mut.WaitOne();
			try
			{
				historyList.Add(histItem);
				this.WriteHistoryList();
			}
			finally
			{
				mut.ReleaseMutex();
			}
		}

		/// <summary>
		/// 
		/// Deletes the first instance of HistoryItem
		/// 
		/// </summary>
		public bool DeleteItem(HistoryItem historyItem)
		{
			bool flag = false;
			mut.WaitOne();
			try
			{
				for(int i=0; i < historyList.Count; i++)
				{
					// Matches on FileName, not on the object itself. Only the first match is
					// removed, and the file is rewritten only when an entry is removed.
					if(historyList[i].FileName == historyItem.FileName)
					{
						historyList.RemoveAt(i);
						WriteHistoryList();
						flag = true;
						break;
					}
				}
			}
			finally
			{
				mut.ReleaseMutex();
			}
			return flag;
		}

		public bool DeleteItemByGuid(string strGUID)
		{
			bool flag = false;
			mut.WaitOne();
			try
			{
				for(int i=0; i < historyList.Count; i++)
				{
					if(historyList[i].guid == strGUID)
					{
						historyList.RemoveAt(i);
						WriteHistoryList();
						flag = true;
						break;
					}
				}
			}
			finally
			{
				mut.ReleaseMutex();
			}
			return flag;
		}
		

		/// <summary>
		/// 
		/// Get all HistoryItems for a particular Feed
		/// Low cost calls because all history entries are stored into memory on construction
		/// 
		/// </summary>
		public HistoryList getHistoryItems(string strFeedURL)
		{
			// A fresh list holding the matching entries, so adding to or removing from it leaves
			// historyList unchanged. It is empty when no entry has that FeedUrl.
			HistoryList hl = new HistoryList();
			for(int i = 0; i < historyList.Count; i++)
			{
				if(historyList[i].FeedUrl == strFeedURL)
				{
					hl.Add(historyList[i]);
				}
			}
			return hl;			
		}

		/// <summary>
		/// 
		/// Reads the history file into memory
		/// 
		/// </summary>
		public HistoryList ReadHistoryList()
		{
			mut.WaitOne();
			Settings settings = new Settings();
			string filename = settings.DownloadLocation + "\\history.xml";
			// This local list shadows the field. The method only returns the result, and the
			// caller decides whether to assign it. A missing file yields an empty list.
			HistoryList historyList = new HistoryList();
			if(File.Exists(filename) == true)
			{
				XmlSerializer serializer;
				FileStream fs = null;
				try
				{
					fs = new FileStream(filename, FileMode.Open);
					serializer = new XmlSerializer(historyList.GetType());
					historyList = (HistoryList)serializer.Deserialize(fs);
				}
				finally
				{
					if(fs != null)
						fs.Close();
					mut.ReleaseMutex();
				}
			}	
			else
			{
				// Both branches must release exactly once, because the mutex was taken before the
				// File.Exists check.
				mut.ReleaseMutex();
			}
			return historyList;
		}
	}
}
