/*
 * Wraps the Win32 caret functions for one control's window handle: create a solid caret, move it
 * through a stored offset, show or hide it with cached visibility, then destroy it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace galroBex.eDX
{
	internal class Caret
	{
		[DllImport("user32.dll")]
		protected static extern bool CreateCaret(IntPtr hwnd, IntPtr hbm, int width, int height);

		[DllImport("user32.dll")]
		protected static extern bool ShowCaret(IntPtr hwnd);

		[DllImport("user32.dll")]
		protected static extern bool HideCaret(IntPtr hwnd);

		[DllImport("user32.dll")]
		protected static extern bool DestroyCaret();

		[DllImport("user32.dll")]
		protected static extern bool GetCaretPos([MarshalAs(UnmanagedType.Struct)] ref Point Point);

		[DllImport("user32.dll")]
		protected static extern bool SetCaretPos(int x, int y);

		protected bool CaretVisible = false;
		protected Control Control = null;
		protected Point CaretOffset = Point.Empty;

		public Caret(Control Control)
		{
			this.Control = Control;
		}

		/// <summary>
		/// A null bitmap handle gives a solid block of the given size; create it before showing or
		/// moving the caret.
		/// </summary>
		public bool CreateSolid(Size size)
		{
			return CreateCaret(this.Control.Handle, IntPtr.Zero, size.Width, size.Height);
		}

		public Point Position
		{
			get
			{
				Point p = new Point();
				GetCaretPos(ref p);
				return new Point(p.X - this.CaretOffset.X, p.Y - this.CaretOffset.Y);
			}
			set
			{
				// With Offset (4,2), setting (10,5) puts the caret at (14,7), and the getter
				// subtracts it back to (10,5).
				SetCaretPos(value.X + this.CaretOffset.X, value.Y + this.CaretOffset.Y);
			}
		}

		public Point Offset
		{
			set
			{
				this.CaretOffset = value;
			}
			get
			{
				return this.CaretOffset;
			}
		}

		public bool Visible
		{
			get
			{
				return this.CaretVisible;
			}
			set
			{
				if (this.CaretVisible == value)
					return;

				// The cached flag follows the API result, so a failed hide leaves it true and a
				// failed show leaves it false.
				if (!value)
					this.CaretVisible = !HideCaret(this.Control.Handle);
				else
					this.CaretVisible = ShowCaret(this.Control.Handle);
			}
		}
		
		public bool Destroy()
		{
			this.Visible = false;
			return DestroyCaret();
		}
		
		public struct POINT
		{
			public int x;
			public int y;
		}
	}
}
