namespace galroBex.eDX
{
	using System;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// The syntax-colouring edit control. The text and its undo history live in a Document; the
	/// control draws the text, its caret and its selection itself.
	/// </summary>
	public class eDX : Control, ISearchable, IReplaceable
	{
		#region Attributes
		/// <summary>
		/// The control listens to three of the Document's events and exposes it through Lines and
		/// Text.
		/// </summary>
		private Document Doc;
		private KeyMap Keys;
		private Librarian Lib;

		// caret and selection anchor, as column and line
		private Point CaretPos;
		/// <summary>
		/// The other end of the selection; when it equals CaretPos, nothing is selected. X counts
		/// characters, so a tab is one.
		/// </summary>
		private Point Anchor;
		/// <summary>
		/// Set by a plain left click and cleared on mouse up; while it is set, mouse moves extend
		/// the selection.
		/// </summary>
		private bool Dragging;

		// scrolling
		private int TopLine;
		/// <summary>
		/// Horizontal scroll in pixels, subtracted in TextLeft.
		/// </summary>
		private int LeftPixel;
		/// <summary>
		/// Both scroll bars are optional and supplied by the host; the control only keeps their
		/// ranges and values in step.
		/// </summary>
		private ScrollBar VScroll;
		private ScrollBar HScroll;

		private bool insertMode = true;
		private bool selectionMarginEnabled = true;
		private int tabSize = 4;
		/// <summary>
		/// Boxed float widths keyed by character, measured once each and dropped when the font
		/// changes.
		/// </summary>
		private Hashtable CharWidths = new Hashtable();
		/// <summary>
		/// Arguments of the latest search, reused by SearchAndSelectNext.
		/// </summary>
		private SearchArguments LastSearch;

		/// <summary>
		/// Width in pixels of the bookmark margin at the left.
		/// </summary>
		private const int MarginWidth = 16;

		/// <summary>
		/// True inserts a tab character for Tab; false inserts spaces up to the next tab stop.
		/// </summary>
		public bool KeepTabs = true;
		public string Title = String.Empty;

		public Color KeywordForeColor = Color.Blue, KeywordBackColor = Color.White;
		public Color CommentForeColor = Color.Green, CommentBackColor = Color.White;
		public Color BlockCommentForeColor = Color.Green, BlockCommentBackColor = Color.White;
		public Color StringForeColor = Color.CornflowerBlue, StringBackColor = Color.White;
		public Color NumberForeColor = Color.Red, NumberBackColor = Color.White;
		public Color BookmarkForeColor = Color.DarkBlue, BookmarkBackColor = Color.Cyan;
		public Color TextSelectionForeColor = SystemColors.HighlightText, TextSelectionBackColor = SystemColors.Highlight;
		#endregion

		#region Constructor
		public eDX()
		{
			// UserPaint with DoubleBuffer makes OnPaint draw everything without flicker;
			// Selectable lets the control take focus.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Window;
			Cursor = System.Windows.Forms.Cursors.IBeam;

			Doc = new Document();
			Doc.Update += new Document.UpdateEventHandler(OnDocumentUpdate);
			Doc.TextChanged += new EventHandler(OnDocumentTextChanged);
			Doc.UndoStatusChanged += new EventHandler(OnDocumentUndoStatusChanged);

			Keys = new KeyMap();
			// At column 0 moves to the end of the previous line; at the very start it stays.
			BindMove(System.Windows.Forms.Keys.Left, delegate { return CaretPos.X > 0 ? new Point(CaretPos.X - 1, CaretPos.Y) : CaretPos.Y > 0 ? new Point(Doc.Lines[CaretPos.Y - 1].Length, CaretPos.Y - 1) : CaretPos; });
			BindMove(System.Windows.Forms.Keys.Right, delegate { return CaretPos.X < Doc.Lines[CaretPos.Y].Length ? new Point(CaretPos.X + 1, CaretPos.Y) : CaretPos.Y < Doc.Lines.Count - 1 ? new Point(0, CaretPos.Y + 1) : CaretPos; });
			// Up and Down may produce line -1 or one past the end, relying on Clamp. The column is
			// clamped to the target line: moving from X 10 onto a 4-character line lands at 4, and
			// the next move starts from 4.
			BindMove(System.Windows.Forms.Keys.Up, delegate { return new Point(CaretPos.X, CaretPos.Y - 1); });
			BindMove(System.Windows.Forms.Keys.Down, delegate { return new Point(CaretPos.X, CaretPos.Y + 1); });
			BindMove(System.Windows.Forms.Keys.Home, delegate { return new Point(0, CaretPos.Y); });
			BindMove(System.Windows.Forms.Keys.End, delegate { return new Point(Doc.Lines[CaretPos.Y].Length, CaretPos.Y); });
			// Moves a page of VisibleLines, clamped at either end of the text.
			BindMove(System.Windows.Forms.Keys.PageUp, delegate { return new Point(CaretPos.X, CaretPos.Y - VisibleLines); });
			BindMove(System.Windows.Forms.Keys.PageDown, delegate { return new Point(CaretPos.X, CaretPos.Y + VisibleLines); });
			BindMove(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Home, delegate { return Point.Empty; });
			BindMove(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.End, delegate { return Doc.GetTextEndPosition(); });
			BindMove(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left, delegate { return CaretPos.X == 0 ? new Point(CaretPos.Y == 0 ? 0 : Int32.MaxValue, CaretPos.Y - 1) : new Point(Doc.Lines[CaretPos.Y].GetPrevWordPosition(CaretPos.X - 1), CaretPos.Y); });
			// At a line's end moves to the start of the next line; on the last line it produces a
			// point past the end, which clamps to the text's end.
			BindMove(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right, delegate { return CaretPos.X >= Doc.Lines[CaretPos.Y].Length ? new Point(CaretPos.Y == Doc.Lines.Count - 1 ? Int32.MaxValue : 0, CaretPos.Y + 1) : new Point(Doc.Lines[CaretPos.Y].GetNextWordPosition(CaretPos.X), CaretPos.Y); });
			// Without a matching brace the caret stays put.
			BindMove(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B, delegate { Point p = Doc.GetMatchBracePosition(CaretPos); return p == Document.TEXT_POSITION_INVALID ? CaretPos : p; });
			Keys[System.Windows.Forms.Keys.Back] = new KeyHandler(BackSpace);
			Keys[System.Windows.Forms.Keys.Delete] = new KeyHandler(Delete);
			Keys[System.Windows.Forms.Keys.Enter] = new KeyHandler(NewLine);
			// Spaces reach the next multiple of TabSize: with TabSize 4 and X 6 that is 2 spaces.
			Keys[System.Windows.Forms.Keys.Tab] = delegate { ReplaceSelection(KeepTabs ? "\t" : new string(' ', TabSize - CaretPos.X % TabSize)); };
			Keys[System.Windows.Forms.Keys.Insert] = delegate { InsertMode = !InsertMode; };
			Keys[System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z] = new KeyHandler(Undo);
			Keys[System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y] = new KeyHandler(Redo);
			Keys[System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X] = new KeyHandler(Cut);
			Keys[System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C] = new KeyHandler(Copy);
			Keys[System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V] = new KeyHandler(Paste);
			Keys[System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A] = new KeyHandler(SelectAll);
		}

		/// <summary>
		/// Computes a target point that may be out of range; SetCursor clamps it.
		/// </summary>
		private delegate Point Move();

		/// <summary>
		/// Binds a caret move to Key, to Key with Shift extending the selection.
		/// </summary>
		private void BindMove(System.Windows.Forms.Keys Key, Move Target)
		{
			// One binding per key, plus a Shift variant that keeps the anchor.
			Keys[Key] = delegate { SetCursor(Target(), false); };
			Keys[Key | System.Windows.Forms.Keys.Shift] = delegate { SetCursor(Target(), true); };
		}
		#endregion

		#region Events
		public event EventHandler TextCursorChanged;
		public event EventHandler TextSelectionChanged;
		public event EventHandler InsertModeChanged;
		public event EventHandler UndoStatusChanged;
		public event SearchCompleteEventHandler SearchComplete;
		public event ReplaceCompleteEventHandler ReplaceComplete;

		/// <summary>
		/// Every edit ends in SetCursor, which updates the scroll bars.
		/// </summary>
		private void OnDocumentTextChanged(object sender, EventArgs e)
		{
			Invalidate();
			OnTextChanged(EventArgs.Empty);
		}

		private void OnDocumentUndoStatusChanged(object sender, EventArgs e)
		{
			if (UndoStatusChanged != null)
				UndoStatusChanged(this, e);
		}

		private void OnDocumentUpdate(object sender, Document.UpdateEventArgs e)
		{
			// A SetCursor hint moves the caret to RangeStart, and DocReset scrolls home with the
			// caret at the start; every other hint just repaints.
			switch (e.Type)
			{
				case Document.UpdateHint.SetCursor:
					SetCursor(e.RangeStart, false);
					break;
				case Document.UpdateHint.DocReset:
					TopLine = LeftPixel = 0;
					SetCursor(Point.Empty, false);
					break;
				default:
					Invalidate();
					break;
			}
		}
		#endregion

		#region Properties
		[Browsable(false)]
		public LineCollection Lines
		{
			get { return Doc.Lines; }
		}

		[Browsable(false)]
		public Librarian Librarian
		{
			get { return Lib; }
			set
			{
				// Unsubscribes from the old librarian first, so its language changes no longer
				// repaint this control.
				if (Lib != null)
					Lib.CurrentLanguageChanged -= new EventHandler(OnCurrentLanguageChanged);
				Lib = value;
				if (Lib != null)
					Lib.CurrentLanguageChanged += new EventHandler(OnCurrentLanguageChanged);
				Invalidate();
			}
		}

		private void OnCurrentLanguageChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		public ScrollBar VerticalScrollBar
		{
			get { return VScroll; }
			set
			{
				VScroll = value;
				// Moving the bar drives TopLine; UpdateScrollBars setting Value also raises this,
				// which then only repaints.
				if (VScroll != null)
					VScroll.ValueChanged += delegate { TopLine = VScroll.Value; Invalidate(); };
				UpdateScrollBars();
			}
		}

		public ScrollBar HorizontalScrollBar
		{
			get { return HScroll; }
			set
			{
				HScroll = value;
				if (HScroll != null)
					HScroll.ValueChanged += delegate { LeftPixel = HScroll.Value; Invalidate(); };
				UpdateScrollBars();
			}
		}

		public bool InsertMode
		{
			get { return insertMode; }
			set
			{
				insertMode = value;
				Invalidate();
				if (InsertModeChanged != null)
					InsertModeChanged(this, EventArgs.Empty);
			}
		}

		public bool ReadOnly
		{
			get { return Doc.ReadOnly; }
			set { Doc.ReadOnly = value; }
		}

		public int TabSize
		{
			get { return tabSize; }
			// Kept at least 1, so the modulo in tab expansion never divides by zero.
			set { tabSize = Math.Max(1, value); Invalidate(); }
		}

		public bool SelectionMarginEnabled
		{
			get { return selectionMarginEnabled; }
			set { selectionMarginEnabled = value; Invalidate(); }
		}

		/// <summary>
		/// Zero-based column and line of the caret. Setting it moves the caret there, clears the
		/// selection and scrolls the caret into view.
		/// </summary>
		[Browsable(false)]
		public Point TextCursor
		{
			get { return CaretPos; }
			set { SetCursor(value, false); }
		}

		[Browsable(false)]
		public bool Modified
		{
			// Modified means the Document's Modify counter is nonzero.
			get { return Doc.Modify != 0; }
		}

		[Browsable(false)]
		public int UndoHistorySize
		{
			get { return Doc.UndoHistorySize; }
		}

		[Browsable(false)]
		public int RedoHistorySize
		{
			get { return Doc.RedoHistorySize; }
		}

		[Browsable(false)]
		public bool HasSelection
		{
			get { return CaretPos != Anchor; }
		}

		[Browsable(false)]
		public bool CanCopy
		{
			get { return HasSelection; }
		}

		[Browsable(false)]
		public bool CanCut
		{
			get { return HasSelection && !ReadOnly; }
		}

		[Browsable(false)]
		public bool CanPaste
		{
			get
			{
				// Reads the clipboard on every call.
				IDataObject data = Clipboard.GetDataObject();
				return !ReadOnly && data != null && data.GetDataPresent(DataFormats.Text);
			}
		}

		/// <summary>
		/// The whole text, its lines joined by CRLF.
		/// </summary>
		public override string Text
		{
			get { return Doc.CopyRange(Point.Empty, Doc.GetTextEndPosition()); }
			set
			{
				// Null loads as empty text, and the modified flag is cleared so that setting Text
				// does not count as an edit.
				Doc.Load(new StringReader(value == null ? String.Empty : value));
				Doc.SetModifiedFlag(false);
			}
		}

		[Browsable(false)]
		public SearchArguments SearchArguments
		{
			get { return LastSearch; }
		}

		private int LineHeight
		{
			get { return Font.Height; }
		}

		private int VisibleLines
		{
			// At least 1, so paging and scrolling still move in a tiny control; a 600-pixel height
			// with 15-pixel lines gives 40.
			get { return Math.Max(1, ClientSize.Height / LineHeight); }
		}

		private int TextLeft
		{
			// The margin plus a 2-pixel gap, minus the scroll: with LeftPixel 30 and the margin
			// on, text starts at -12.
			get { return (SelectionMarginEnabled ? MarginWidth : 0) + 2 - LeftPixel; }
		}
		#endregion

		#region Caret, selection and scrolling
		private Point Clamp(Point p)
		{
			// Y is clamped first, so X is clamped against the line it lands on: (MaxValue, 2) on a
			// 7-character line becomes (7, 2).
			p.Y = Math.Max(0, Math.Min(p.Y, Doc.Lines.Count - 1));
			p.X = Math.Max(0, Math.Min(p.X, Doc.Lines[p.Y].Length));
			return p;
		}

		/// <summary>
		/// Moves the caret; Extend keeps the anchor, so that the selection grows.
		/// </summary>
		private void SetCursor(Point p, bool Extend)
		{
			// Taken before the move, so TextSelectionChanged fires when a selection appears and
			// also when one vanishes.
			bool HadSelection = HasSelection;
			CaretPos = Clamp(p);
			if (!Extend)
				Anchor = CaretPos;
			ScrollToCaret();
			Invalidate();
			if (TextCursorChanged != null)
				TextCursorChanged(this, EventArgs.Empty);
			if ((HadSelection || HasSelection) && TextSelectionChanged != null)
				TextSelectionChanged(this, EventArgs.Empty);
		}

		private void Select(Point Start, Point End)
		{
			// The anchor goes to Start and the caret to End, so scrolling brings End into view.
			SetCursor(Start, false);
			SetCursor(End, true);
		}

		private void GetSelection(out Point Start, out Point End)
		{
			Start = Anchor;
			End = CaretPos;
			// After normalizing, callers treat Start as the earlier point, whichever way the
			// selection was made.
			Doc.NormalizeTextRange(ref Start, ref End);
		}

		private void ScrollToCaret()
		{
			// A caret above the view becomes the top line, and one below becomes the last visible
			// line: with 40 visible lines, TopLine 0 and the caret on 45, TopLine becomes 6.
			if (CaretPos.Y < TopLine)
				TopLine = CaretPos.Y;
			else if (CaretPos.Y >= TopLine + VisibleLines)
				TopLine = CaretPos.Y - VisibleLines + 1;
			int x = ColumnToPixel(Doc.Lines[CaretPos.Y], CaretPos.X);
			// The same rule in pixels, over the width left beside the margin less 4 pixels.
			int width = ClientSize.Width - (SelectionMarginEnabled ? MarginWidth : 0) - 4;
			if (x < LeftPixel)
				LeftPixel = x;
			else if (x > LeftPixel + width)
				LeftPixel = x - width;
			UpdateScrollBars();
		}

		private void UpdateScrollBars()
		{
			// Clamping here also covers mouse-wheel overshoot.
			TopLine = Math.Max(0, Math.Min(TopLine, Doc.Lines.Count - 1));
			if (VScroll != null)
			{
				VScroll.Minimum = 0;
				VScroll.LargeChange = VisibleLines;
				// With LargeChange at VisibleLines, the bar's highest value is Count-1: 100 lines
				// and 40 visible give Maximum 138, so the last line can reach the top.
				VScroll.Maximum = Doc.Lines.Count - 1 + VisibleLines - 1;
				VScroll.Value = TopLine;
			}
			if (HScroll != null)
			{
				int Widest = 0;
				// Measures every line on each update, so the cost grows with the text.
				foreach (Line l in Doc.Lines)
					Widest = Math.Max(Widest, ColumnToPixel(l, l.Length));
				HScroll.Minimum = 0;
				HScroll.LargeChange = Math.Max(1, ClientSize.Width);
				// At least the widest line plus half a screen, and never below LeftPixel plus a
				// page, so the Value set next stays in range.
				HScroll.Maximum = Math.Max(Widest + HScroll.LargeChange / 2, LeftPixel + HScroll.LargeChange);
				HScroll.Value = LeftPixel;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Cleared before the base call, so any repaint it causes measures with the new font.
			CharWidths.Clear();
			base.OnFontChanged(e);
		}
		#endregion

		#region Measuring
		private float CharWidth(char c)
		{
			object w = CharWidths[c];
			if (w == null)
			{
				using (Graphics g = CreateGraphics())
				{
					// GenericTypographic drops GDI+ padding, and MeasureTrailingSpaces keeps a
					// lone space from measuring zero.
					StringFormat f = new StringFormat(StringFormat.GenericTypographic);
					f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					w = g.MeasureString(c.ToString(), Font, 1000, f).Width;
				}
				CharWidths[c] = w;
			}
			return (float)w;
		}

		/// <summary>
		/// Pixel offset of every column of the line, tabs expanded to TabSize; one more entry than
		/// characters, for the end of the line.
		/// </summary>
		private float[] ColumnOffsets(Line l)
		{
			float[] x = new float[l.Length + 1];
			int Column = 0;
			for (int i = 0; i < l.Length; i++)
			{
				// A tab spans the columns to the next stop, counted in visual columns: with
				// TabSize 4, the tab in "ab\tc" takes 2 columns, so c starts 2 space widths after
				// b.
				int n = l[i] == '\t' ? TabSize - Column % TabSize : 1;
				x[i + 1] = x[i] + (l[i] == '\t' ? n * CharWidth(' ') : CharWidth(l[i]));
				Column += n;
			}
			return x;
		}

		private int ColumnToPixel(Line l, int Column)
		{
			// Column is a character index into the offsets, which are rebuilt on every call.
			return (int)ColumnOffsets(l)[Column];
		}

		private Point PixelToText(int x, int y)
		{
			int Y = Math.Max(0, Math.Min(TopLine + y / LineHeight, Doc.Lines.Count - 1));
			float[] xs = ColumnOffsets(Doc.Lines[Y]);
			x -= TextLeft;
			int X = 0;
			// Goes to the nearer character boundary: with offsets 0, 8, 16, x 3 gives column 0 and
			// x 5 gives column 1.
			while (X < xs.Length - 1 && x > (xs[X] + xs[X + 1]) / 2)
				X++;
			return new Point(X, Y);
		}
		#endregion

		#region Colouring
		private static bool At(string s, int i, string Marker)
		{
			// A null or empty marker never matches, and a marker that runs past the end of s
			// compares unequal.
			return Marker != null && Marker.Length != 0 && String.CompareOrdinal(s, i, Marker, 0, Marker.Length) == 0;
		}

		/// <summary>
		/// The category of each character of line Y in the current language.
		/// </summary>
		internal TextCategory[] GetLineCategories(int Y)
		{
			// Scans every earlier line to carry the block-comment state, so the cost grows with Y.
			bool InBlock = false;
			for (int i = 0; i < Y; i++)
				Categorize(Doc.Lines[i].ToString(), ref InBlock);
			return Categorize(Doc.Lines[Y].ToString(), ref InBlock);
		}

		/// <summary>
		/// Colours one line; InBlock carries an open block comment from line to line.
		/// </summary>
		private TextCategory[] Categorize(string s, ref bool InBlock)
		{
			// Starts as all NONE, which is what a missing language or parse tree returns.
			TextCategory[] Result = new TextCategory[s.Length];
			LanguageDescription l = Lib == null ? null : Lib.CurrentLanguage;
			if (l == null || l.ParseTree == null)
				return Result;

			int i = 0;
			while (i < s.Length)
			{
				int Start = i;
				TextCategory Type = TextCategory.NONE;
				if (InBlock)
				{
					// If no end marker is found, the rest of the line is block comment and InBlock
					// carries into the next line.
					int End = s.IndexOf(l.EndBlockCommentID, i, StringComparison.Ordinal);
					InBlock = End == -1;
					i = InBlock ? s.Length : End + l.EndBlockCommentID.Length;
					Type = TextCategory.BLOCKCOMMENT;
				}
				else if (At(s, i, l.StartBlockCommentID))
				{
					InBlock = true;
					i += l.StartBlockCommentID.Length;
					Type = TextCategory.BLOCKCOMMENT;
				}
				else if (At(s, i, l.CommentID))
				{
					i = s.Length;
					Type = TextCategory.COMMENT;
				}
				else if (s[i] == '"' || s[i] == '\'')
				{
					Type = TextCategory.STRING;
					// A string runs to the same quote that opened it, and a backslash skips the
					// next character, so 'it\'s' is one string; an unclosed string runs to the
					// line's end.
					for (i++; i < s.Length && s[i] != s[Start]; i++)
						if (s[i] == '\\')
							i++;
					i = Math.Min(i + 1, s.Length);
				}
				else if (Char.IsWhiteSpace(s[i]) || (l.IsDelimiter(s[i]) && !l.MarkupRules))
				{
					// A single whitespace or delimiter character stays NONE, unless MarkupRules
					// lets delimiters start words.
					i++;
				}
				else
				{
					// walk the keyword tree from the word start; the longest keyword that ends
					// at a word end wins
					Char2ParseInfoMap Map = l.ParseTree;
					ParseNode Node;
					int Keyword = -1;
					for (int j = i; j < s.Length && Map.Lookup(s[j], out Node); j++)
					{
						Map = Node.Childs;
						// Records the longest keyword that ends at a boundary or on a delimiter.
						// If the tree holds IN and INSERT, "INSERT x" ends at 6, while "INTO"
						// stops after IN because T follows it, and is not a keyword.
						if (Node.Type == TextCategory.KEYWORD
							&& (j + 1 == s.Length || Char.IsWhiteSpace(s[j + 1]) || l.IsDelimiter(s[j + 1]) || l.IsDelimiter(s[j])))
							Keyword = j + 1;
					}
					if (Keyword != -1)
					{
						i = Keyword;
						Type = TextCategory.KEYWORD;
					}
					else
					{
						// A word is a NUMBER when it starts with a digit, and a number lets '.'
						// through, so "3.14" is one run; other words stop at whitespace or a
						// delimiter.
						Type = Char.IsDigit(s[i]) ? TextCategory.NUMBER : TextCategory.NONE;
						i++;
						while (i < s.Length && !Char.IsWhiteSpace(s[i]) && !(l.IsDelimiter(s[i]) && !(Type == TextCategory.NUMBER && s[i] == '.')))
							i++;
					}
				}
				for (int k = Start; k < i; k++)
					Result[k] = Type;
			}
			return Result;
		}

		private void GetColors(TextCategory Type, out Color Fore, out Color Back)
		{
			// NONE and ENDBLOCKCOMMENT get the control's own colours.
			switch (Type)
			{
				case TextCategory.KEYWORD: Fore = KeywordForeColor; Back = KeywordBackColor; break;
				case TextCategory.COMMENT: Fore = CommentForeColor; Back = CommentBackColor; break;
				case TextCategory.BLOCKCOMMENT: Fore = BlockCommentForeColor; Back = BlockCommentBackColor; break;
				case TextCategory.STRING: Fore = StringForeColor; Back = StringBackColor; break;
				case TextCategory.NUMBER: Fore = NumberForeColor; Back = NumberBackColor; break;
				default: Fore = ForeColor; Back = BackColor; break;
			}
		}
		#endregion

		#region Painting
		private bool IsSelected(int x, int y, Point SelStart, Point SelEnd)
		{
			Point p = new Point(x, y);
			// Half-open: the selection start is included and the end is not.
			return Doc.ComparePoints(p, SelStart) >= 0 && Doc.ComparePoints(p, SelEnd) < 0;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			// The same typographic format as the measuring, so glyphs line up with the computed
			// offsets.
			StringFormat Format = StringFormat.GenericTypographic;
			Point SelStart, SelEnd;
			GetSelection(out SelStart, out SelEnd);

			bool InBlock = false;
			// Lines above the view are categorized only to learn whether a block comment is open
			// at TopLine.
			for (int i = 0; i < TopLine; i++)
				Categorize(Doc.Lines[i].ToString(), ref InBlock);

			// Stops at the first line that would start below the client area.
			for (int y = TopLine; y < Doc.Lines.Count && (y - TopLine) * LineHeight < ClientSize.Height; y++)
			{
				Line l = Doc.Lines[y];
				string s = l.ToString();
				int Top = (y - TopLine) * LineHeight;
				float[] xs = ColumnOffsets(l);
				TextCategory[] Types = Categorize(s, ref InBlock);

				// runs of characters with the same colours: the backgrounds first, then each
				// character at its own offset, so that the caret stands between the right ones
				for (int Pass = 0; Pass < 2; Pass++)
				{
					for (int Start = 0, End; Start < s.Length; Start = End)
					{
						bool Selected = IsSelected(Start, y, SelStart, SelEnd);
						// A run ends where the category or the selected state changes.
						for (End = Start + 1; End < s.Length && Types[End] == Types[Start] && Selected == IsSelected(End, y, SelStart, SelEnd); End++)
							;
						Color Fore, Back;
						GetColors(Types[Start], out Fore, out Back);
						// Pass 0 fills backgrounds and pass 1 draws text, in selection colours
						// where the run is selected.
						using (Brush b = new SolidBrush(Pass == 0 ? (Selected ? TextSelectionBackColor : Back) : (Selected ? TextSelectionForeColor : Fore)))
						{
							if (Pass == 0)
								g.FillRectangle(b, TextLeft + xs[Start], Top, xs[End] - xs[Start], LineHeight);
							else
								for (int k = Start; k < End; k++)
									if (s[k] != '\t')
										g.DrawString(s[k].ToString(), Font, b, TextLeft + xs[k], Top, Format);
						}
					}
				}
				// a selected line break
				if (HasSelection && y >= SelStart.Y && y < SelEnd.Y)
					using (Brush b = new SolidBrush(TextSelectionBackColor))
						g.FillRectangle(b, TextLeft + xs[s.Length], Top, CharWidth(' '), LineHeight);

				if (y == CaretPos.Y && Focused)
				{
					int x = TextLeft + (int)xs[CaretPos.X];
					// A 2-pixel bar in insert mode or at the line's end; in overwrite mode it
					// covers the character under it, at least 2 pixels wide.
					int w = InsertMode || CaretPos.X >= s.Length ? 2 : Math.Max(2, (int)(xs[CaretPos.X + 1] - xs[CaretPos.X]));
					using (Brush b = new SolidBrush(ForeColor))
						g.FillRectangle(b, x, Top, w, LineHeight);
				}
			}

			if (SelectionMarginEnabled)
			{
				// The margin is painted after the text, so it hides text scrolled beneath it.
				g.FillRectangle(SystemBrushes.Control, 0, 0, MarginWidth, ClientSize.Height);
				for (int y = TopLine; y < Doc.Lines.Count && (y - TopLine) * LineHeight < ClientSize.Height; y++)
				{
					if (Doc.Lines[y].IsBookmark)
					{
						using (Pen p = new Pen(BookmarkForeColor))
						using (Brush b = new SolidBrush(BookmarkBackColor))
							GdiEmul.RoundRect(g, p, b, new Rectangle(2, (y - TopLine) * LineHeight + 2, MarginWidth - 5, LineHeight - 4), 5);
					}
				}
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// The caret is drawn only while focused, so gaining or losing focus needs a repaint.
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
		#endregion

		#region Keyboard
		protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
		{
			// Bound keys count as input, so arrows, Tab and Enter reach OnKeyDown rather than
			// moving focus through the dialog.
			return Keys[keyData] != null || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// KeyData includes modifiers, so only the exact bound combination is found.
			KeyHandler h = Keys[e.KeyData];
			if (h != null)
			{
				h();
				e.Handled = true;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Control characters are left to the KeyDown handlers, such as Enter, Tab and Back.
			if (e.KeyChar < ' ' || e.Handled)
				return;
			e.Handled = true;
			if (ReadOnly)
				return;
			// Overwrite applies only without a selection and before the line's end; at the end it
			// inserts.
			if (!InsertMode && !HasSelection && CaretPos.X < Doc.Lines[CaretPos.Y].Length)
			{
				Doc.SetChar(CaretPos, e.KeyChar, false);
				SetCursor(new Point(CaretPos.X + 1, CaretPos.Y), false);
			}
			else if (!HasSelection)
			{
				Doc.InsertChar(CaretPos, e.KeyChar, false);
				SetCursor(new Point(CaretPos.X + 1, CaretPos.Y), false);
			}
			else
			{
				ReplaceSelection(e.KeyChar.ToString());
			}
		}
		#endregion

		#region Mouse and drop
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (e.Button != MouseButtons.Left)
				return;
			Point p = PixelToText(e.X, e.Y);
			if (SelectionMarginEnabled && e.X < MarginWidth)
			{
				// Selects the whole line with its break, up to the next line's start, or up to its
				// own end on the last line.
				Select(new Point(0, p.Y), p.Y + 1 < Doc.Lines.Count ? new Point(0, p.Y + 1) : new Point(Doc.Lines[p.Y].Length, p.Y));
			}
			else if (e.Clicks == 2)
			{
				Line l = Doc.Lines[p.Y];
				// Clamped to the last character, so a double click past a line's end selects its
				// last word.
				int x = Math.Min(p.X, Math.Max(0, l.Length - 1));
				Select(new Point(l.GetWordStartPosition(x), p.Y), new Point(l.GetWordEndPosition(x), p.Y));
			}
			else
			{
				// A Shift-click extends the selection from the anchor.
				SetCursor(p, (Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0);
				Dragging = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (Dragging && e.Button == MouseButtons.Left)
				SetCursor(PixelToText(e.X, e.Y), true);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Dragging = false;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Each 120-unit notch scrolls 3 lines, so a Delta of -240 moves TopLine down by 6;
			// UpdateScrollBars clamps the result.
			TopLine -= e.Delta / 120 * 3;
			UpdateScrollBars();
			Invalidate();
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			e.Effect = e.Data.GetDataPresent(DataFormats.Text) && !ReadOnly ? DragDropEffects.Copy : DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			Point p = PointToClient(new Point(e.X, e.Y));
			// The caret moves to the drop point with no selection, so the dropped text is inserted
			// there.
			SetCursor(PixelToText(p.X, p.Y), false);
			ReplaceSelection((string)e.Data.GetData(DataFormats.Text));
		}
		#endregion

		#region Editing
		/// <summary>
		/// Replaces the selection with Text (which may hold line breaks) as one undo step, and
		/// leaves the caret after it.
		/// </summary>
		private void ReplaceSelection(string Text)
		{
			if (ReadOnly)
				return;
			Doc.BeginUndoSequence();
			SetCursor(ReplaceSelectionText(Text), false);
			Doc.EndUndoSequence();
		}

		/// <summary>
		/// ReplaceSelection's edit, within the caller's undo sequence; returns where Text ends.
		/// </summary>
		private Point ReplaceSelectionText(string Text)
		{
			Point Start, End;
			GetSelection(out Start, out End);
			// The removal comes first, so the text is inserted where the selection began.
			Doc.RemoveRange(Start, End, false);
			LineCollection Lines = new LineCollection();
			Doc.String2Lines(ref Lines, Text);
			if (Text.Length == 0)
				return Start;
			// Returns the position just after the inserted text, where the caller puts the caret.
			return Doc.InsertLines(Start, Lines, false);
		}

		public void Clear()
		{
			Doc.Clear();
		}

		public void Read(string Path)
		{
			// Encoding.Default is the system's ANSI code page on the .NET Framework.
			using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read))
				Doc.Load(fs, Encoding.Default);
			Doc.SetModifiedFlag(false);
		}

		public void Write(string Path)
		{
			// FileMode.Create truncates an existing file; the modified flag is left as it was.
			using (FileStream fs = new FileStream(Path, FileMode.Create, FileAccess.Write))
				Doc.Save(fs, Encoding.Default);
		}

		public void Undo()
		{
			Doc.Undo();
		}

		public void Redo()
		{
			Doc.Redo();
		}

		public void Copy()
		{
			Point Start, End;
			GetSelection(out Start, out End);
			if (HasSelection)
				Doc.Range2Clipboard(Start, End);
		}

		public void Cut()
		{
			if (!CanCut)
				return;
			Copy();
			ReplaceSelection(String.Empty);
		}

		public void Paste()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data != null && data.GetDataPresent(DataFormats.Text))
				ReplaceSelection((string)data.GetData(DataFormats.Text));
		}

		/// <summary>
		/// Removes the selection, or the character at the caret, or at a line's end joins the
		/// next line.
		/// </summary>
		public void Delete()
		{
			if (ReadOnly)
				return;
			if (HasSelection)
			{
				ReplaceSelection(String.Empty);
				return;
			}
			// Removes the next character, or at a line's end joins the next line; at the end of
			// the text nothing changes.
			if (CaretPos.X < Doc.Lines[CaretPos.Y].Length)
				Doc.RemoveChar(CaretPos, false);
			else if (CaretPos.Y < Doc.Lines.Count - 1)
				Doc.ConcatenateSuccessingLine(CaretPos.Y, false);
			SetCursor(CaretPos, false);
		}

		private void BackSpace()
		{
			if (ReadOnly)
				return;
			if (HasSelection)
			{
				ReplaceSelection(String.Empty);
				return;
			}
			if (CaretPos.X > 0)
			{
				Doc.RemoveCharBack(new Point(CaretPos.X - 1, CaretPos.Y), false);
				SetCursor(new Point(CaretPos.X - 1, CaretPos.Y), false);
			}
			else if (CaretPos.Y > 0)
			{
				// Computed before the join, so the caret lands at the join point, the old end of
				// the line above.
				Point p = new Point(Doc.Lines[CaretPos.Y - 1].Length, CaretPos.Y - 1);
				Doc.ConcatenateSuccessingLine(p.Y, false);
				SetCursor(p, false);
			}
		}

		private void NewLine()
		{
			// With a selection it goes through ReplaceSelection, which does its own ReadOnly
			// check.
			if (HasSelection)
				ReplaceSelection("\r\n");
			else if (!ReadOnly)
			{
				Doc.TruncateIntoNewLine(CaretPos, false);
				SetCursor(new Point(0, CaretPos.Y + 1), false);
			}
		}

		public void SelectAll()
		{
			Select(Point.Empty, Doc.GetTextEndPosition());
		}

		public delegate bool EditSelectionCallback(ref string Text);

		/// <summary>
		/// Hands the selected text to Callback and, when it returns true, puts the edited text in
		/// place of the selection as one undo step, selected.
		/// </summary>
		public void EditSelection(EditSelectionCallback Callback)
		{
			if (!HasSelection || ReadOnly)
				return;
			Point Start, End;
			GetSelection(out Start, out End);
			string s = Doc.CopyRange(Start, End);
			if (Callback(ref s))
			{
				ReplaceSelection(s);
				// ReplaceSelection leaves the caret after the new text; moving it back to Start
				// while keeping the anchor selects the new text.
				SetCursor(Start, true);
			}
		}
		#endregion

		#region Bookmarks
		public void BookmarkToggle()
		{
			Doc.Lines[CaretPos.Y].ToggleBookmark();
			Invalidate();
		}

		private void BookmarkGo(int Step)
		{
			int n = Doc.Lines.Count;
			for (int i = 1; i <= n; i++)
			{
				// Wraps in either direction and checks the caret's own line last: with 10 lines,
				// the caret on 2 and Step -1, it checks 1, 0, 9 and so on down to 2.
				int y = ((CaretPos.Y + Step * i) % n + n) % n;
				if (Doc.Lines[y].IsBookmark)
				{
					SetCursor(new Point(0, y), false);
					return;
				}
			}
		}

		public void BookmarkNext()
		{
			BookmarkGo(1);
		}

		public void BookmarkPrev()
		{
			BookmarkGo(-1);
		}

		public void BookmarkClear()
		{
			foreach (Line l in Doc.Lines)
				l.IsBookmark = false;
			Invalidate();
		}
		#endregion

		#region Printing
		/// <summary>
		/// Prints the text with the title in the header and the page number in the footer, after
		/// the print dialog.
		/// </summary>
		public void Print()
		{
			PrintDialog Dialog = new PrintDialog();
			// The text is copied before the dialog opens.
			TextPrintDocument pd = new TextPrintDocument(new StringReader(Text), Font, Dialog.PrinterSettings);
			pd.DocumentName = Title;
			pd.HeaderExpression = "%Title%";
			pd.FooterExpression = "Page %Page%";
			Dialog.Document = pd;
			if (Dialog.ShowDialog() == DialogResult.OK)
				pd.Print();
		}
		#endregion

		#region Search
		public bool CanSearch
		{
			// False only for a single empty line.
			get { return Doc.Lines.Count > 1 || Doc.Lines[0].Length != 0; }
		}

		public bool CanSearchUp
		{
			// Searches run forward only.
			get { return false; }
		}

		public bool SupportsCaseInsensitive
		{
			get { return true; }
		}

		public bool SupportsWholeWord
		{
			get { return true; }
		}

		public bool SupportsRegex
		{
			get { return true; }
		}

		public bool CanReplace
		{
			get { return !ReadOnly; }
		}

		public bool CanReplaceAll
		{
			get { return !ReadOnly; }
		}

		/// <summary>
		/// Where a search began, and whether it has passed that point since.
		/// </summary>
		private class SearchContext
		{
			public Point Start;
			/// <summary>
			/// Set once a match falls before the point the search moved from.
			/// </summary>
			public bool Wrapped;
		}

		private bool Find(Point From, SearchArguments Args, out Point Match, out int Length)
		{
			// From is passed as both the start and the end of the search.
			return Doc.FindText(From, From, Args.Expression, Args.CaseSensitive, Args.WholeWords, Args.RegExp, out Match, out Length);
		}

		private MatchResult OnSearchComplete(MatchResult r)
		{
			if (SearchComplete != null)
				SearchComplete(this, new SearchCompleteEventArgs(r));
			return r;
		}

		private ReplaceResult OnReplaceComplete(ReplaceResult r)
		{
			if (ReplaceComplete != null)
				ReplaceComplete(this, new ReplaceCompleteEventArgs(r));
			return r;
		}

		/// <summary>
		/// Finds the next match after the caret and the selection, wrapping once, and selects it.
		/// </summary>
		private MatchResult SelectNext(ref object Context, SearchArguments Args)
		{
			LastSearch = Args;
			SearchContext c = Context as SearchContext;
			Point Start, End;
			GetSelection(out Start, out End);
			// A new search records the selection's start as the point it began from.
			if (c == null)
			{
				c = new SearchContext();
				c.Start = Start;
				Context = c;
			}
			Point Match;
			int Length;
			if (!Find(End, Args, out Match, out Length))
				return MatchResult.NoMatchFound;
			// coming round to where the search began
			if (Doc.ComparePoints(Match, End) < 0)
				c.Wrapped = true;
			if (c.Wrapped && Doc.ComparePoints(Match, c.Start) >= 0)
				return MatchResult.ReachedStartOfSearch;
			Select(Match, new Point(Match.X + Length, Match.Y));
			return MatchResult.MatchFound;
		}

		public MatchResult SearchAndSelect(ref object Context, SearchArguments Args)
		{
			return OnSearchComplete(SelectNext(ref Context, Args));
		}

		public MatchResult SearchAndSelectNext()
		{
			// Takes a fresh context on every call, so when the only match is the one already
			// selected, it reports ReachedStartOfSearch.
			object Context = null;
			return SearchAndSelect(ref Context, LastSearch);
		}

		public void SearchAndMark(SearchArguments Args)
		{
			LastSearch = Args;
			// Marks matching lines across the whole text rather than selecting one.
			bool Marked = Doc.FindTextMarkLines(Point.Empty, Point.Empty, Args.Expression, Args.CaseSensitive, Args.WholeWords, Args.RegExp);
			Invalidate();
			OnSearchComplete(Marked ? MatchResult.MatchFound : MatchResult.NoMatchFound);
		}

		/// <summary>
		/// True when the selection is exactly a match of Args.
		/// </summary>
		private bool SelectionMatches(SearchArguments Args)
		{
			Point Start, End, Match;
			int Length;
			GetSelection(out Start, out End);
			// The selection must sit on one line, and a search from its start must match exactly
			// at the start with the same length.
			return HasSelection && Start.Y == End.Y && Find(Start, Args, out Match, out Length)
				&& Match == Start && Length == End.X - Start.X;
		}

		public ReplaceResult ReplaceSearchAndSelect(ref object Context, SearchArguments Args, string Replacement)
		{
			ReplaceResult r = new ReplaceResult();
			// Only a selection that is itself a match is replaced; otherwise this call only finds
			// the next one.
			if (SelectionMatches(Args))
			{
				ReplaceSelection(Replacement);
				r.Count = 1;
			}
			r.MatchResult = SelectNext(ref Context, Args);
			// After a replacement, finding no further match or reaching the start gives
			// MatchFoundRoFS; otherwise the result is MatchesReplaced.
			if (r.Count != 0)
				r.MatchResult = r.MatchResult == MatchResult.ReachedStartOfSearch || r.MatchResult == MatchResult.NoMatchFound ? MatchResult.MatchFoundRoFS : MatchResult.MatchesReplaced;
			return OnReplaceComplete(r);
		}

		public ReplaceResult ReplaceAll(SearchArguments Args, string Replacement)
		{
			LastSearch = Args;
			ReplaceResult r = new ReplaceResult();
			Point From = Point.Empty, Match;
			int Length;
			// All the replacements form one undo step.
			Doc.BeginUndoSequence();
			// An empty match ends the loop, since it would be found at From again on each pass.
			while (Doc.IsRange(From, Doc.GetTextEndPosition())
				&& Doc.FindText(From, Doc.GetTextEndPosition(), Args.Expression, Args.CaseSensitive, Args.WholeWords, Args.RegExp, out Match, out Length)
				&& Length != 0)
			{
				Select(Match, new Point(Match.X + Length, Match.Y));
				// The search resumes after the inserted text, so replacing "a" with "aa" in "aaa"
				// makes 3 replacements, not endless ones.
				From = ReplaceSelectionText(Replacement);
				r.Count++;
			}
			Doc.EndUndoSequence();
			if (r.Count != 0)
				SetCursor(From, false);
			r.MatchResult = r.Count != 0 ? MatchResult.MatchesReplaced : MatchResult.NoMatchFound;
			return OnReplaceComplete(r);
		}
		#endregion
	}
}
