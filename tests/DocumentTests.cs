using System.Drawing;
using System.IO;
using System.Text;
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
		public void TypedCharactersMergeIntoOneUndoStep()
		{
			Document d = Make("");
			d.InsertChar(new Point(0, 0), 'a', false);
			d.InsertChar(new Point(1, 0), 'b', false);
			d.InsertChar(new Point(2, 0), 'c', false);
			Assert.Equal(1, d.UndoHistorySize);
			d.Undo();
			Assert.Equal("", Text(d));
			Assert.Equal(0, d.Modify);
			d.Redo();
			Assert.Equal("abc", Text(d));
		}

		[Fact]
		public void UndoRedoOfRangeRemovalSplitAndJoin()
		{
			Document d = Make("one\ntwo\nthree");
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
		}

		[Fact]
		public void SaveThenLoadKeepsTheLines()
		{
			Document d = Make("a\n\nb c\n");
			MemoryStream ms = new MemoryStream();
			d.Save(ms, Encoding.UTF8);
			Document e = new Document();
			e.Load(new MemoryStream(ms.ToArray()), Encoding.UTF8);
			Assert.Equal(4, e.Lines.Count);
			Assert.Equal("a\n\nb c\n", Text(e));
		}

		[Fact]
		public void FindTextWrapsPastTheEndOnce()
		{
			Document d = Make("x foo\nbar\nfoo y");
			Point m; int len;
			// From the middle the search runs to the end first.
			Assert.True(d.FindText(new Point(0, 1), new Point(0, 1), "foo", true, false, false, out m, out len));
			Assert.Equal(new Point(0, 2), m);
			// Past the last match it wraps to the start once.
			Assert.True(d.FindText(new Point(1, 2), new Point(1, 2), "foo", true, false, false, out m, out len));
			Assert.Equal(new Point(2, 0), m);
			// A text that is nowhere ends after one round.
			Assert.False(d.FindText(new Point(1, 1), new Point(1, 1), "zzz", true, false, false, out m, out len));
			Assert.Equal(Document.TEXT_POSITION_INVALID, m);
		}

		[Fact]
		public void BraceMatchingAcrossLinesAndNesting()
		{
			Document d = Make("f(a[0], {\n  (b)\n})");
			Assert.Equal(new Point(1, 2), d.GetMatchBracePosition(new Point(1, 0)));
			Assert.Equal(new Point(1, 0), d.GetMatchBracePosition(new Point(1, 2)));
			Assert.Equal(new Point(0, 2), d.GetMatchBracePosition(new Point(8, 0)));
			Assert.Equal(Document.TEXT_POSITION_INVALID, d.GetMatchBracePosition(new Point(0, 0)));
		}
	}
}
