using System;

namespace doppler
{
	/// <summary>
	/// A file attached to a post
	/// </summary>
	[Serializable()]
	public class EnclosureItem
	{
		public string EnclosureURL;
	}
}
