/*
 * Keeps an editor's text as a collection of lines and addresses positions as Points, with X as the
 * column and Y as the line. Unless a call passes bNoUndo, each edit method here records a
 * TextActionItem on an undo stack before it changes the text. Undo and Redo pop these items,
 * replay the reverse or the original edit with bNoUndo set, and move each item to the other stack.
 * The Modify counter tracks net recorded edits, so the modified flag is cleared when it returns to
 * zero. Changes are reported through Update (a hint plus points), TextChanged and
 * UndoStatusChanged. The file also provides search, bookmark marking, brace matching, range copy,
 * offset conversion and load/save.
 */
namespace galroBex.eDX
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using galroBex.eDX;

	internal partial class Document
	{
		#region Attributes
		/// <summary>
		/// One Line per text line, with no terminators stored. The constructor, Clear and both Load
		/// paths leave at least one line, and End, GetTextEndPosition and SaveSpecial all index
		/// Lines[Count-1], so they assume that invariant.
		/// </summary>
		internal LineCollection Lines;
		
		// private
		private TextActionStack UndoStack;
		/// <summary>
		/// Holds undone items waiting for Redo; PushUndoItem empties it whenever a new edit is
		/// recorded.
		/// </summary>
		private TextActionStack RedoStack;

		// internal
		internal bool ReadOnly;
		internal bool OpenedReadOnly;
		/// <summary>
		/// Set between BeginUndoSequence and EndUndoSequence; while it is set, PushUndoItem counts
		/// each push in SequenceLength.
		/// </summary>
		internal bool InUndoSequence;
		/// <summary>
		/// Starts at -1 so that after n pushes it equals n-1, the number of items below the top
		/// that belong to the group. For example, 3 pushes give 2, and Undo then pops the top item
		/// plus 2 more.
		/// </summary>
		internal int SequenceLength;
		/// <summary>
		/// Net count of recorded edits since the last clean state. Recording an edit or a Redo adds
		/// one, and an Undo subtracts one. SetModifiedFlag(false) resets it to 0, so undoing past a
		/// save makes it negative, and redoing back to the save returns it to 0.
		/// </summary>
		internal int Modify;
		#endregion

		#region Constructors and Destructors
		/// <summary>
		/// A new document has empty stacks and one empty line. The line is added without an undo
		/// record, so there is nothing to undo at start.
		/// </summary>
		internal Document()
		{
			ReadOnly = false;
			OpenedReadOnly = false;
			
			InUndoSequence = false;
			SequenceLength = -1;

			Modify = 0;

			Lines = new LineCollection();
			UndoStack = new TextActionStack();
			RedoStack = new TextActionStack();
			
			// documents always have at least 1 line
			AppendLine(new Line(), true);
		}
		#endregion

		#region Events
		#region Update
		/// <summary>
		/// Unused points keep Point's default (0,0); receivers read only the fields that the hint
		/// uses.
		/// </summary>
		internal class UpdateEventArgs
		{
			public UpdateHint Type;
			public Point RangeStart;
			public Point RangeEnd;

			public UpdateEventArgs(UpdateHint Type)
			{
				this.Type = Type;
			}

			public UpdateEventArgs(UpdateHint Type, Point pointStart)
			{
				this.Type = Type;
				this.RangeStart = pointStart;
			}

			public UpdateEventArgs(UpdateHint Type, Point pointStart, Point pointEnd)
			{
				this.Type = Type;
				this.RangeStart = pointStart;
				this.RangeEnd = pointEnd;
			}
		}

		/// <summary>
		/// Listeners get hints such as SetCursor with the caret target in RangeStart, or
		/// InvalidateLine with the line number in RangeStart.Y.
		/// </summary>
		internal delegate void UpdateEventHandler(object sender, UpdateEventArgs e);
		private UpdateEventHandler UpdateEvent;
		internal event UpdateEventHandler Update
		{
			add {UpdateEvent += value;}
			remove {UpdateEvent -= value;}
		}
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		internal virtual void OnUpdate(UpdateEventArgs e)
		{
			if(UpdateEvent != null)
			{
				UpdateEvent(this, e);
			}	
		}
		#endregion

		#region TextChanged
		private EventHandler TextChangedEvent;
		internal event EventHandler TextChanged
		{
			add {TextChangedEvent += value;}
			remove {TextChangedEvent -= value;}
		}
		/// <summary>
		/// Raised by every SetModifiedFlag call that gets past its read-only check, both when
		/// marking dirty and when marking clean.
		/// </summary>
		internal virtual void OnTextChanged(EventArgs e)
		{
			if(TextChangedEvent != null)
			{
				TextChangedEvent(this, e);
			}	
		}
		#endregion

		#region UndoStatusChanged
		private EventHandler UndoStatusChangedEvent;
		internal event EventHandler UndoStatusChanged
		{
			add {UndoStatusChangedEvent += value;}
			remove {UndoStatusChangedEvent -= value;}
		}
		/// <summary>
		/// Raised at the end of every Undo and Redo call, even one that only beeps, and by
		/// DeleteContents. PushUndoItem does not raise it.
		/// </summary>
		internal virtual void OnUndoStatusChanged(EventArgs e)
		{
			if(UndoStatusChangedEvent != null)
			{
				UndoStatusChangedEvent(this, e);
			}	
		}
		#endregion
		#endregion

		/// <summary>
		/// Empties text and history, restores the single empty line, marks the document clean and
		/// clears ReadOnly. DocReset tells the view to rebuild. It always returns true.
		/// </summary>
		internal bool Clear()
		{
			DeleteContents();
			// DeleteContents leaves Lines with zero lines, so the one-line invariant is restored
			// here before the reset event fires.
			AppendLine(new Line(), true);
			SetModifiedFlag(false);
			
			ReadOnly = false;

			OnUpdate(new UpdateEventArgs(UpdateHint.DocReset));

			return true;
		}

		/// <summary>
		/// Passing true leaves Modify alone, because callers adjust it themselves, and only raises
		/// TextChanged; on a read-only document it returns without raising anything. Passing false
		/// zeroes Modify and raises TextChanged.
		/// </summary>
		internal void SetModifiedFlag(bool bModified)
		{
			if(bModified && ReadOnly)
			{
				return;
			}
			if(!bModified)
			{
				Modify = 0;
			}
			OnTextChanged(new EventArgs());
		}

		/// <summary>
		/// Replaces the line collection and both stacks with new empty ones, so all undo history is
		/// lost. Callers must add a line afterwards, as Clear does, or refill Lines, as Load does.
		/// </summary>
		internal void DeleteContents()
		{
			DeleteAllLines();
		
			Lines = new LineCollection();
			UndoStack = new TextActionStack();
			RedoStack = new TextActionStack();

			OnUndoStatusChanged(new EventArgs());
		}
		
		/// <summary>
		/// Pops the top item, reverses it and pushes it onto the redo stack. If the item carries a
		/// group length n, n more items follow. The length moves with the group: the first item's
		/// count is zeroed, and the final count is written on the last item moved, which is now on
		/// top of the redo stack. For example, with group A,B,C and C on top holding 2, Undo leaves
		/// A on top of the redo stack holding 2.
		/// </summary>
		internal void Undo()
		{
			if(UndoStack.Count != 0 && !ReadOnly)
			{
				TextActionItem pTopItem = UndoStack.Pop();
				TextActionItem pActionItem;
				Modify--;
			
				int nLength = pTopItem.SequenceLength;

				Undo(pTopItem, false);
				RedoStack.Push(pTopItem);

				if(nLength != 0)
				{
					// loop in undo sequence
					pTopItem.SequenceLength = 0;
					int i = 0;
					// In groups longer than 250 items, every item but the last is undone with
					// bNoRedraw, which skips the SetCursor update for each one; the last item
					// alone moves the cursor. Smaller groups redraw for every item.
					if(nLength > 250)
					{
						for(i = 0; i < nLength-1; i++)
						{
							pActionItem = UndoStack.Pop();
							
							// If the stack yields null before the recorded count is reached, the
							// loop stops, and i holds how many items were actually moved.
							if(pActionItem == null)
								break;

							pTopItem = pActionItem;

							Modify--;
						
							Undo(pTopItem, true);
							RedoStack.Push(pTopItem);
						}
						pActionItem = UndoStack.Pop();
						if(pActionItem != null)
						{
							pTopItem = pActionItem;

							Modify--;
							i++;
							Undo(pTopItem, false);
							RedoStack.Push(pTopItem);
						}
					}
					else
					{
						for(i = 0; i < nLength; i++)
						{
							pActionItem = UndoStack.Pop();
							
							if(pActionItem == null)
								break;

							pTopItem = pActionItem;

							Modify--;
						
							Undo(pTopItem, false);
							RedoStack.Push(pTopItem);
						}
					}
					// pTopItem is the last item moved and now sits on top of the redo stack, so
					// Redo reads this count from the first item it pops.
					pTopItem.SequenceLength = i;
				}
			
				// Zero means the net edits cancel back to the last clean state, such as a save.
				if(Modify == 0)
				{
					SetModifiedFlag(false);
				}

			}
			else
			{
				// An empty stack or a read-only document only plays the exclamation sound; the
				// text is unchanged, but UndoStatusChanged still fires below.
				Win32.MessageBeep(Win32.MB_ICONEXCLAMATION);
			}
			OnUndoStatusChanged(new EventArgs());
		}

		/// <summary>
		/// Mirrors Undo with the stacks swapped and Modify counting up. For example, a save
		/// followed by one Undo gives -1, and Redo brings it back to 0, which clears the flag.
		/// </summary>
		internal void Redo()
		{
			if(RedoStack.Count != 0 && !ReadOnly)
			{
				TextActionItem pTopItem = RedoStack.Pop();
				TextActionItem pActionItem;
				Modify++;

				int nLength = pTopItem.SequenceLength;

				Redo(pTopItem, false);
				UndoStack.Push(pTopItem);
			
				if(nLength != 0)
				{
					// loop in undo sequence
					pTopItem.SequenceLength = 0;
					int i = 0;
					if(nLength > 250)
					{
						for(i = 0; i < nLength-1; i++)
						{
							pActionItem = RedoStack.Pop();
							
							if(pActionItem == null)
								break;

							pTopItem = pActionItem;

							Modify++;
						
							Redo(pTopItem, true);
							UndoStack.Push(pTopItem);
						}
						pActionItem = RedoStack.Pop();
						if(pActionItem != null)
						{
							pTopItem = pActionItem;

							Modify++;
							i++;
							Redo(pTopItem, false);
							UndoStack.Push(pTopItem);
						}
					}
					else
					{
						for(i = 0; i < nLength; i++)
						{
							pActionItem = RedoStack.Pop();
							
							if(pActionItem == null)
								break;

							pTopItem = pActionItem;

							Modify++;
						
							Redo(pTopItem, false);
							UndoStack.Push(pTopItem);
						}
					}
					pTopItem.SequenceLength = i;
				}
			
				// A redo can land exactly on the saved state when earlier undos had pushed Modify
				// below zero.
				if(Modify == 0)
				{
					SetModifiedFlag(false);
				}
			}
			else
			{
				Win32.MessageBeep(Win32.MB_ICONEXCLAMATION);
			}
			OnUndoStatusChanged(new EventArgs());
		}
	
		internal Point End
		{
			// end of last line
			get {return new Point(Lines[Lines.Count-1].Length - 1, Lines.Count - 1);}
		}

		/// <summary>
		/// Counts lines whose IsBookmark flag is set, for example by FindTextMarkLines.
		/// </summary>
		internal int GetBookmarkCount()
		{
			int nLines = Lines.Count;
			int nBookmarks = 0;
			for(int i = 0; i < nLines; i++)
			{
				if(Lines[i].IsBookmark)
				{
					nBookmarks++;
				}
			}
			return nBookmarks;
		}

		/// <summary>
		/// Counts each line plus 2 for CRLF, times 2 for UTF-16 characters, and includes a CRLF
		/// after the last line. Lines "ab" and "" give (2+2)*2 + (0+2)*2 = 12.
		/// </summary>
		internal int GetByteCount()
		{
			int nLength = 0;
			int nLines = Lines.Count;
			int nCRLFLength = 2; //Win32 CRLF length
			for(int i = 0; i < nLines; i++)
			{
				nLength += (Lines[i].Length + nCRLFLength) * 2;
			}
			return nLength;
		}

		/// <summary>
		/// Counts characters, not doubled bytes. It starts at 1 and adds 2 per line break. On one
		/// line, (2,0)-(5,0) gives 1+3 = 4. Across lines, start (1,0) on "abcd", a middle line "xy"
		/// and end (2,2) on a non-empty line give 1+3+2 + 2+2 + 2+2 = 14. An empty end line adds
		/// nothing.
		/// </summary>
		internal int GetRangeByteCount(Point pointStart, Point pointEnd)
		{
			int nLength = 1;
			Line pLine = null;
			int nCRLFLength = 2; //Win32 CRLF length
			
			if(pointStart.Y == pointEnd.Y)
			{
				nLength += (pointEnd.X - pointStart.X);
				return nLength;
			}
			
			pLine = Lines[pointStart.Y];
			nLength += (pLine.Length - pointStart.X);
			nLength += nCRLFLength;

			int nMiddleLines = pointEnd.Y - pointStart.Y - 1;
			if(nMiddleLines != 0)
			{	
				for(int i = 0; i < nMiddleLines; i++)
				{
					pLine = Lines[pointStart.Y + 1 + i];
					if(pLine.Length != 0)
					{
						nLength += pLine.Length;
					}
					nLength += nCRLFLength;
				}
			}

			pLine = Lines[pointEnd.Y];
			if(pLine.Length != 0)
			{	
				nLength += pointEnd.X;
				nLength += nCRLFLength;
			}

			return nLength;
		}

		/// <summary>
		/// Swaps the two points in place when end lies on an earlier line, or on the same line at a
		/// smaller column, so that start ≤ end afterwards.
		/// </summary>
		internal void NormalizeTextRange(ref Point pointStart, ref Point pointEnd)
		{
			Point	source = pointStart;
			Point	target = pointEnd;
			
			if(target.Y < source.Y)
			{
				pointStart = target;
				pointEnd = source;
			}
			else if(target.Y == source.Y)
			{
				if(target.X >= source.X)
				{
					return;
				}
				else
				{
					pointStart = target;
					pointEnd = source;
					return;
				}
			}
		}

		/// <summary>
		/// The end column is exclusive, and lines are joined with CRLF, with none after the final
		/// piece. With lines "hello","big","world", the range (2,0)-(3,2) gives
		/// "llo\r\nbig\r\nwor". Start must not follow end; otherwise the same-line case passes a
		/// negative length to ToString.
		/// </summary>
		internal string CopyRange(Point pointStart, Point pointEnd)
		{
			Line pLine = null;
			int nLength = 0;
			string szCRLF = "\r\n";
			StringBuilder result = new StringBuilder();
			
			if(pointStart.Y == pointEnd.Y)
			{
				pLine = Lines[pointStart.Y];
				result.Append(pLine.Data.ToString(pointStart.X, pointEnd.X - pointStart.X));
			}
			else
			{
				pLine = Lines[pointStart.Y];
				nLength = pLine.Length;
				result.Append(pLine.Data.ToString(pointStart.X, nLength - pointStart.X));
				result.Append(szCRLF);

				int nMiddleLines = pointEnd.Y - pointStart.Y - 1;
				if(nMiddleLines != 0)
				{	
					for(int i = 0; i < nMiddleLines; i++)
					{
						pLine = Lines[pointStart.Y + 1 + i];
						if(pLine.Length != 0)
						{
							result.Append(pLine.Data.ToString());
						}
						result.Append(szCRLF);
					}
				}

				pLine = Lines[pointEnd.Y];
				// An empty end line contributes nothing; its only valid end column is 0 anyway.
				if(pLine.Length != 0) // remaining text
				{	
					result.Append(pLine.Data.ToString(0, pointEnd.X));
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Puts the range text on the Windows clipboard as a plain string and always returns true.
		/// </summary>
		internal bool Range2Clipboard(Point pointStart, Point pointEnd)
		{
			Clipboard.SetDataObject(CopyRange(pointStart, pointEnd));
			
			return true;
		}

		/// <summary>
		/// Orders by line first, then by column, returning -1, 0 or 1; for example, (9,1) against
		/// (0,2) gives -1.
		/// </summary>
		internal int ComparePoints(Point p1, Point p2)
		{
			if(p1.Y == p2.Y)
			{
				if(p1.X == p2.X)
				{
					return 0;
				}
				else if (p1.X < p2.X)
				{
					return -1;
				}
				else 
				{
					return 1;
				}
			}
			else if(p1.Y < p2.Y)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Returns the first match position and its length. MatchLength defaults to the expression
		/// length for plain search; the regex path overwrites it through the ref argument. An
		/// invalid pattern makes the Regex constructor throw ArgumentException, which is turned
		/// into a false result.
		/// </summary>
		internal bool FindText(Point Start, Point End, string Expression, bool Matchcase, bool Wholeword, bool RegExp, out Point Match, out int MatchLength)
		{
			Match = TEXT_POSITION_INVALID;
			MatchLength = Expression.Length;

			// attempt to create regexp object
			Regex regexp = null;
			if(RegExp == true)
			{
				try
				{
					RegexOptions rxo = RegexOptions.Singleline;
					if(Matchcase == false)
					{
						rxo |= RegexOptions.IgnoreCase;
					}
					regexp = new Regex(Expression, rxo);
				}
				catch (ArgumentException )
				{
					return false;
				}
			}

			// configure start/end of range to be searched
			Point lookingat = Start;
			Point searchend = End;
			bool retried = false;
			bool searchinreverse = false;
			// When Start is not before End, including the case where they are equal, the search
			// wraps. The first pass runs from Start to the end of the document, and the second
			// runs from (0,0) up to End, so passing the caret as both points covers the whole text
			// once.
			if(ComparePoints(Start, End) != -1)
			{
				searchinreverse = true;
				searchend = new Point(Lines[Lines.Count-1].Length, Lines.Count-1);
			}

			while(true)
			{
				// Only the first scanned line starts at lookingat.X. i is passed by ref, so
				// Line.FindText moves the column forward between attempts.
				int i = lookingat.X;
				for(int j = lookingat.Y; j <= searchend.Y; j++)
				{	
					Line pLine = Lines[j];
					int Length = pLine.Length;
					// On searchend's own line, the scan is limited to columns below searchend.X.
					// Empty lines are skipped.
					while(Length != 0 && i < Length && (j == searchend.Y ? i < searchend.X : true))
					{	
						if(regexp == null)
						{
							int nMatch = pLine.FindText(Expression, ref i, Matchcase, Wholeword);
							if(nMatch != -1)
							{
								Match.X = nMatch;
								Match.Y = j;
								return true;
							}
						}
						else
						{
							int nMatch = pLine.FindText(regexp, ref i, ref MatchLength);
							if(nMatch != -1)
							{
								Match.X = nMatch;
								Match.Y = j;
								return true;
							}
						}
					}
					// Every line after the first is scanned from column 0.
					i = 0;
				}
				// start position reached?
				if(searchinreverse == false || retried == true)
				{
					break;
				}
				else
				{
					// The wrap happens at most once; retried stops a third pass.
					retried = true;
					lookingat = new Point(0,0);
					searchend = End;
				}
			};
			return false;
		}

		/// <summary>
		/// Uses the same range and wrap rules as FindText. Each line with at least one match is
		/// bookmarked and redrawn, and the scan moves to the next line after the first hit.
		/// Returns whether any line matched.
		/// </summary>
		internal bool FindTextMarkLines(Point Start, Point End, string Expression, bool Matchcase, bool Wholeword, bool RegExp)
		{
			// configure start/end of range to be searched
			Point lookingat = Start;
			Point searchend = End;
			bool retried = false;
			bool searchinreverse = false;
			bool marked = false;

			// attempt to create regexp object
			Regex regexp = null;
			if(RegExp == true)
			{
				try
				{
					RegexOptions rxo = RegexOptions.Singleline;
					if(Matchcase == false)
					{
						rxo |= RegexOptions.IgnoreCase;
					}
					regexp = new Regex(Expression, rxo);
				}
				catch (ArgumentException )
				{
					return false;
				}
			}

			// A reverse or equal range wraps exactly as in FindText. With equal points, the start
			// line is scanned in both passes, once after and once before the start column.
			if(ComparePoints(Start, End) != -1)
			{
				searchinreverse = true;
				searchend = new Point(Lines[Lines.Count-1].Length, Lines.Count-1);
			}

			while(true)
			{
				int i = lookingat.X;
				for(int j = lookingat.Y; j <= searchend.Y; j++)
				{	
					Line pLine = Lines[j];
					int Length = pLine.Length;
					while(Length != 0 && i < Length && (j == searchend.Y ? i < searchend.X : true))
					{	
						if(regexp == null)
						{
							int nMatch = pLine.FindText(Expression, ref i, Matchcase, Wholeword);
							if(nMatch != -1)
							{
								pLine.IsBookmark = true;
								marked = true;
								OnUpdate(new UpdateEventArgs(UpdateHint.InvalidateLine, new Point(0,j)));
								// Leaves the column loop after the first hit, so each line is
								// marked and invalidated once per pass. The for loop continues
								// with the next line.
								break;
							}
						}
						else 
						{
							// Receives the regex match length, which marking does not need.
							int Match = 0;
							int nMatch = pLine.FindText(regexp, ref i, ref Match);
							if(nMatch != -1)
							{
								pLine.IsBookmark = true;
								marked = true;
								OnUpdate(new UpdateEventArgs(UpdateHint.InvalidateLine, new Point(0,j)));
								break;
							}
						}
					}
					i = 0;
				}
				// start position reached?
				if(searchinreverse == false || retried == true)
				{
					break;
				}
				else
				{
					retried = true;
					lookingat = new Point(0,0);
					searchend = End;
				}
			};
			return marked;
		}

		/// <summary>
		/// Forward scan for the first character that occurs in str, starting at pointStart.X on the
		/// first line and at 0 afterwards. Returns TEXT_POSITION_INVALID if nothing is found before
		/// the end of the document.
		/// </summary>
		internal Point FindAnyCharOfString(Point pointStart, string str)
		{
			Point point = TEXT_POSITION_INVALID;

			int linecount = Lines.Count;
			int i = pointStart.X;
			for(int j = pointStart.Y; j < linecount; j++)
			{
				Line pLine = Lines[j];
				int Length = pLine.Length;
				while(Length != 0 && i < Length)
				{
					int nMatch;
					// i is advanced by ref inside Line.FindAnyCharOfString until it reaches Length
					// or a hit.
					nMatch = pLine.FindAnyCharOfString(ref i, str);
					if(nMatch != -1)
					{
						point.X = nMatch;
						point.Y = j;
						return point;
					}
				}
				i = 0;
			}
			return point;
		}

		/// <summary>
		/// Backward counterpart: scans from pointStart.X toward column 0, then each earlier line
		/// from its last character. Empty lines are skipped by the Length check.
		/// </summary>
		internal Point FindAnyCharOfStringReverse(Point pointStart, string str)
		{
			Point point = TEXT_POSITION_INVALID;

			int linecount = Lines.Count;
			int i = pointStart.X;
			for(int j = pointStart.Y; j >= 0; j--)
			{
				Line pLine = Lines[j];
				int Length = pLine.Length;
				while(Length != 0 && i >= 0)
				{
					int nMatch;
					nMatch = pLine.FindAnyCharOfStringReverse(ref i, str);
					if(nMatch != -1)
					{
						point.X = nMatch;
						point.Y = j;
						return point;
					}	
				}
				// The previous line starts at its last column; an empty line gives -1, which is
				// clamped to 0 and then skipped by the Length test.
				i = j != 0 ? Lines[j-1].Length-1 : 0;
				if(i < 0)
				{
					i = 0;
				}
			}
			return point;
		}

		/// <summary>
		/// Finds the brace that pairs with the one at point, tracking nesting. Both the brace and
		/// its partner are search characters: each extra copy of the starting brace raises the
		/// level, and each partner lowers it or ends the search at level 0. In "(a(b)c)" from
		/// (0,0), the hits are '(' at 2 (level 1), ')' at 4 (level 0) and ')' at 6, which gives
		/// (6,0). Any other character returns TEXT_POSITION_INVALID.
		/// </summary>
		internal Point GetMatchBracePosition(Point point)
		{
			// Check for brace matching...

			char cBrace = GetCharAt(point);
			char cNeededBrace;
			bool bReverse = false;
			string szSearchChars = string.Empty;
			Point pointMatch = TEXT_POSITION_INVALID; 
			Point pointSearch = point;
			int nNestLevel = 0;
						
			switch(cBrace)
			{
				case '(':
					cNeededBrace = ')';
					break;
				case '[':
					cNeededBrace = ']';
					break;
				case '{':
					cNeededBrace = '}';
					break;
				case ')':
					cNeededBrace = '(';
					bReverse = true;
					break;
				case ']':
					cNeededBrace = '[';
					bReverse = true;
					break;
				case '}':
					cNeededBrace = '{';
					bReverse = true;
					break;
				default:
					return TEXT_POSITION_INVALID;
			}
			// Search set is the starting brace followed by its partner, such as "()".
			szSearchChars += cBrace;
			szSearchChars += cNeededBrace;

			if(bReverse == false)	  /* normal match (search forward) */
			{	
				for(;;)
				{
					// Steps one position past the current one before each search, so the starting
					// brace or the last hit is not found again. At a line end, the step moves to
					// column 0 of the next line.
					if(pointSearch.X < Lines[pointSearch.Y].Length - 1)
					{
						// more chars in same line
						pointSearch.X++;
					}
					else if(pointSearch.Y + 1 < Lines.Count) 
					{
						// more lines in buffer
						pointSearch.X = 0;
						pointSearch.Y++;		
					}
					else
					{
						// EOB
						return TEXT_POSITION_INVALID;
					}

					// Continues from the stepped position; the next loop turn steps past this hit.
					pointSearch = FindAnyCharOfString(pointSearch, szSearchChars);
					if(pointSearch == TEXT_POSITION_INVALID)
					{
						// EOB reached, no match found
						break;
					}
					// The hit is always one of the two characters in szSearchChars.
					char c = GetCharAt(pointSearch);
					if(c == cNeededBrace)
					{
						// right brace found
						if(nNestLevel != 0)
						{
							nNestLevel--;
						}
						else
						{
							pointMatch = pointSearch;
							break;
						}
					}
					else
					{
						// another brace found
						nNestLevel++;
					}
				}
			}
			else /* reverse match (search backward) */
			{
				// Steps back one position before each search, moving to the previous line's last
				// character at column 0. Reaching (0,0) with nothing further returns invalid.
				for(;;)
				{
					if(pointSearch.X != 0)
					{
						// more chars in same line
						pointSearch.X--;
					}
					else if(pointSearch.Y > 0)
					{
						// more lines in buffer
						pointSearch.Y--;
						pointSearch.X = Lines[pointSearch.Y].Length - 1;
						if(pointSearch.X < 0)
						{
							// empty line from CRLF
							pointSearch.X = 0;
						}
					}
					else
					{
						// EOB
						return TEXT_POSITION_INVALID;
					}

					// Searches backward from the stepped position for either brace.
					pointSearch = FindAnyCharOfStringReverse(pointSearch, szSearchChars);
					if(pointSearch == TEXT_POSITION_INVALID)
					{
						// EOB reached, no match found
						break;
					}
					char c = GetCharAt(pointSearch);
					if(c == cNeededBrace)
					{
						// right brace found
						if(nNestLevel != 0)
						{
							nNestLevel--;
						}
						else
						{
							pointMatch = pointSearch;
							break;
						}
					}
					else
					{
						// another brace found
						nNestLevel++;
					}
				}
			}
			
			return pointMatch;
		}

		/// <summary>
		/// Returns '\0' for any column at or after the line end; this also makes
		/// GetMatchBracePosition return invalid there. point.Y must be a valid line index, since
		/// only X is checked.
		/// </summary>
		internal char GetCharAt(Point point)
		{
			Line pLine = Lines[point.Y];
			
			if(point.X >= pLine.Length)
				return '\0';

			return pLine[point.X];
		}

		/// <summary>
		/// Walks the lines, adding each length and 2 for every line break, and stops at the first
		/// line whose running total reaches the offset. With lines "ab","cde", offset 2 gives (2,0)
		/// and offset 5 gives (1,1). Offsets beyond the text return TEXT_POSITION_INVALID.
		/// </summary>
		internal Point GetPosFromCharOffset(int nCharOffset)
		{
			Point point = TEXT_POSITION_INVALID;
			int linecount = Lines.Count;
			int length = 0;
			int crlflength = 2;
			for(int i = 0; i < linecount; i++)
			{
				Line pLine = Lines[i];		
				length += pLine.Length;
				// Uses ≥, so an offset at a line's end maps to that line rather than to the start
				// of the next line.
				if( length >= nCharOffset)
				{
					// found!
					length -= pLine.Length;
					point.X = nCharOffset - length;
					point.Y = i;
					break; // point.x and point.y are set
				}
				// Line break is counted only after a line that did not contain the offset.
				length += crlflength;
			}
			
			// not found! return invalid point
			return point;
		}
		
		/// <summary>
		/// Uses GetRangeByteCount from (0,0), so its counting applies, including the starting 1.
		/// For example, (3,0) gives 1+3 = 4.
		/// </summary>
		internal uint GetCharOffsetFromPos(Point point)
		{
			return (uint)GetRangeByteCount(new Point(0,0), point);
		}

		/// <summary>
		/// Linear walk comparing each entry with == against pLine. Returns 0xffffffff for null or
		/// for a line not in this document.
		/// </summary>
		internal uint Line2LineNum(Line pLine)
		{
			if(pLine == null)
			{
				return 0xffffffff;
			}
			// walk document to get linenumber
			int linecount = Lines.Count;
			for(uint i = 0; i < linecount; i++)
			{
				if(Lines[i] == pLine) 
				{
					return i;
				}
			}
			return 0xffffffff; // line not found
		}

		/// <summary>
		/// Reads one character at a time. '\n' closes a line, every '\r' is dropped wherever it
		/// appears, and other characters are appended. The parameter Lines hides the field, and
		/// lines are appended to whatever collection is passed without clearing it.
		/// </summary>
		protected void Reader2Lines(TextReader reader, ref LineCollection Lines)
		{
			// parse text delimited by LF
			
			char[] buf = new char[1];
			Line line = new Line();
			while(reader.Read(buf, 0, 1) != 0)
			{
				if(buf[0] == '\n')
				{
					Lines.Add(line);
					line = new Line();
				}
				else if (buf[0] == '\r')
				{
					// ignore it
				}
				else
				{
					line.Data.Append(buf[0]);
				}
			}
			// Always adds the final segment, so "a\n" yields "a" and "", and empty input yields
			// one empty line.
			Lines.Add(line); // add last line
		}

		/// <summary>
		/// Parses stored range text back into lines for Undo and Redo. CRLF text from CopyRange
		/// splits cleanly because Reader2Lines drops '\r'.
		/// </summary>
		internal void String2Lines(ref LineCollection arrLines, string str)
		{
			StringReader reader = null;
			try
			{
				reader = new StringReader(str);
				Reader2Lines(reader, ref arrLines);
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// True only when end lies strictly after start; an empty or reversed range is false, and
		/// RemoveRange then does nothing.
		/// </summary>
		internal bool IsRange(Point pointStart, Point pointEnd)
		{
			if(pointEnd.Y > pointStart.Y)
			{
				return true;
			}
			if(pointEnd.Y == pointStart.Y
				&& pointEnd.X > pointStart.X)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Requires a non-empty ordered range with both ends inside (0,0)..End and each column
		/// inside its line.
		/// </summary>
		internal bool IsValidDocumentRange(Point pointStart, Point pointEnd)
		{
			if(!IsRange(pointStart, pointEnd))
			{
				return false; // start must be smaller than end
			}
			
			if(!IsPointInRange(pointStart, new Point(0,0), End)
				|| !IsPointInRange(pointEnd, new Point(0,0), End))
			{
				return false; // start/end must be inside document
			}
			
			// X must be below Length, so a point at a line end or on an empty line is rejected.
			if(pointStart.X < 0 
				|| pointStart.X >= Lines[pointStart.Y].Length)
			{
				return false;
			}
			
			if(pointEnd.X < 0 
				|| pointEnd.X >= Lines[pointEnd.Y].Length)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Both bounds are inclusive. For a multi-line range, the start line needs X ≥ start.X, the
		/// end line needs X ≤ end.X, and lines in between accept any X. For the range (5,1)-(2,3),
		/// (0,2) and (5,1) are inside and (3,3) is not.
		/// </summary>
		internal bool IsPointInRange(Point point, Point pointRangeStart, Point pointRangeEnd)
		{
			if(pointRangeStart.Y != pointRangeEnd.Y)
			{
				// multiple lines
				if(point.Y == pointRangeStart.Y)
				{
					if(point.X >= pointRangeStart.X)
					{
						return true;
					}
				}
				else if(point.Y == pointRangeEnd.Y)
				{
					if(point.X <= pointRangeEnd.X)
					{
						return true;
					}
				}
				else if(point.Y >= pointRangeStart.Y
					&& point.Y <= pointRangeEnd.Y)
				{
					return true;
				}
			}
			else
			{
				if(point.Y == pointRangeStart.Y
					&& point.X >= pointRangeStart.X
					&& point.X <= pointRangeEnd.X)
					{
						return true;
					}
			}
			return false;
		}

		#region Undo Management

		/// <summary>
		/// Calling it again inside an open sequence restarts the count.
		/// </summary>
		internal void BeginUndoSequence()
		{
			InUndoSequence = true;
			SequenceLength = -1;
		}

		/// <summary>
		/// Only groups of two or more pushes (a count above 0) need a length; a single item already
		/// undoes alone.
		/// </summary>
		internal void EndUndoSequence()
		{
			// Finish off the sequence
			if(SequenceLength > 0)
			{
				// The top is popped and pushed back directly rather than through PushUndoItem, so
				// the redo stack and the sequence count are untouched.
				TextActionItem pItemAction = UndoStack.Pop();
				if(pItemAction != null)
				{
					pItemAction.SequenceLength = SequenceLength;
					UndoStack.Push(pItemAction);
				}
			}

			InUndoSequence = false;
		}

		/// <summary>
		/// Ignored on a read-only document. Any newly recorded edit invalidates everything
		/// previously undone, hence the redo clear.
		/// </summary>
		internal void PushUndoItem(TextActionItem pItem)
		{
			if(!ReadOnly)
			{
				if(InUndoSequence)
				{
					SequenceLength++;
				}
				// Clear the redo stack
				RedoStack.Clear();

				// Add it to the other stack
				UndoStack.Push(pItem);
			}
		}
		/// <summary>
		/// Raw stack access; it does not touch Modify or raise UndoStatusChanged.
		/// </summary>
		internal TextActionItem PopUndoItem()
		{
			return UndoStack.Pop();
		}
		
		internal void PushRedoItem(TextActionItem pItem)
		{
			RedoStack.Push(pItem);
		}
		internal TextActionItem PopRedoItem()
		{
			return RedoStack.Pop();
		}
		/// <summary>
		/// Empties the whole redo stack as soon as any redo item starts on pItem's line at or
		/// before pItem's column. For example, a redo item at (3,5) and pItem at (7,5) clear it,
		/// while pItem at (2,5) does not match that item.
		/// </summary>
		internal void CheckUndoItem(TextActionItem pItem)
		{
			int RedoCount = RedoStack.Count;

			if(RedoCount == 0)
			{
				return;
			}
			
			for(int i = 0 ; i < RedoCount ; i++)
			{
				TextActionItem pTopItem = RedoStack[i] as TextActionItem;

				if(pItem.m_pointStart.Y == pTopItem.m_pointStart.Y
					&& pItem.m_pointStart.X >= pTopItem.m_pointStart.X)
				{
					// Invalid redo solution
					RedoStack.Clear();
					return;
				}
			}
		}

		// undo the action in pItemAction
		internal void Undo(TextActionItem pItemAction, bool bNoRedraw)
		{
			// Every reverse edit passes bNoUndo=true, so nothing new is recorded. bNoRedraw only
			// suppresses the SetCursor hint; the edit methods still raise their own CheckSelection
			// and TextChanged.
			try
			{
				switch(pItemAction.m_eType)
				{
					// The inserted character is removed again, and the cursor returns to where it
					// was typed.
					case ActionType.InsertChar:
						RemoveChar(pItemAction.m_pointStart, true);
						if(!bNoRedraw)
						{
							Point pointNew = new Point( pItemAction.m_pointStart.X, pItemAction.m_pointStart.Y);
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Swaps the values: the current character is read, the stored one is written,
					// and the current one is stored. The same item then serves Redo. If 'a' was
					// overwritten by 'b', the item holds 'a'; undo writes 'a' and keeps 'b'.
					case ActionType.SetChar:
					{
						char c = Lines[pItemAction.m_pointStart.Y][pItemAction.m_pointStart.X];
						SetChar(pItemAction.m_pointStart, pItemAction.m_UserData.c, true);
						pItemAction.m_UserData.c = c; // old char data
						if(!bNoRedraw)
						{
							Point pointNew = new Point( pItemAction.m_pointStart.X, pItemAction.m_pointStart.Y);
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					}
					
					// Reinserts the removed character. After a RemoveCharBack the cursor goes one
					// column right of it, and after a RemoveChar it stays on it.
					case ActionType.RemoveChar:
					case ActionType.RemoveCharBack:
						InsertChar(pItemAction.m_pointStart, pItemAction.m_UserData.c, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
							if(pItemAction.m_eType == ActionType.RemoveCharBack)
							{
								pointNew.X++;
							}
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Rebuilds the deleted line from its saved text at its old index.
					case ActionType.DeleteLine:
						InsertLine(pItemAction.m_pointStart.Y, new Line(pItemAction.m_UserData.str), true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;

					// Removes str.Length characters on the start line, which is correct because
					// InsertString and merged typing only record text within one line.
					case ActionType.InsertString:
						RemoveRange(pItemAction.m_pointStart, new Point(pItemAction.m_pointStart.X+pItemAction.m_UserData.str.Length, pItemAction.m_pointStart.Y), true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// The recorded start and end span exactly the text that InsertLines added.
					case ActionType.InsertLines:
						RemoveRange(pItemAction.m_pointStart, pItemAction.m_pointEnd, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// The saved text is CopyRange output, so it is split into lines and reinserted
					// at the start point.
					case ActionType.RemoveRange:
					{
						LineCollection arrLines = new LineCollection();
						String2Lines(ref arrLines, pItemAction.m_UserData.str);
						InsertLines(pItemAction.m_pointStart, arrLines, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					}

					// Removes the line that was inserted at start.Y.
					case ActionType.InsertLine:
						DeleteLine(pItemAction.m_pointStart.Y, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Cuts the appended part, start..end, from the joined line and restores the
					// saved successor line below it.
					case ActionType.ConcatenateSuccessingLine:
						RemoveRange(pItemAction.m_pointStart, pItemAction.m_pointEnd, true);
			
						InsertLine(pItemAction.m_pointStart.Y+1, new Line(pItemAction.m_UserData.str), true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Puts the split-off text back at the split point when there was any, then
					// deletes the new line created by the split.
					case ActionType.TruncateIntoNewLine:
						if(pItemAction.m_UserData.str != null)
						{
							InsertString(pItemAction.m_pointStart, pItemAction.m_UserData.str, true);
						}
						DeleteLine(pItemAction.m_pointStart.Y+1, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
				
					case ActionType.None:
						break;
				}
			}
			catch(OutOfMemoryException)
			{
				// Only OutOfMemoryException is caught, and it is reported with a message box.
				MessageBox.Show("Fatal Error during Undo.");
			}
		}

		// redo the action in pItemAction
		internal void Redo(TextActionItem pItemAction, bool bNoRedraw)
		{
			try
			{
				switch(pItemAction.m_eType)
				{
					// The caret goes one column past the re-inserted character.
					case ActionType.InsertChar:
						InsertChar(pItemAction.m_pointStart, pItemAction.m_UserData.c, true);
						if(!bNoRedraw)
						{
							Point pointNew = new Point( pItemAction.m_pointStart.X+1, pItemAction.m_pointStart.Y);
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Same swap as in Undo, which leaves the item ready for the next Undo.
					case ActionType.SetChar:
					{
						char c = Lines[pItemAction.m_pointStart.Y][pItemAction.m_pointStart.X];
						SetChar(pItemAction.m_pointStart, pItemAction.m_UserData.c, true);
						pItemAction.m_UserData.c = c; // log has old value, so we must make it the new value for redo
						if(!bNoRedraw)
						{
							Point pointNew = new Point( pItemAction.m_pointStart.X, pItemAction.m_pointStart.Y);
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					}
					
					// Both removal types redo identically and leave the cursor at the removal
					// point.
					case ActionType.RemoveChar:
					case ActionType.RemoveCharBack:
						RemoveChar(pItemAction.m_pointStart, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					case ActionType.DeleteLine:
						DeleteLine(pItemAction.m_pointStart.Y, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;

					// The cursor ends after the re-inserted text on the same line.
					case ActionType.InsertString:
						InsertString(pItemAction.m_pointStart, pItemAction.m_UserData.str, true);
						if(!bNoRedraw)
						{
							Point pointNew = new Point( pItemAction.m_pointStart.X+pItemAction.m_UserData.str.Length, pItemAction.m_pointStart.Y);
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Reinserts the text that was captured with CopyRange when the insertion was
					// recorded.
					case ActionType.InsertLines:
					{
						LineCollection arrLines = new LineCollection();
						String2Lines(ref arrLines, pItemAction.m_UserData.str);
						InsertLines(pItemAction.m_pointStart, arrLines, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					}
					case ActionType.RemoveRange:
						RemoveRange(pItemAction.m_pointStart, pItemAction.m_pointEnd, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					case ActionType.InsertLine:
						InsertLine(pItemAction.m_pointStart.Y, new Line(pItemAction.m_UserData.str), true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Re-appends the saved text at the start point, then deletes the line below
					// the recorded end line.
					case ActionType.ConcatenateSuccessingLine:
						if(pItemAction.m_UserData.str != null)
						{
							InsertString(pItemAction.m_pointStart, pItemAction.m_UserData.str, true);
						}
						DeleteLine(pItemAction.m_pointEnd.Y+1, true);
						if(!bNoRedraw)
						{
							Point pointNew = pItemAction.m_pointStart;
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
					
					// Cuts start..end from the line and reinserts it as a new line built from str;
					// the caret goes to column 0 of that new line.
					case ActionType.TruncateIntoNewLine:
						RemoveRange(pItemAction.m_pointStart, pItemAction.m_pointEnd, true);
						InsertLine(pItemAction.m_pointStart.Y+1, new Line(pItemAction.m_UserData.str), true);
						if(!bNoRedraw)
						{
							Point pointNew = new Point(0, pItemAction.m_pointStart.Y+1);
						
							OnUpdate(new UpdateEventArgs(UpdateHint.SetCursor, pointNew));
						}
						break;
				
					case ActionType.None:
						break;
				}
			}
			catch(OutOfMemoryException)
			{
				MessageBox.Show("Fatal Error during Undo.");
			}
		}

		#endregion Undo Management

		// Actual document updates
		#region Document changes

		protected void DeleteAllLines()
		{
			// release LineCollection
			Lines.Clear();
		}

		/// <summary>
		/// Discards text and history, parses the stream with LF splitting and raises DocReset. It
		/// does not call SetModifiedFlag or change ReadOnly.
		/// </summary>
		internal void Load(Stream stm, Encoding encoding)
		{
			StreamReader reader = null;
			try
			{
				DeleteContents();

				// Replaces the fresh collection from DeleteContents once more, so Reader2Lines
				// fills an empty one.
				Lines = new LineCollection();

				reader = new StreamReader(stm, encoding);

				Reader2Lines(reader, ref Lines);

				OnUpdate(new UpdateEventArgs(UpdateHint.DocReset));
			}
			finally
			{
				if(reader != null)
				{
					// Closing the StreamReader also closes the caller's stream.
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Same as the stream overload, but the caller keeps ownership of the reader and it is not
		/// closed here.
		/// </summary>
		internal void Load(TextReader reader)
		{
			DeleteContents();

			Lines = new LineCollection();

			Reader2Lines(reader, ref Lines);

			OnUpdate(new UpdateEventArgs(UpdateHint.DocReset));
		}

		/// <summary>
		/// Closing the StreamWriter flushes it and closes the caller's stream too.
		/// </summary>
		internal void Save(Stream stm, Encoding encoding)
		{
			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(stm, encoding);
				SaveSpecial(writer);
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
				}
			}
		}

		internal void Save(TextWriter writer)
		{
			SaveSpecial(writer);
		}

		/// <summary>
		/// Writes every line but the last with TextWriter.WriteLine, whose terminator is the
		/// writer's NewLine. It then marks the document clean, which zeroes Modify.
		/// </summary>
		internal void SaveSpecial(TextWriter writer)
		{
			int linecount = Lines.Count;
			for(int i = 0; i < linecount-1; i++)
			{
				writer.WriteLine(Lines[i].ToString());
			}
			// With no terminator after the last line, "a\nb" loads as two lines and saves back as
			// two lines rather than three.
			writer.Write(Lines[linecount-1].ToString()); // don't write CRLF on last line!
			SetModifiedFlag(false);
		}

	
		/// <summary>
		/// Inserts the line after the current last line.
		/// </summary>
		internal void AppendLine(Line Line, bool bNoUndo)
		{
			InsertLine(Lines.Count, Line, bNoUndo);
		}

		internal void AppendChar(Point point, char nChar, bool bNoUndo)
		{
			InsertChar(point, nChar, bNoUndo);
		}

		/// <summary>
		/// Merges consecutive typing into one undo item. Typing 'a' at (0,0) records InsertChar 'a'
		/// and Modify becomes 1. Typing 'b' at (1,0) replaces that item with InsertString "ab".
		/// Typing 'c' at (2,0) extends it to "abc". Each merge subtracts 1 before the common +1, so
		/// Modify stays 1 and one Undo removes all three characters.
		/// </summary>
		internal void InsertChar(Point point, char nChar, bool bNoUndo)
		{
			try
			{
				if(!bNoUndo)
				{
					TextActionItem pItemUndo = UndoStack.Pop();
					TextActionItem pItemAction = null;
					if(pItemUndo != null)
					{
						// The popped InsertChar is dropped and replaced by the new InsertString
						// item.
						if(pItemUndo.m_eType == ActionType.InsertChar
							&& pItemUndo.m_pointStart == new Point(point.X-1, point.Y))
						{
							// consecutive insert of same type in same line
							pItemAction = new TextActionItem(ActionType.InsertString);
							pItemAction.m_pointStart = pItemUndo.m_pointStart;
							pItemAction.m_UserData.str = string.Empty;
							pItemAction.m_UserData.str += pItemUndo.m_UserData.c;
							pItemAction.m_UserData.str += nChar;
							Modify--;
						}
						else if(pItemUndo.m_eType == ActionType.InsertString
							&& pItemUndo.m_UserData.str != null
							&& pItemUndo.m_pointStart.Y == point.Y
							&& (pItemUndo.m_pointStart.X + pItemUndo.m_UserData.str.Length) == point.X)
						{
							// continue insert of string
							pItemUndo.m_UserData.str += nChar;
							// The popped item is pushed back extended, through PushUndoItem, which
							// also clears the redo stack.
							pItemAction = pItemUndo;
							Modify--;
						}
						else
						{
							// The top item cannot be merged, so it is restored and a fresh
							// InsertChar item follows it.
							UndoStack.Push(pItemUndo);
							pItemAction
								= new TextActionItem(ActionType.InsertChar);
							pItemAction.m_pointStart = point;
							pItemAction.m_UserData.c = nChar;

						}
					}
					else
					{
						pItemAction
							= new TextActionItem(ActionType.InsertChar);
						pItemAction.m_pointStart = point;
						pItemAction.m_UserData.c = nChar;
					}
					if(pItemAction != null)
					{
						PushUndoItem(pItemAction);
					}
					Modify++;
				}

				// The text changes only after recording. Out-of-memory errors are swallowed,
				// leaving no edit and no flag change.
				Lines[point.Y].InsertAt(point.X, nChar);
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Inserts within a single line. An empty string returns before anything is recorded or
		/// marked modified.
		/// </summary>
		internal void InsertString(Point point, string pChar, bool bNoUndo)
		{
			try
			{
				if(pChar.Length == 0)
				{
					return;
				}
				if(!bNoUndo)
				{
					TextActionItem pItemAction
						= new TextActionItem(ActionType.InsertString);
					pItemAction.m_pointStart = point;
					
					int nLen = pChar.Length;
					if(nLen > 0)
					{
						pItemAction.m_UserData.str = pChar;
					}
					PushUndoItem(pItemAction);
					Modify++;
				}

				Lines[point.Y].InsertAt(point.X, pChar);
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Stores the overwritten character so Undo can swap it back.
		/// </summary>
		internal void SetChar(Point point, char nChar, bool bNoUndo)
		{
			try
			{
				if(!bNoUndo)
				{
					TextActionItem pItemAction
						= new TextActionItem(ActionType.SetChar);
					pItemAction.m_pointStart = point;
					// Reads the old character before the overwrite below.
					pItemAction.m_UserData.c = Lines[point.Y][point.X];
					PushUndoItem(pItemAction);
					Modify++;
				}

				Lines[point.Y][point.X] = nChar;
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Stores the removed character for reinsertion. CheckSelection lets the view adjust a
		/// selection that may now extend past the text.
		/// </summary>
		internal void RemoveChar(Point point, bool bNoUndo)
		{
			try
			{
				if(!bNoUndo)
				{
					TextActionItem pItemAction
						= new TextActionItem(ActionType.RemoveChar);
					pItemAction.m_pointStart = point;
					pItemAction.m_UserData.c = Lines[point.Y][point.X];
					PushUndoItem(pItemAction);
					Modify++;
				}

				Lines[point.Y].RemoveAt(point.X, 1);
				OnUpdate(new UpdateEventArgs(UpdateHint.CheckSelection));
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Performs the same edit as RemoveChar; only the recorded type differs, which makes Undo
		/// place the cursor one column further right.
		/// </summary>
		internal void RemoveCharBack(Point point, bool bNoUndo)
		{
			try
			{
				if(!bNoUndo)
				{
					TextActionItem pItemAction
						= new TextActionItem(ActionType.RemoveCharBack);
					pItemAction.m_pointStart = point;
					pItemAction.m_UserData.c = Lines[point.Y][point.X];
					PushUndoItem(pItemAction);
					Modify++;
				}

				Lines[point.Y].RemoveAt(point.X, 1);
				OnUpdate(new UpdateEventArgs(UpdateHint.CheckSelection));
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		internal void RemoveRange(Point pointStart, Point pointEnd, bool bNoUndo)
		{
			try
			{
				if(IsRange(pointStart, pointEnd))
				{
					if(!bNoUndo)
					{
						TextActionItem pItemAction = new TextActionItem(ActionType.RemoveRange);
						pItemAction.m_pointStart = pointStart;
						pItemAction.m_pointEnd = pointEnd;
						// Saves the text before deletion so Undo can reinsert it.
						pItemAction.m_UserData.str = CopyRange(pItemAction.m_pointStart, pItemAction.m_pointEnd);
						PushUndoItem(pItemAction);
						Modify++;
					}

					// take care of the old line
					Line pLine = null;
					// A single-line range only cuts columns start.X up to end.X.
					if(pointStart.Y == pointEnd.Y)
					{
						pLine = Lines[pointStart.Y];
						pLine.RemoveAt(pointStart.X, pointEnd.X - pointStart.X);
					}
					else
					{
						// Each removal of the middle lines shifts the end line up by one, which is
						// why it is addressed as pointEnd.Y - nMiddleLines below.
						pLine = Lines[pointStart.Y];		
		 
						// delete text after nStartPos on current line
						pLine.RemoveAt(pointStart.X, pLine.Length - pointStart.X);

						// delete whole lines between nStartPos and nEndPos				
						int nMiddleLines = pointEnd.Y - pointStart.Y - 1;
						if(nMiddleLines != 0)
						{	
							for(int i = 0; i < nMiddleLines; i++)
							{
								Lines.RemoveAt(pointStart.Y+1);
							}
						}
						// delete text before nEndPos on matched line
						pLine = Lines[pointEnd.Y-nMiddleLines];
						// An empty end line has nothing to carry over and is simply removed.
						if(pLine.Length != 0)
						{	
							// line is not empty
							pLine.RemoveAt(0, pointEnd.X);

							// combine "the leftover part" of the above code
							Lines[pointStart.Y].ConcatLine(pLine); // concat with text at start
						}
						// delete the selected (by nMatchedLine++) line
						Lines.RemoveAt(pointEnd.Y - nMiddleLines);
					}
					OnUpdate(new UpdateEventArgs(UpdateHint.CheckSelection));
					SetModifiedFlag(true);
				}
			}
			catch(OutOfMemoryException)
			{
			}
		}
		
	  // insert arrLines at col nStartCol in linenum nBeginLineNum
		internal Point InsertLines(Point pointStart, LineCollection arrLines, bool bNoUndo)
		{
			// Inserts parsed lines at pointStart and returns the end of the inserted text, or
			// TEXT_POSITION_INVALID after out-of-memory. arrLines is consumed and left empty. For
			// the line "abcd" with ["X","Y","Z"] inserted at (2,0), the lines become
			// "abX","Y","Zcd" and the method returns (1,2).
			try
			{
				Point pointEndResult = new Point();
				Point pointEnd = new Point(0,0);
				int nLen = arrLines.Count;
				if(nLen != 0) // do we have anything to insert?
				{
					Line pLine = null;
					if(nLen > 1) // is it a string with CRLF(s)?
					{
						string pszLine = null;

						// The tail after the insertion column is cut here and reattached to the
						// last inserted line.
						pLine = Lines[pointStart.Y]; // line where we start the insertion 
						// if we insert in the middle of the line, we must save the text behind;
						if(pointStart.X <= pLine.Length-1)
						{
							// Runs only when the insertion is not at the line end; at the end
							// there is no tail to save.
							pszLine = pLine.ToString(pointStart.X); // save right part of old line!
							pLine.SetSize(pointStart.X); // resize old line
						
						}
						pLine.ConcatLine(arrLines[0]); // line where we started the insertion + inserted part
						arrLines.RemoveAt(0); // remove first line
						Lines.Insert(pointStart.Y+1, arrLines); // insert part between start and end behind first line
						arrLines.Clear(); // don't want to destroy arrLines in caller

						// The last inserted line's length before the tail is appended gives the
						// end column.
						pLine = Lines[pointStart.Y + nLen - 1]; // last line of insertion

						pointEnd.X = pLine.Length;
						if(pszLine != null && pszLine.Length != 0)
						{
							pLine.InsertAt(pLine.Length, pszLine);
						}

						pointEndResult.Y = pointStart.Y + nLen - 1;
						pointEndResult.X = pointEnd.X;

						pointEnd.Y = pointEndResult.Y;
					}
					else
					{
						// A single line is spliced into the current line, and the end is start.X
						// plus its length.
						Lines[pointStart.Y].InsertAt(pointStart.X, arrLines[0].ToString());
						pointEndResult = new Point(pointStart.X + arrLines[0].Length, pointStart.Y);

						pointEnd = pointEndResult;
						arrLines.Clear();
					}
				}
				if(!bNoUndo)
				{
					TextActionItem pItemAction = new TextActionItem(ActionType.InsertLines);
					pItemAction.m_pointStart = pointStart;
					pItemAction.m_pointEnd = pointEnd;
					// Recorded after inserting, so CopyRange can read the inserted text for a
					// later Redo.
					pItemAction.m_UserData.str = CopyRange(pItemAction.m_pointStart, pItemAction.m_pointEnd);
					PushUndoItem(pItemAction);
					Modify++;
				}

				SetModifiedFlag(true);
				return pointEndResult;
			}
			catch(OutOfMemoryException)
			{
			}
			return TEXT_POSITION_INVALID;
		}

		internal Point GetTextEndPosition()
		{
			int linenum = Lines.Count - 1;
			return new Point(Lines[linenum].Length, linenum);
		}
		#endregion

		#region Undo/Redo Performance Methods
		
		/// <summary>
		/// Counts stack items, not groups, so one grouped Undo can lower it by many.
		/// </summary>
		internal int UndoHistorySize
		{
			get {return UndoStack.Count;}
		}

		internal int RedoHistorySize
		{
			get {return RedoStack.Count;}
		}
		#endregion

		// Define a hint to specify what portion of the control needs to be updated.
		internal enum UpdateHint
		{
			/// <summary>
			/// As used here, SetCursor carries the caret in RangeStart and InvalidateLine carries
			/// the line in RangeStart.Y; DocReset and CheckSelection carry no point.
			/// </summary>
			SetCursor,
			Invalidate,
			InvalidateLine,
			InvalidateRange,
			InvalidateRangeOptimized,
			InvalidateRangeSimple,
			InvalidateRangeSimpleOptimized,
			ChangedOptions,
			DocReset,
			CheckSelection,
		}

		internal enum ActionType
		{
			/// <summary>
			/// Undo(item) and Redo(item) switch on this type; None replays as a no-op.
			/// </summary>
			None,
			InsertChar,
			RemoveChar,
			RemoveCharBack,
			SetChar,
			InsertString,
			InsertLine,
			InsertLines,
			DeleteLine,
			ConcatenateSuccessingLine,
			TruncateIntoNewLine,
			RemoveRange,
		}

		/// <summary>
		/// Returned by searches, brace matching, offset lookup and a failed InsertLines; callers
		/// compare it with ==, which compares both coordinates.
		/// </summary>
		internal static System.Drawing.Point TEXT_POSITION_INVALID = new System.Drawing.Point(-1, -1);

	} // class eDX::Document
}
