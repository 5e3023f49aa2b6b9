namespace doppler
{
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// 
	/// The subscriptions: a FeedList kept as feeds.xml in the download folder
	/// 
	/// </summary>
	public class FeedHandler
	{
		public FeedList feedList;

		/// <summary>
		/// 
		/// Constructor. Reads the subscriptions file into memory
		/// 
		/// </summary>
		public FeedHandler()
		{
			feedList = new FeedList();
			string filename = fileName();
			if(File.Exists(filename))
			{
				FileStream fs = new FileStream(filename, FileMode.Open);
				feedList = (FeedList)new XmlSerializer(typeof(FeedList)).Deserialize(fs);
				fs.Close();
			}
		}

		/// <summary>
		/// 
		/// Subscribes a feed that isn't subscribed yet and writes the file
		/// 
		/// </summary>
		public void AddItem(FeedItem feedItem)
		{
			if(feedList.getByUrl(feedItem.Url) != null)
				return;
			feedList.Add(feedItem);
			StreamWriter writer = new StreamWriter(fileName());
			new XmlSerializer(typeof(FeedList)).Serialize(writer, feedList);
			writer.Close();
		}

		private string fileName()
		{
			return new Settings().DownloadLocation + "\\feeds.xml";
		}
	}
}
