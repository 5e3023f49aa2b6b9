/*
 * Unit tests of Logger's level filter and clearLog, and of how ListViewItemComparer orders date
 * cells built with Cell.
 */
using System.IO;
using GlacialComponents.Controls;
using Xunit;
using static doppler.Helpers;

namespace doppler
{
	public class LoggerTests
	{
		[Fact]
		public void The_log_level_decides_what_is_written_and_clearLog_removes_the_file()
		{
			Clean();
			Logger log = new Logger();
			// At level 0 even an error writes nothing, so the log file is never created.
			log.intLevel = 0;
			log.logMsg("none", true, "Test");
			Assert.False(File.Exists(log.strPath));

			log.intLevel = 1;
			// Level 1 writes errors only; at level 2 informational entries are written too, each
			// tagged with its source and E or I.
			log.logMsg("failed", true, "Test");
			log.logMsg("skipped", false, "Test");
			log.intLevel = 2;
			log.logMsg("done", false, "Test");
			string text = File.ReadAllText(log.strPath);
			Assert.Contains("] [Test] [E] failed", text);
			Assert.DoesNotContain("skipped", text);
			Assert.Contains("] [Test] [I] done", text);

			log.clearLog();
			Assert.False(File.Exists(log.strPath));
		}

		static GLSubItem Cell(string text)
		{
			GLSubItem cell = new GLSubItem();
			cell.Text = text;
			return cell;
		}

		[Fact]
		public void The_date_column_sorts_oldest_first_and_a_cell_without_a_date_before_all()
		{
			ListViewItemComparer comparer = new ListViewItemComparer();
			Assert.True(comparer.Compare(Cell("2026-12-01"), Cell("2026-12-08")) < 0);
			Assert.True(comparer.Compare(Cell("2026-12-08"), Cell("2026-12-01")) > 0);
			// An empty cell sorts before any date, in either argument order.
			Assert.True(comparer.Compare(Cell("2026-12-01"), Cell("")) > 0);
			Assert.True(comparer.Compare(Cell(""), Cell("2026-12-01")) < 0);
			// Built with 1, the comparer calls the same two dates equal, unlike the default
			// comparer above.
			Assert.Equal(0, new ListViewItemComparer(1).Compare(Cell("2026-12-08"), Cell("2026-12-01")));
		}
	}
}
