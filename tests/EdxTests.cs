/*
 * Tests the editor control the way a keyboard drives it. TestEdx turns strings and keys into key
 * events, and each test checks Text, TextCursor, Modified or the selection after undo and redo,
 * file reading and writing, cut and paste, selection editing, bookmarks, syntax categories,
 * read-only mode and the go-to-line dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using galroBex.eDX;
using Xunit;

namespace galroBex.Tests
{
	/// <summary>
	/// The control with its key handling opened to the tests, as a keyboard would drive it.
	/// </summary>
	public class TestEdx : eDX.eDX
	{
		public void Type(string s)
		{
			foreach (char c in s)
				OnKeyPress(new KeyPressEventArgs(c));
		}
		public void Press(Keys k)
		{
			OnKeyDown(new KeyEventArgs(k));
		}
	}

	public class EdxTests
	{
		[Fact]
		public void TypingThenUndoAndRedo()
		{
			TestEdx e = new TestEdx();
			e.Type("ab");
			e.Press(Keys.Enter);
			e.Type("c");
			Assert.Equal("ab\r\nc", e.Text);
			Assert.True(e.Modified);
			// Two undos take back "c" and then the Enter. The third undo removes all of "ab", so
			// the typed run "ab" is one undo step.
			e.Undo(); e.Undo();
			Assert.Equal("ab", e.Text);
			e.Undo();
			Assert.Equal("", e.Text);
			// Undoing every step brings the text back to its unmodified state.
			Assert.False(e.Modified);
			e.Redo(); e.Redo(); e.Redo();
			Assert.Equal("ab\r\nc", e.Text);
			Assert.Equal(new Point(1, 1), e.TextCursor);

			// overwrite mode replaces the character under the caret
			e.InsertMode = false;
			e.TextCursor = new Point(0, 0);
			e.Type("X");
			Assert.Equal("Xb\r\nc", e.Text);
			e.Undo();
			Assert.Equal("ab\r\nc", e.Text);
		}

		[Fact]
		public void ReadThenWriteRoundTripWithModified()
		{
			string a = Path.GetTempFileName(), b = Path.GetTempFileName();
			try
			{
				File.WriteAllText(a, "one\ntwo");
				TestEdx e = new TestEdx();
				e.Read(a);
				// A file holding "one\ntwo" reads as two lines with no undo history and is not
				// marked modified.
				Assert.Equal(2, e.Lines.Count);
				Assert.False(e.Modified);
				Assert.Equal(0, e.UndoHistorySize);
				e.Press(Keys.Control | Keys.End);
				// at the end of the text Ctrl+Right stays there
				e.Press(Keys.Control | Keys.Right);
				e.Type("!");
				Assert.True(e.Modified);
				e.Write(b);
				Assert.False(e.Modified);
				// The file used \n, but the written file joins its lines with Environment.NewLine.
				Assert.Equal("one" + Environment.NewLine + "two!", File.ReadAllText(b));
			}
			finally
			{
				File.Delete(a); File.Delete(b);
			}
		}

		[Fact]
		public void CutThenPaste()
		{
			TestEdx e = new TestEdx();
			e.Text = "hello\r\nworld";
			// Seven Shift+Right presses select the five letters of "hello", the line break and the
			// "w", so cutting leaves "orld".
			for (int i = 0; i < 7; i++)
				e.Press(Keys.Shift | Keys.Right);
			Assert.True(e.CanCut);
			e.Cut();
			Assert.Equal("orld", e.Text);
			e.Press(Keys.Control | Keys.End);
			Assert.True(e.CanPaste);
			e.Paste();
			Assert.Equal("orldhello\r\nw", e.Text);
			Assert.Equal(new Point(1, 1), e.TextCursor);
			e.Undo();
			Assert.Equal("orld", e.Text);
		}

		[Fact]
		public void EditSelectionUpperCases()
		{
			TestEdx e = new TestEdx();
			e.Text = "make loud here";
			e.TextCursor = new Point(5, 0);
			for (int i = 0; i < 4; i++)
				e.Press(Keys.Shift | Keys.Right);
			// The delegate gets the selected "loud" by reference and returns true to have its
			// change applied; the selection stays in place afterwards.
			e.EditSelection(delegate(ref string s) { s = s.ToUpper(); return true; });
			Assert.Equal("make LOUD here", e.Text);
			Assert.True(e.HasSelection);
			e.Undo();
			Assert.Equal("make loud here", e.Text);
		}

		[Fact]
		public void BookmarksNextAndPreviousWrap()
		{
			TestEdx e = new TestEdx();
			e.Text = "0\n1\n2\n3\n4";
			e.TextCursor = new Point(0, 1);
			e.BookmarkToggle();
			e.TextCursor = new Point(0, 3);
			e.BookmarkToggle();
			e.BookmarkNext();
			Assert.Equal(1, e.TextCursor.Y);
			e.BookmarkNext();
			Assert.Equal(3, e.TextCursor.Y);
			e.BookmarkPrev();
			Assert.Equal(1, e.TextCursor.Y);
			e.BookmarkPrev();
			Assert.Equal(3, e.TextCursor.Y);
			e.BookmarkClear();
			e.BookmarkNext();
			// With no bookmarks left, Next leaves the caret where it was.
			Assert.Equal(3, e.TextCursor.Y);
		}

		[Fact]
		public void PainterCategories()
		{
			TestEdx e = new TestEdx();
			e.Librarian = new Librarian();
			e.Librarian.Languages.Add(LanguageTests.CSharp());
			e.Librarian.CurrentLanguage = e.Librarian.Languages[0];
			e.Text = "public int x = 42; // note\n/* open\nstill */ class \"s\"";
			// In "public int x = 42; // note", index 0 is "p" of public, 11 is "x", 15 is "4" and
			// 22 is "n" of note.
			TextCategory[] l0 = e.GetLineCategories(0);
			Assert.Equal(TextCategory.KEYWORD, l0[0]);
			Assert.Equal(TextCategory.NONE, l0[11]);
			Assert.Equal(TextCategory.NUMBER, l0[15]);
			Assert.Equal(TextCategory.COMMENT, l0[22]);
			Assert.Equal(TextCategory.BLOCKCOMMENT, e.GetLineCategories(1)[3]);
			TextCategory[] l2 = e.GetLineCategories(2);
			Assert.Equal(TextCategory.BLOCKCOMMENT, l2[0]);
			Assert.Equal(TextCategory.KEYWORD, l2[9]);
			Assert.Equal(TextCategory.STRING, l2[16]);
		}

		[Fact]
		public void UndoWithNothingToUndoOrReadOnlyKeepsTheText()
		{
			TestEdx e = new TestEdx();
			e.Text = "kept";
			e.Undo();
			// Setting Text leaves nothing to undo, so this Undo keeps the text.
			Assert.Equal("kept", e.Text);
			e.Press(Keys.Control | Keys.End);
			e.Type("!");
			e.ReadOnly = true;
			e.Undo();
			e.Type("?");
			// While ReadOnly is set, neither Undo nor typing changes the text.
			Assert.Equal("kept!", e.Text);
			e.ReadOnly = false;
			e.Undo();
			Assert.Equal("kept", e.Text);
		}

		class GotoDialog : GotoLineDialog
		{
			public GotoDialog(uint LineCount) : base(LineCount) { }
			public void Open() { OnLoad(EventArgs.Empty); }
		}

		[Fact]
		public void GoToLineOffersTheTextsLines()
		{
			TestEdx e = new TestEdx();
			e.Text = "1\n2\n3";
			// disposed, so that the print test's timer finds no other open dialog
			using (GotoDialog d = new GotoDialog((uint)e.Lines.Count))
			{
				d.Open();
				Assert.Equal("Line number (1 - 3):", d.Controls.OfType<Label>().Single().Text);
				NumericUpDown n = d.Controls.OfType<NumericUpDown>().Single();
				Assert.Equal(1, n.Minimum);
				Assert.Equal(3, n.Maximum);
				n.Value = 3;
				// Choosing 3 in the dialog gives a LineNumber of 2, the zero-based line that the
				// check after the block expects.
				e.TextCursor = new Point(0, (int)d.LineNumber);
			}
			Assert.Equal(new Point(0, 2), e.TextCursor);
		}
	}
}
