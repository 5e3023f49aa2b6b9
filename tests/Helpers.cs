using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace doppler
{
	static class Helpers
	{
		// Empties the download folder that the tests' .config names
		public static void Clean()
		{
			foreach(string file in Directory.GetFiles(new Settings().DownloadLocation))
				File.Delete(file);
		}

		// Writes a file under the temp folder and gives its path
		public static string Write(string name, string text)
		{
			string path = Path.Combine(Path.GetTempPath(), "podcast-tests", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		public static T Find<T>(Control control) where T : Control
		{
			foreach(Control child in control.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if(found != null)
					return found;
			}
			return null;
		}

		public static void Click(Form form, string text)
		{
			form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
		}

		// Runs the program as its command line would and gives what it printed. Each form that
		// it shows is handed to act once, newest first, by a timer inside the form's own loop;
		// a failure there closes the forms and is thrown when the program returns.
		public static string Run(Action<Form> act, params string[] args)
		{
			List<Form> seen = new List<Form>();
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
				if(form == null)
					return;
				seen.Add(form);
				// Run outside the tick, so that the timer goes on in a dialog that act opens
				form.BeginInvoke((Action)delegate
				{
					try { act(form); }
					catch(Exception ex)
					{
						failure = failure ?? ex;
						foreach(Form open in Application.OpenForms.Cast<Form>().ToList())
							open.Close();
					}
				});
			};
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			timer.Start();
			try { Program.Main(args); }
			finally
			{
				timer.Dispose();
				Console.SetOut(console);
			}
			if(failure != null)
				throw failure;
			return output.ToString();
		}
	}
}
