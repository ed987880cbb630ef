/*
 * Draws and fills rounded rectangles through GDI+. Each one is a closed GraphicsPath of four edges
 * and four corner arcs, and RoundRect fills the shape first, then strokes its outline on top.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace galroBex.eDX
{
	/// <summary>
	/// Summary description for GDIEmul.
	/// </summary>
	internal class GdiEmul {
		public GdiEmul() {}
		/// <summary>
		/// Filling before drawing keeps the pen outline visible over the fill.
		/// </summary>
		public static void RoundRect(Graphics g, Pen p, Brush b, Rectangle rect, int radius) {
			FillRoundRect(g, b, rect, radius);
			DrawRoundRect(g, p, rect, radius);
		}
		public static void DrawRoundRect(Graphics g, Pen p, Rectangle rect, int radius) {
			DrawRoundRect(g, p, rect.X, rect.Y, rect.Width, rect.Height, radius);
		}
		/// <summary>
		/// Traces clockwise from the top edge. Each arc's bounding box is radius by radius, so the
		/// corner curve's radius is radius/2; radius 8 gives 4-pixel corners. GraphicsPath joins
		/// each segment's end to the next segment's start with a straight line.
		/// </summary>
		public static void DrawRoundRect(Graphics g, Pen p, int x, int y, int width, int height, int radius) {
			GraphicsPath gp = new GraphicsPath();
			gp.AddLine(x + radius, y, x + width - radius, y);
			// GDI+ measures angles clockwise from the x-axis, so 270 sweeping 90 runs from the top
			// of the box to its right.
			gp.AddArc(x + width - radius, y, radius, radius, 270, 90);
			gp.AddLine(x + width, y + radius, x + width, y + height - radius);
			gp.AddArc(x + width - radius, y + height - radius, radius, radius, 0, 90);
			gp.AddLine(x + width - radius, y + height, x + radius, y + height);
			gp.AddArc(x, y + height - radius, radius, radius, 90, 90);
			gp.AddLine(x, y + height - radius, x, y + radius);
			gp.AddArc(x, y, radius, radius, 180, 90);
			gp.CloseFigure();
			g.DrawPath(p, gp);
			// GraphicsPath holds native resources, so it is disposed right after use.
			gp.Dispose();
		}
		public static void FillRoundRect(Graphics g, Brush b, Rectangle rect, int radius) {
			FillRoundRect(g, b, rect.X, rect.Y, rect.Width, rect.Height, radius);
		}
		/// <summary>
		/// Same path as DrawRoundRect, filled with the brush instead of stroked.
		/// </summary>
		public static void FillRoundRect(Graphics g, Brush b, int x, int y, int width, int height, int radius) {
			GraphicsPath gp = new GraphicsPath();
			gp.AddLine(x + radius, y, x + width - radius, y);
			gp.AddArc(x + width - radius, y, radius, radius, 270, 90);
			gp.AddLine(x + width, y + radius, x + width, y + height - radius);
			gp.AddArc(x + width - radius, y + height - radius, radius, radius, 0, 90);
			gp.AddLine(x + width - radius, y + height, x + radius, y + height);
			gp.AddArc(x, y + height - radius, radius, radius, 90, 90);
			gp.AddLine(x, y + height - radius, x, y + radius);
			gp.AddArc(x, y, radius, radius, 180, 90);
			gp.CloseFigure();
			g.FillPath(b, gp);
			gp.Dispose();
		}
	}
}
