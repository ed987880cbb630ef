using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace galroBex.Tests
{
	public class PrintTests
	{
		/// <summary>
		/// Prints through the print dialog, accepted as a user would, to the default CUPS PDF
		/// queue that .ci/run sets up, and reads the pages of the PDF it writes.
		/// </summary>
		[Fact]
		public void PrintToThePdfQueueGivesItsPages()
		{
			string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			Directory.CreateDirectory(dir);
			int before = Directory.GetFiles(dir, "*.pdf").Length;

			TestEdx e = new TestEdx();
			StringBuilder b = new StringBuilder();
			for (int i = 1; i <= 150; i++)
				b.Append("line " + i + "\n");
			e.Text = b.ToString();
			e.Title = "PrintTest";

			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 500;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.AcceptButton != null)
					{
						t.Stop();
						f.AcceptButton.PerformClick();
						return;
					}
			};
			t.Start();
			e.Print();
			t.Stop();

			string pdf = null;
			for (int i = 0; i < 60 && pdf == null; i++)
			{
				string[] found = Directory.GetFiles(dir, "*.pdf");
				Array.Sort(found, (x, y) => File.GetLastWriteTime(y).CompareTo(File.GetLastWriteTime(x)));
				if (found.Length > before)
					pdf = found[0];
				else
					Thread.Sleep(500);
			}
			Assert.NotNull(pdf);
			Thread.Sleep(1000);
			Process p = Process.Start(new ProcessStartInfo("pdfinfo", "\"" + pdf + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
			string info = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			Assert.Matches(@"Pages:\s+[3-9]\b", info);
		}
	}
}
