/*
 * Handler shape of RssReader.Error; its event args carry the failure message.
 */
namespace doppler
{
	public delegate void RssReaderErrorEventHandler(object sender, RssReaderErrorEventArgs e);
}
