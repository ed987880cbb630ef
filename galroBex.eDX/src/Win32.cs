/*
 * Declares user32 and gdi32 calls for drawing, measuring and scrolling text and for the message
 * beep, along with sequential structures laid out for those calls. The managed ScrollDC overload
 * converts optional Rectangles into RECTs in COM task memory, makes the native call, then frees
 * that memory. GetMaxCharWidth reads the text metrics of the font selected into a device context.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace galroBex.eDX
{
	internal class Win32
	{
		#region Structures
		/// <summary>
		/// Holds edges rather than width and height. The ScrollDC overload fills right and bottom
		/// from Rectangle.Right and Rectangle.Bottom.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SIZE
		{
			public int cx;
			public int cy;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
		}

		/// <summary>
		/// With sequential layout, the field order and types here decide how the native metrics are
		/// copied back.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TEXTMETRIC
		{
			public int tmHeight;
			public int tmAscent;
			public int tmDescent;
			public int tmInternalLeading;
			public int tmExternalLeading;
			public int tmAveCharWidth;
			public int tmMaxCharWidth;
			public int tmWeight;
			public int tmOverhang;
			public int tmDigitizedAspectX;
			public int tmDigitizedAspectY;
			public char tmFirstChar;
			public char tmLastChar;
			public char tmDefaultChar;
			public char tmBreakChar;
			public byte tmItalic;
			public byte tmUnderlined;
			public byte tmStruckOut;
			public byte tmPitchAndFamily;
			public byte tmCharSet;
		}
		#endregion
		
		#region MessageBeep
		public const uint MB_ICONHAND = 0x00000010;
		public const uint MB_ICONQUESTION = 0x00000020;
		public const uint MB_ICONEXCLAMATION = 0x00000030;
		public const uint MB_ICONASTERISK = 0x00000040;

		/// <summary>
		/// soundtype takes one of the MB_ constants above.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool MessageBeep( uint soundtype );
		#endregion

		#region TabbedTextOutW
		/// <summary>
		/// The text is passed as a raw pointer, so the caller supplies a UTF-16 buffer holding at
		/// least nCount characters.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int TabbedTextOutW(
			IntPtr hdc,
			int X,
			int Y,
			IntPtr Text,
			int nCount,
			int nTabPositions,
			IntPtr lpnTabStopPositions,
			int nTabOrigin
			); 
		#endregion

		#region GetTabbedTextExtentW
		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		public static extern uint GetTabbedTextExtentW(IntPtr hDC,
			string lpString,
			int nCount,
			int  nTabPositions,
			IntPtr lpnTabStopPositions);
		#endregion

		#region ScrollDC
		[DllImport("user32.dll")]
		public static extern int ScrollDC(
			IntPtr hDC, 
			int dx, 
			int dy,
			IntPtr lprcScroll,
			IntPtr lprcClip,
			IntPtr hrgnUpdate,
			IntPtr lprcUpdate);

		/// <summary>
		/// Allocates a block of the object's marshaled size and copies the object into it. The
		/// caller owns the block and must release it with Marshal.FreeCoTaskMem, as ScrollDC does.
		/// </summary>
		public static IntPtr CoTaskMemMarshalStructure(Object o)
		{
			int s = Marshal.SizeOf(o);
			IntPtr p = Marshal.AllocCoTaskMem(s);
            Marshal.StructureToPtr(o,p,true);
			return p;
		}

		/// <summary>
		/// The first argument goes straight through as the device context handle. A null Rect or
		/// ClipRect passes IntPtr.Zero, and any other value must be a boxed Rectangle or the cast
		/// throws. For example, Rectangle(10, 20, 100, 50) becomes the RECT 10, 20, 110, 70.
		/// </summary>
		public static int ScrollDC( IntPtr hWnd, int xAmount, int yAmount, Object Rect, Object ClipRect )
		{
			IntPtr pRect = IntPtr.Zero;
			if( Rect != null )
			{
				Rectangle r = (Rectangle)Rect;
				RECT rect = new RECT();
				rect.left = r.Left;
				rect.right = r.Right;
				rect.top = r.Top;
				rect.bottom = r.Bottom;
				pRect = CoTaskMemMarshalStructure(rect);
			}

			IntPtr pClipRect = IntPtr.Zero;
			if( ClipRect != null )
			{
				Rectangle r = (Rectangle)ClipRect;
				RECT rect = new RECT();
				rect.left = r.Left;
				rect.right = r.Right;
				rect.top = r.Top;
				rect.bottom = r.Bottom;
				pClipRect = CoTaskMemMarshalStructure(rect);
			}

			// No update region or update rectangle is requested.
			int result = ScrollDC(hWnd, xAmount, yAmount, pRect, pClipRect,
				IntPtr.Zero, IntPtr.Zero);

			// Both blocks are freed whatever the call returned.
			if( pRect != IntPtr.Zero )
				Marshal.FreeCoTaskMem(pRect);

			if( pClipRect != IntPtr.Zero )
				Marshal.FreeCoTaskMem(pClipRect);

			return result;

		}
		#endregion

		#region SetBkMode
		[DllImport("gdi32.dll")]
		public static extern int SetBkMode(IntPtr hdc, int mode);
		#endregion

		#region SelectObject
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiObj);
		#endregion
		#region SetTextColor
		[DllImport("gdi32.dll")]
		public static extern int SetTextColor(IntPtr hdc, int color);
		#endregion
		#region GetTextExtentPoint32
		[DllImport("gdi32.dll", CharSet=CharSet.Unicode)]
		public static extern int GetTextExtentPoint32(
			IntPtr hdc,
			string str,
			int len,
			ref SIZE size);
		#endregion
		#region ExtTextOut
		[DllImport("gdi32.dll", CharSet=CharSet.Unicode)]
		public static extern int ExtTextOut(
			IntPtr hdc,
			int x,
			int y,
			int options,
			ref RECT clip,
			string str,
			int len,
			IntPtr spacings);
		#endregion
		#region GetTextMetrics
		[DllImport("gdi32.dll", CharSet=CharSet.Unicode)]
		public static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);

		/// <summary>
		/// Returns the widest character width of the font currently selected into hdc.
		/// </summary>
		public static int GetMaxCharWidth(IntPtr hdc)
		{
			TEXTMETRIC tm;
			Win32.GetTextMetrics( hdc, out tm );

			return tm.tmMaxCharWidth;
		}

		#endregion
	}
}
