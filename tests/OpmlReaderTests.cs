/*
 * Tests of OpmlReader on files written to the temp folder: how GetFeed flattens nested feeds, how
 * Retrieve reports broken files, and the two readers that list folders.
 */
using System.Linq;
using Xunit;
using static doppler.Helpers;

namespace doppler
{
	public class OpmlReaderTests
	{
		[Fact]
		public void GetFeed_gives_each_feed_once_with_its_attributes()
		{
			// Top sits directly in body, B in Folder with every attribute, and C two levels deep.
			// Folder and Inner have no xmlUrl.
			string path = Write("nested.opml", "<opml><head/><body><outline title='Top' type='rss' xmlUrl='http://top/rss'/>"
				+ "<outline text='Folder'><outline title='B' text='B' type='rss' xmlUrl='http://b/rss' htmlUrl='http://b/' description='about b'"
				+ " itunes='i' isChecked='true' numFiles='3' maxMB='5' WMP='w'/>"
				+ "<outline text='Inner'><outline text='C' type='rss' xmlUrl='http://c/rss'/></outline></outline></body></opml>");

			OpmlFeed feed = OpmlReader.GetFeed(path);

			Assert.Null(feed.ErrorMessage);
			// Only the outlines with feeds are listed, in document order; C has only a text
			// attribute but still gets a Title.
			Assert.Equal(new[] { "Top", "B", "C" }, feed.Outlines.Cast<OpmlOutline>().Select(o => o.Title));
			// Each attribute lands in its own field, itunes in iTunes among them.
			OpmlOutline b = feed.Outlines[1];
			Assert.Equal(new[] { "http://b/rss", "http://b/", "about b", "i", "true", "3", "5", "w" },
				new[] { b.xmlUrl, b.htmlUrl, b.Description, b.iTunes, b.isChecked, b.numFiles, b.maxMB, b.WMP });
		}

		[Theory]
		[InlineData("<outlines><body><outline/></body></outlines>", "Unable to find root <opml> node")]
		[InlineData("<opml><head><title>t</title></head></opml>", "Unable to find opml")]
		[InlineData("<opml><body>", "Xml error: ")]
		public void Retrieve_reports_a_broken_file_in_its_message_and_its_Error_event(string xml, string message)
		{
			OpmlReader reader = new OpmlReader();
			string raised = null;
			reader.Error += (sender, e) => raised = e.Message;

			OpmlFeed feed = reader.Retrieve(Write("broken.opml", xml));

			Assert.StartsWith(message, feed.ErrorMessage);
			// The Error event gets exactly the message stored on the feed.
			Assert.Equal(feed.ErrorMessage, raised);
			// Outlines is empty, not null, after a failure.
			Assert.Empty(feed.Outlines);
		}

		[Fact]
		public void The_category_readers_list_the_folders_of_the_file_they_are_given()
		{
			// A folder needs no xmlUrl
			string path = Write("folders.opml", "<opml><body><outline title='Subscriptions' xmlUrl='s'><outline title='Music' xmlUrl='m'>"
				+ "<outline title='Jazz' type='rss' xmlUrl='j'/></outline><outline title='News'/></outline></body></opml>");
			OpmlReader reader = new OpmlReader();

			// The rss-typed Jazz is left out, while News, which has no children, is kept.
			Assert.Equal(new[] { "Subscriptions", "Music", "News" }, reader.RetrieveBlogLinesCategories(path).Outlines.Cast<OpmlOutline>().Select(o => o.Title));
			// With an empty second argument, only Music and News come back; Subscriptions is left
			// out, and News has no xmlUrl.
			Assert.Equal(new[] { "m", null }, reader.Retrieve2(path, "").Outlines.Cast<OpmlOutline>().Select(o => o.xmlUrl));
		}
	}
}
