/*
 * Checks Document editing through its text. Make loads a string and Text saves it back with line
 * breaks turned into \n, so each step compares plain strings. The first test undoes and redoes a
 * range removal, a line split and a line join, then checks that an undo item's size grows with the
 * text it holds; the second test checks brace matching.
 */
using System.Drawing;
using System.IO;
using galroBex.eDX;
using Xunit;

namespace galroBex.Tests
{
	public class DocumentTests
	{
		static Document Make(string text)
		{
			Document d = new Document();
			d.Load(new StringReader(text));
			return d;
		}

		static string Text(Document d)
		{
			StringWriter w = new StringWriter();
			d.Save(w);
			return w.ToString().Replace("\r\n", "\n");
		}

		[Fact]
		public void UndoRedoOfRangeRemovalSplitAndJoin()
		{
			Document d = Make("one\ntwo\nthree");
			// Points are (column, line), so this removes from column 1 of "one" to column 2 of
			// "two": "o" and "o" are left and joined, giving "oo\nthree".
			d.RemoveRange(new Point(1, 0), new Point(2, 1), false);
			Assert.Equal("oo\nthree", Text(d));
			d.Undo();
			Assert.Equal("one\ntwo\nthree", Text(d));
			d.Redo();
			Assert.Equal("oo\nthree", Text(d));

			d = Make("hello world");
			d.TruncateIntoNewLine(new Point(5, 0), false);
			Assert.Equal("hello\n world", Text(d));
			d.Undo();
			Assert.Equal("hello world", Text(d));
			d.Redo();
			Assert.Equal("hello\n world", Text(d));

			d.ConcatenateSuccessingLine(0, false);
			Assert.Equal("hello world", Text(d));
			d.Undo();
			Assert.Equal("hello\n world", Text(d));
			d.Redo();
			Assert.Equal("hello world", Text(d));

			// an undo step's size: the item's own, and more for the text it holds
			TextActionItem item = new TextActionItem(Document.ActionType.InsertString);
			int size = item.GetSize();
			item.m_UserData.str = "ab";
			Assert.True(item.GetSize() > size);
		}

		[Fact]
		public void BraceMatchingAcrossLinesAndNesting()
		{
			Document d = Make("f(a[0], {\n  (b)\n})");
			Assert.Equal(new Point(1, 2), d.GetMatchBracePosition(new Point(1, 0)));
			Assert.Equal(new Point(1, 0), d.GetMatchBracePosition(new Point(1, 2)));
			Assert.Equal(new Point(0, 2), d.GetMatchBracePosition(new Point(8, 0)));
			// Column 0 holds "f", which is not a brace, so no match is found.
			Assert.Equal(Document.TEXT_POSITION_INVALID, d.GetMatchBracePosition(new Point(0, 0)));
		}
	}
}
