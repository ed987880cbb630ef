/*
 * Drives search and replace on a TestEdx through its ISearchable and IReplaceable interfaces. The
 * tests check the result codes, where the caret lands after each call, the text after replacing
 * and undoing, and what the SearchComplete and ReplaceComplete events report. Each search starts
 * its context object at null and passes it by ref through the calls that follow.
 */
using System.Drawing;
using System.Windows.Forms;
using galroBex.eDX;
using Xunit;

namespace galroBex.Tests
{
	public class SearchTests
	{
		static SearchArguments Args(string e, bool matchCase = false, bool whole = false, bool regex = false)
		{
			SearchArguments a = new SearchArguments();
			a.Expression = e;
			a.CaseSensitive = matchCase;
			a.WholeWords = whole;
			a.RegExp = regex;
			return a;
		}

		static TestEdx Make(string text)
		{
			TestEdx e = new TestEdx();
			e.Text = text;
			return e;
		}

		[Fact]
		public void FindNextWrapsRoundToReachedStartOfSearch()
		{
			TestEdx e = Make("a foo\nfoo b\nc");
			e.TextCursor = new Point(0, 1);
			ISearchable s = e;
			Assert.Null(e.SearchArguments);
			object ctx = null;
			Assert.Equal(MatchResult.MatchFound, s.SearchAndSelect(ref ctx, Args("foo")));
			Assert.Equal(new Point(3, 1), e.TextCursor);
			Assert.Equal(MatchResult.MatchFound, s.SearchAndSelect(ref ctx, Args("foo")));
			Assert.Equal(new Point(5, 0), e.TextCursor);
			Assert.Equal(MatchResult.ReachedStartOfSearch, s.SearchAndSelect(ref ctx, Args("foo")));
			// F3 repeats the last search
			Assert.Equal(MatchResult.MatchFound, s.SearchAndSelectNext());
			Assert.Equal(new Point(3, 1), e.TextCursor);

			// a match on the last text line before the final line break
			e = Make("a\nfoo\n");
			ctx = null;
			Assert.Equal(MatchResult.MatchFound, ((ISearchable)e).SearchAndSelect(ref ctx, Args("foo")));
			Assert.Equal(new Point(3, 1), e.TextCursor);
		}

		[Fact]
		public void WholeWordWithCase()
		{
			TestEdx e = Make("Foo foo1 xfoo foo");
			object ctx = null;
			// Only the last candidate qualifies: "Foo" fails the case, "foo1" has a digit after it
			// and "xfoo" a letter before it, so the caret lands at 17, the line's end.
			Assert.Equal(MatchResult.MatchFound, ((ISearchable)e).SearchAndSelect(ref ctx, Args("foo", true, true)));
			Assert.Equal(new Point(17, 0), e.TextCursor);
			Assert.True(e.HasSelection);

			// one character before the line's end, next to a symbol character, is no whole word
			e = Make("foo1\nfoo");
			ctx = null;
			Assert.Equal(MatchResult.MatchFound, ((ISearchable)e).SearchAndSelect(ref ctx, Args("foo", true, true)));
			Assert.Equal(new Point(3, 1), e.TextCursor);
		}

		[Fact]
		public void RegularExpression()
		{
			TestEdx e = Make("x1 abc22 d333");
			// Column 4 lies inside "abc22", so the "1" at column 1 is behind the caret and "22" at
			// columns 6 to 8 matches first; the greedy + takes whole digit runs, so "333" ends at
			// 13 next.
			e.TextCursor = new Point(4, 0);
			object ctx = null;
			Assert.Equal(MatchResult.MatchFound, ((ISearchable)e).SearchAndSelect(ref ctx, Args("[0-9]+", false, false, true)));
			Assert.Equal(new Point(8, 0), e.TextCursor);
			Assert.Equal(MatchResult.MatchFound, ((ISearchable)e).SearchAndSelect(ref ctx, Args("[0-9]+", false, false, true)));
			Assert.Equal(new Point(13, 0), e.TextCursor);
		}

		[Fact]
		public void MarkAllBookmarksEveryMatchingLine()
		{
			TestEdx e = Make("hit\nmiss\nxHITx\nmiss");
			((ISearchable)e).SearchAndMark(Args("hit"));
			Assert.True(e.Lines[0].IsBookmark);
			Assert.False(e.Lines[1].IsBookmark);
			Assert.True(e.Lines[2].IsBookmark);
			Assert.False(e.Lines[3].IsBookmark);

			// with bookmarks already set, a text that is nowhere is no match
			MatchResult r = MatchResult.None;
			// r starts at None, so the assertion also fails if the event is never raised.
			e.SearchComplete += delegate(object s, SearchCompleteEventArgs a) { r = a.Result; };
			((ISearchable)e).SearchAndMark(Args("zzz"));
			Assert.Equal(MatchResult.NoMatchFound, r);
		}

		[Fact]
		public void ReplaceThenUndo()
		{
			TestEdx e = Make("cat and cat");
			IReplaceable t = e;
			object ctx = null;
			// the first press selects the match, the second replaces it and selects the next
			Assert.Equal(MatchResult.MatchFound, t.ReplaceSearchAndSelect(ref ctx, Args("cat"), "dog").MatchResult);
			ReplaceResult rr = t.ReplaceSearchAndSelect(ref ctx, Args("cat"), "dog");
			Assert.Equal(MatchResult.MatchesReplaced, rr.MatchResult);
			Assert.Equal(1, rr.Count);
			Assert.Equal("dog and cat", e.Text);
			// Column 11 is the end of the second "cat", the match now selected.
			Assert.Equal(new Point(11, 0), e.TextCursor);
			e.Undo();
			Assert.Equal("cat and cat", e.Text);
		}

		[Fact]
		public void ReplaceAllCountsAndUndoesAsOneStep()
		{
			TestEdx e = Make("a1b22\nc333");
			ReplaceResult rr = ((IReplaceable)e).ReplaceAll(Args("[0-9]+", false, false, true), "#");
			Assert.Equal(MatchResult.MatchesReplaced, rr.MatchResult);
			Assert.Equal(3, rr.Count);
			// The three runs "1", "22" and "333" each become one "#"; the text reads back with
			// \r\n between lines though the input used \n.
			Assert.Equal("a#b#\r\nc#", e.Text);
			e.Undo();
			Assert.Equal("a1b22\r\nc333", e.Text);
		}

		[Fact]
		public void NoMatch()
		{
			TestEdx e = Make("abc");
			e.TextCursor = new Point(1, 0);
			// This selects the "b" and leaves the caret at column 2.
			e.Press(Keys.Shift | Keys.Right);
			MatchResult searched = MatchResult.None, replaced = MatchResult.None;
			e.SearchComplete += delegate(object s, SearchCompleteEventArgs a) { searched = a.Result; };
			e.ReplaceComplete += delegate(object s, ReplaceCompleteEventArgs a) { replaced = a.Result.MatchResult; };
			object ctx = null;
			Assert.Equal(MatchResult.NoMatchFound, ((ISearchable)e).SearchAndSelect(ref ctx, Args("zzz")));
			Assert.Equal(MatchResult.NoMatchFound, ((IReplaceable)e).ReplaceAll(Args("zzz"), "y").MatchResult);
			Assert.Equal("abc", e.Text);
			// the caret and the selection stay
			Assert.Equal(new Point(2, 0), e.TextCursor);
			Assert.True(e.HasSelection);
			Assert.Equal(MatchResult.NoMatchFound, searched);
			Assert.Equal(MatchResult.NoMatchFound, replaced);
		}
	}
}
