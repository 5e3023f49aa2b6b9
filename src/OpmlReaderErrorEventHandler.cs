/*
 * Handler shape for OPML reader errors: the sender and an OpmlReaderErrorEventArgs.
 */
namespace doppler
{
	public delegate void OpmlReaderErrorEventHandler(object sender, OpmlReaderErrorEventArgs e);
}
