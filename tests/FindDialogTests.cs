using System.IO;
using galroBex.eDX;
using Xunit;

namespace galroBex.Tests
{
	public class FindDialogTests
	{
		class Dialog : FindDialog
		{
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
			Assert.Equal(new object[] { "newer", "old" }, e.Finds);
			Assert.Equal(new object[] { "new" }, e.Replaces);
		}
	}
}
