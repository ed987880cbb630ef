using System.Drawing.Printing;
using System.Drawing;
using System.IO;

namespace galroBex.eDX
{
	internal class TextPrintDocument : PrintDocument
	{
		Font Font = null;
		TextReader Reader = null;
		string Overflow = null;
		PrinterSettings Settings = null;
		
		internal int PageCount = 0;
		public string HeaderExpression = null;
		public string FooterExpression = null;

		PrintHeaderEvaluator Evaluator = null;

		public TextPrintDocument( TextReader Reader, Font Font, PrinterSettings Settings )
		{
			this.Reader = Reader;
			this.Font = Font;
			this.Settings = Settings;
		}

		protected override void OnBeginPrint(PrintEventArgs ev)
		{
			base.OnBeginPrint (ev);
			Overflow = null;
			// The counters are reset on every print job, so a document printed twice numbers its
			// pages from 1 again.
			PageCount = 0;
			if( (EnableFooter == true) || (EnableHeader == true) )
			{
				// The evaluator is only created when a header or footer will be drawn; OnPrintPage
				// only uses it under the same conditions.
				Evaluator = new PrintHeaderEvaluator(this);
			}
			else
			{
				Evaluator = null;
			}
		}

		protected override void OnEndPrint(PrintEventArgs ev)
		{
			base.OnEndPrint (ev);
			Evaluator = null;
		}

		bool EnableHeader
		{
			get
			{
				if (HeaderExpression == null || HeaderExpression.Length == 0)
					return false;
				return true;
			}
		}

		bool EnableFooter
		{
			get
			{
				if (FooterExpression == null || FooterExpression.Length == 0)
					return false;
				return true;
			}
		}

		protected override void OnPrintPage(PrintPageEventArgs ev)
		{
            base.OnPrintPage(ev);
			// Raised first so the header and footer of this page show its own number, starting at
			// 1.
			PageCount ++;

			float LinesPerPage = 0f;
			string Line = null;
			int Count = 0;
			float YPos = 0f;

			Rectangle R = ev.MarginBounds;

			float LineHeight = Font.GetHeight(ev.Graphics);

			Rectangle RHeader = Rectangle.Empty;
			if( EnableHeader == true )
			{
				// The header band is one text line plus 4 units tall, and the body area is moved
				// down by that height.
				RHeader = new Rectangle( R.Left, R.Top, R.Width, (int)(LineHeight+4));
				R.Y += RHeader.Height;
			}

			Rectangle RFooter = Rectangle.Empty;
			if( EnableFooter == true )
			{
				// The footer band is the bottom LineHeight+4 units of the margin area, and the
				// body is shortened by the same amount.
				RFooter = new Rectangle( R.Left, (int)(R.Height-(LineHeight+4))+R.Top, R.Width, (int)(LineHeight+4));
				R.Height -= RFooter.Height;
			}

			if( EnableHeader == true )
			{
				Rectangle RAux = RHeader;
				ev.Graphics.DrawString( Evaluator.Evaluate(HeaderExpression) , this.Font, Brushes.Black, RAux, new StringFormat());
				
				// The rule under the header is drawn 2 units below the text line, inside the
				// 4-unit band.
				RAux.Offset( 0, (int)LineHeight+2);
				ev.Graphics.DrawLine( Pens.Black, RAux.Left, RAux.Top, RAux.Left+RAux.Width, RAux.Top);
		
			}

			// This may be fractional; the loops below keep printing while Count is below it, so a
			// partly fitting last line is still started.
			LinesPerPage = R.Height/LineHeight;

			// Text that did not fit on the previous page is finished first, before any new line is
			// read.
			while( ( Count < LinesPerPage ) && ( Overflow != null ) )
			{
				YPos = R.Top+(Count*LineHeight);
				int PrintedLines = PrintLine(ev, Overflow, YPos, R.Bottom);
				Count += PrintedLines;
			}				

			while( ( Count < LinesPerPage ) && ( ( Line = Reader.ReadLine()) != null ) )
			{
				YPos = R.Top+(Count*LineHeight);
				int PrintedLines = PrintLine(ev, Line, YPos, R.Bottom);
				Count += PrintedLines;
			}				

			if( EnableFooter == true )
			{
				Rectangle RAux = RFooter;
				RAux.Offset( 0, 2);
				ev.Graphics.DrawLine( Pens.Black, RAux.Left, RAux.Top, RAux.Left+RAux.Width, RAux.Top);
				
				RAux.Offset( 0, 2);
				ev.Graphics.DrawString( Evaluator.Evaluate(FooterExpression) , this.Font, Brushes.Black, RAux, new StringFormat());
			}

			// More pages are requested while the last ReadLine returned a line or Overflow still
			// holds text.
			if( Line != null || Overflow != null )
			{
				ev.HasMorePages = true;
			}
			else
			{
				ev.HasMorePages = false;
			}
		}

		int PrintLine( PrintPageEventArgs e, string Text, float yStartPos, float yEndPos )
		{
			Graphics g = e.Graphics;
			Margins m = e.PageSettings.Margins;
			StringFormat Format = new StringFormat();
			int LinesFilled;
			int CharactersFitted;

			// The rectangle reaches from yStartPos down to the bottom of the page body; only the
			// characters MeasureString says fit are kept, and the rest go to Overflow.
			RectangleF Rect = new RectangleF(m.Left, yStartPos , e.MarginBounds.Width,  yEndPos-yStartPos);
			
			g.MeasureString ( Text, Font, Rect.Size , Format, out CharactersFitted, out LinesFilled);

			//Check if text fits within the rectangle
			if(  CharactersFitted < Text.Length )
			{	//Text Does not fit. The text that fits will be Printed and the overflow will be printed in the next page
				// The unfitted tail is stored for the next page, so one long line can be spread
				// over several pages.
				Overflow = Text.Substring(CharactersFitted);
			}
			else
			{	//Everythig is ok, on this page there will not be any overflow. Don't forget to mark it as null.
				Overflow = null;
			}

			//Print the Text
			g.DrawString( Text, Font, Brushes.Black, Rect, Format);

			// An empty string measures as zero lines, but it still takes up one line of vertical
			// space.
			if( LinesFilled == 0 )
				LinesFilled = 1;

			return LinesFilled;
		}
	}
}
