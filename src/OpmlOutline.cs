using System;

namespace doppler
{
	/// <summary>
	/// The attributes of an opml outline node
	/// </summary>
	[System.Serializable]
	public class OpmlOutline
	{
		public string Title;
		public string xmlUrl;
		public string htmlUrl;
		public string Description;
		public string iTunes;
		public string isChecked;
		public string numFiles;
		public string maxMB;
		public string WMP;
	}
}
