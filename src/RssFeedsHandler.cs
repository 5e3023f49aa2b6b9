/*
 * Owns the feed list and persists the whole handler with binary serialization to doppler.dat in
 * the configured download location. Each mutating method takes the machine-wide named mutex,
 * changes rssFeeds, calls save, and releases the mutex in finally, so processes opening the same
 * name see a consistent file. save and load take that mutex themselves; the nested WaitOne inside
 * a mutator succeeds because a Windows mutex is re-entrant for its owning thread. load is static
 * and builds the handler, so instances obtained through it reflect the saved state.
 */
using System;
using System.Runtime ;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary ;
using System.IO;

namespace doppler
{
	[Serializable()]	
	public class RssFeedsHandler 
	{
		public RssFeeds rssFeeds;
		
		public RssFeedsHandler()
		{
			rssFeeds = new RssFeeds();
		}
		
		/// <summary>
		/// Returns the last feed whose Url matches, or a new empty feed when none does; it reads
		/// without taking the mutex.
		/// </summary>
		public RssFeed getFeed(string strURL)
		{
			RssFeed rtnRssFeed = new RssFeed();
			for(int i=0; i<rssFeeds.Count; i++)
			{
				if(rssFeeds[i].Url==strURL)
				{
					rtnRssFeed = rssFeeds[i];
				}
			}
			return rtnRssFeed;
		}

		public bool feedExist(string strURL)
		{
			bool blnRtn=false;
			for(int i=0; i<rssFeeds.Count; i++)
			{
				if(rssFeeds[i].Url==strURL)
				{
					blnRtn=true;					
					break;
				}
			}
			return blnRtn;
		}

		public void AddItem(RssFeed rssFeed)
		{
			// A new Mutex object is opened per call; Close after ReleaseMutex disposes only this
			// handle, not the named mutex other holders use.
			Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
			rssmut.WaitOne();
			try
			{
				rssFeeds.Add(rssFeed);
				save();
			}
			finally
			{
				rssmut.ReleaseMutex();
				rssmut.Close();
			}
		}

		/// <summary>
		/// Items are matched by Link, not Guid; the first matching item in each feed with the Url
		/// is replaced and the file saved, and nothing is saved when no item matches.
		/// </summary>
		public void UpdateRssItem(RssFeed rssFeed, RssItem rssItem)
		{
			Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
			rssmut.WaitOne();
			try
			{
				for(int i=0; i<rssFeeds.Count; i++)
				{
					if(rssFeeds[i].Url==rssFeed.Url)
					{	
						for(int j=0; j<rssFeeds[i].Items.Count; j++)
						{
							if(rssFeeds[i].Items[j].Link==rssItem.Link)
							{
								rssFeeds[i].Items[j] = rssItem;
								save();
								break;						
							}
						}
					}
				}
			}
			finally
			{
				rssmut.ReleaseMutex();
				rssmut.Close();
			}
		}
		
		public void DeleteRssItem(RssFeed rssFeed, RssItem rssItem)
		{
			Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
			rssmut.WaitOne();
			try
			{
				for(int i=0; i<rssFeeds.Count; i++)
				{
					if(rssFeeds[i].Url==rssFeed.Url)
					{	
						for(int j=0; j<rssFeeds[i].Items.Count; j++)
						{
							if(rssFeeds[i].Items[j].Link==rssItem.Link)
							{
								rssFeeds[i].Items.RemoveAt(j);
								save();
								break;
							}
						}
					}
				}
			}
			finally
			{
				rssmut.ReleaseMutex();
				rssmut.Close();
			}
		}

		public void UpdateItem(string strUrl, RssFeed rssFeed)
		{
				Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
				rssmut.WaitOne();
				try
				{
					for(int i=0; i<rssFeeds.Count; i++)
					{
						if(rssFeeds[i].Url==strUrl)
						{
							rssFeeds[i]= rssFeed;
							save();
							break;
						}
					}
				}
				finally
				{
					rssmut.ReleaseMutex();
					rssmut.Close();
				}
		}
		
		public void DeleteItem(string strUrl)
		{
				Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
				rssmut.WaitOne();
				try
				{
					for(int i=0; i<rssFeeds.Count; i++)
					{
						if(rssFeeds[i].Url==strUrl)
						{
							rssFeeds.RemoveAt(i);
							save();
							break;
						}
					}
				}
				finally
				{
					rssmut.ReleaseMutex();
					rssmut.Close();
				}
		}

		/// <summary>
		/// An index outside the list makes RemoveAt throw; the finally block still releases the
		/// mutex.
		/// </summary>
		public void DeleteItem(int intIndex)
		{
				Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
				rssmut.WaitOne();
				try
				{
					rssFeeds.RemoveAt(intIndex);
					save();
				}
				finally
				{
					rssmut.ReleaseMutex();
					rssmut.Close();
				}
		}

		public void save()
		{
			Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
			rssmut.WaitOne();
			FileStream fs = null;
			try
			{
				Settings st = new Settings();            
				string strFilename = st.DownloadLocation+"\\doppler.dat";
				// FileMode.Create truncates any existing file, so each save rewrites the full
				// state.
				fs = new FileStream(strFilename, FileMode.Create); 
				BinaryFormatter bin = new BinaryFormatter();
				bin.Serialize(fs, this);
			}
			finally
			{
				if(fs != null)
					fs.Close();
				rssmut.ReleaseMutex();
				rssmut.Close();
			}
		}

		public static RssFeedsHandler load()
		{           
            Mutex rssmut = new Mutex(false, "DopplerRSSFeedsHandler");
			rssmut.WaitOne();
			FileStream fs = null;
			try
			{
				Settings st = new Settings();            
				string strFilename = st.DownloadLocation+"\\doppler.dat";
				RssFeedsHandler rssFeedsHandler;
				if (File.Exists(strFilename))
				{
					fs = new FileStream(strFilename, FileMode.Open);   
					BinaryFormatter bin = new BinaryFormatter();
					rssFeedsHandler = (RssFeedsHandler)bin.Deserialize( fs );
              
                
				}
				else
				{
					// A missing file yields an empty handler rather than an error, so nothing has
					// to exist before the first load.
					rssFeedsHandler = new RssFeedsHandler();
					rssFeedsHandler.rssFeeds = new RssFeeds();
				}
				return rssFeedsHandler;
			}
			finally
			{
				if(fs != null)
					fs.Close();
				rssmut.ReleaseMutex();
				rssmut.Close();
			}
		}
	}
}
