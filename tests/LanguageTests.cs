/*
 * Tests how LanguageDescription builds its parse tree and how Librarian picks, lists and stores
 * languages. Walk follows the tree one character at a time. CSharp builds a small sample language
 * that EdxTests also uses for syntax categories.
 */
using System.IO;
using galroBex.eDX;
using Xunit;

namespace galroBex.Tests
{
	public class LanguageTests
	{
		/// <summary>
		/// Walk returns the category of the node reached by the last character, or -1 cast to
		/// TextCategory once a character has no node in the current map.
		/// </summary>
		static TextCategory Walk(LanguageDescription l, string s)
		{
			Char2ParseInfoMap map = l.ParseTree;
			ParseNode n = null;
			foreach (char c in s)
			{
				if (map == null || !map.Lookup(c, out n))
					return (TextCategory)(-1);
				map = n.Childs;
			}
			return n.Type;
		}

		internal static LanguageDescription CSharp()
		{
			LanguageDescription l = new LanguageDescription();
			l.Name = "C#";
			l.PrimaryFileExtensions.Add("cs");
			l.Keywords.AddRange(new string[] { "class", "public", "int" });
			l.CommentID = "//";
			l.StartBlockCommentID = "/*";
			l.EndBlockCommentID = "*/";
			l.ParsingSetup();
			return l;
		}

		[Fact]
		public void ParsingSetupBuildsKeywordAndCommentPaths()
		{
			LanguageDescription l = CSharp();
			Assert.Equal(TextCategory.KEYWORD, Walk(l, "class"));
			// "cla" exists only as a prefix on the way to "class", so its node has the category
			// NONE.
			Assert.Equal(TextCategory.NONE, Walk(l, "cla"));
			// Languages are case-sensitive unless set otherwise, so a capital C finds no path.
			Assert.Equal((TextCategory)(-1), Walk(l, "Class"));
			Assert.Equal(TextCategory.COMMENT, Walk(l, "//"));
			Assert.Equal(TextCategory.BLOCKCOMMENT, Walk(l, "/*"));
			Assert.Equal(TextCategory.ENDBLOCKCOMMENT, Walk(l, "*/"));

			LanguageDescription vb = new LanguageDescription();
			vb.CaseSensitive = false;
			vb.Keywords.Add("Dim");
			vb.ParsingSetup();
			// With CaseSensitive false, "Dim" is found in any casing.
			Assert.Equal(TextCategory.KEYWORD, Walk(vb, "DIM"));
			Assert.Equal(TextCategory.KEYWORD, Walk(vb, "dim"));
		}

		[Fact]
		public void LibrarianDetectFilterAndRoundTrip()
		{
			Librarian lib = new Librarian();
			LanguageDescription a = new LanguageDescription();
			a.Name = "A";
			a.PrimaryFileExtensions.Add("a");
			a.SecondaryFileExtensions.Add("x");
			LanguageDescription b = new LanguageDescription();
			b.Name = "B";
			b.PrimaryFileExtensions.Add("X");
			lib.Languages.Add(a);
			lib.Languages.Add(b);

			// Language A lists "x" as a secondary extension, but B lists "X" as a primary one, so
			// B wins even though A comes first. Extensions are compared without regard to case, so
			// "file.A" gives A.
			Assert.Same(b, lib.Detect("/tmp/file.x"));
			Assert.Same(a, lib.Detect("file.A"));
			Assert.Null(lib.Detect("file.txt"));
			// Each language's filter lists its primary extensions and then its secondary ones,
			// followed by the fixed text and all-files entries.
			Assert.Equal("A Files (*.a;*.x)|*.a;*.x|B Files (*.x)|*.x|Text files (*.txt)|*.txt|All files (*.*)|*.*",
				lib.GetFileDialogFilter("Files"));

			lib.Languages.Add(CSharp());
			string path = Path.GetTempFileName();
			try
			{
				lib.Serialize(path);
				Librarian back = Librarian.Deserialize(path);
				Assert.Equal(3, back.Languages.Count);
				Assert.Equal("C#", back.Languages[2].Name);
				// The keyword path must be rebuilt after Deserialize, not just the name restored.
				Assert.Equal(TextCategory.KEYWORD, Walk(back.Languages[2], "public"));
				Assert.Same(back.Languages[1], back.Detect("y.x"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
