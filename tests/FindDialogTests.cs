/*
 * Tests FindDialog's settings and search arguments through a subclass. The subclass fills the find
 * and replace boxes as the user would and exposes the protected options, the histories and
 * BuildArgs. Settings written by one dialog are read into a fresh one, and the test checks that
 * the options and histories come back.
 */
using System.IO;
using galroBex.eDX;
using Xunit;

namespace galroBex.Tests
{
	public class FindDialogTests
	{
		class Dialog : FindDialog
		{
			/// <summary>
			/// Each call adds its find and replace text to the histories before the boxes are set.
			/// </summary>
			public void Set(bool caseSensitive, bool regex, string find, string replace)
			{
				// Typing updates the UI, which clears the options a target-less dialog lacks.
				Expression.Text = find;
				AddSearchHistoryItem();
				ReplaceExpression.Text = replace;
				AddReplaceHistoryItem();
				MatchCase.Checked = caseSensitive;
				RegExEnable.Checked = regex;
			}
			public bool Case { get { return MatchCase.Checked; } }
			public bool Regex { get { return RegExEnable.Checked; } }
			public bool WholeWord { get { return MatchWholeWord.Checked; } }
			public bool Up { set { SearchUp.Checked = value; } }
			public SearchArguments Args { get { return BuildArgs(); } }
			/// <summary>
			/// The combo box items are copied into arrays so that whole histories can be compared
			/// with Assert.Equal.
			/// </summary>
			public object[] Finds { get { object[] a = new object[Expression.Items.Count]; Expression.Items.CopyTo(a, 0); return a; } }
			public object[] Replaces { get { object[] a = new object[ReplaceExpression.Items.Count]; ReplaceExpression.Items.CopyTo(a, 0); return a; } }
		}

		[Fact]
		public void WriteThenReadSettingsKeepsOptionsAndHistories()
		{
			Dialog d = new Dialog();
			d.Set(true, true, "old", "new");
			d.Set(true, true, "newer", "new");
			MemoryStream ms = new MemoryStream();
			d.WriteSettings(ms);

			Dialog e = new Dialog();
			e.ReadSettings(new MemoryStream(ms.ToArray()));
			Assert.True(e.Case);
			Assert.True(e.Regex);
			Assert.False(e.WholeWord);
			// The find history comes back newest first. "new" was added twice but is kept only
			// once in the replace history.
			Assert.Equal(new object[] { "newer", "old" }, e.Finds);
			Assert.Equal(new object[] { "new" }, e.Replaces);

			// a history longer than its size is written cut to the size
			e.SearchExpressionHistorySize = 1;
			ms = new MemoryStream();
			e.WriteSettings(ms);
			Dialog f = new Dialog();
			f.ReadSettings(new MemoryStream(ms.ToArray()));
			Assert.Equal(new object[] { "newer" }, f.Finds);
		}

		[Fact]
		public void SearchUpGoesIntoTheSearchArguments()
		{
			Dialog d = new Dialog();
			d.Set(false, false, "x", "y");
			d.Up = true;
			// A checked Search Up box must come out as Up in the arguments BuildArgs makes.
			Assert.True(d.Args.Up);
		}
	}
}
