using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using galroBex.eDX;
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

		/// <summary>
		/// The print document's pages drawn on bitmaps of a 850 x 1100 page with 100 units margins.
		/// </summary>
		class PageDocument : TextPrintDocument
		{
			public PageDocument(string Text) : base(new StringReader(Text), new Font(FontFamily.GenericMonospace, 10), null)
			{
				FooterExpression = "Page %Page%";
			}
			public List<Bitmap> Pages()
			{
				List<Bitmap> pages = new List<Bitmap>();
				OnBeginPrint(new PrintEventArgs());
				PrintPageEventArgs ev;
				do
				{
					Bitmap page = new Bitmap(850, 1100);
					Graphics g = Graphics.FromImage(page);
					g.Clear(Color.White);
					ev = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), new PageSettings());
					OnPrintPage(ev);
					g.Dispose();
					pages.Add(page);
				} while (ev.HasMorePages && pages.Count < 20);
				return pages;
			}
		}

		static bool Inked(Bitmap page, int top, int bottom)
		{
			for (int y = top; y < bottom; y++)
				for (int x = 0; x < page.Width; x++)
					if (page.GetPixel(x, y).R < 128)
						return true;
			return false;
		}

		[Fact]
		public void LongLinesWrapWithinTheBodyOntoFurtherPages()
		{
			// a line that wraps over more than three pages
			List<Bitmap> pages = new PageDocument(new StringBuilder().Insert(0, "wrapped text ", 2000).ToString()).Pages();
			Assert.True(pages.Count > 3);
			// a wrapping line that starts near the bottom of the body
			pages = new PageDocument(new StringBuilder().Insert(0, "line\n", 50).Append(new StringBuilder().Insert(0, "wrapped text ", 200)).ToString()).Pages();
			foreach (Bitmap page in pages)
				Assert.False(Inked(page, 1010, 1100));
			// the rest goes on at the top of the next page
			Assert.True(Inked(pages[1], 100, 116));
		}
	}
}
