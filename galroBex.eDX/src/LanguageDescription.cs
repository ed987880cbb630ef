using System;
using System.Collections.Specialized;

namespace galroBex.eDX
{
	/// <summary> 
	/// The Language Description defines the keywords and characteristics
	/// of a programming language. eDX Control uses this information to 
	/// highlight syntax. The Language Description also assists in the printing
	/// process.
	/// </summary>
	public class LanguageDescription
    {
        /// <summary>
        ///  The language's name, which can be displayed to the user.
        /// </summary>
        public string Name;

        /// <summary>
        /// The file extensions for the most commonly used files of
        /// this language.
        /// <example>
        /// In C++ this would be ".cpp", ".h", ".c", ".cxx", and ".inl".
        /// </example>
        /// </summary>
        public StringCollection PrimaryFileExtensions;

        /// <summary>
        /// The file extensions for other files that are not commonly used, 
        /// or are the members of less common standards.
        /// <example>
        /// In VB.NET this would be ".vb", ".vbs", ".vba", and ".bas".
        /// </example>
        /// </summary>
        public StringCollection SecondaryFileExtensions;

        /// <summary>
        /// The string defining a single line comment.
        /// <remarks>
        /// In Visual Basic this is the only comment identifier, so the
        /// BlockCommentID is null.
        /// In C++ this would be "//".
        /// </remarks>
        /// </summary>
		public string CommentID;

        /// <summary>
        /// The string containing characters (besides whitespace character)
        /// which delimit words. This string is unique to each language. If
        /// null, then each character and string is considered a word.
        /// </summary>
		public string Delimiters;

        /// <summary>
        /// The string defining the beginning or a block comment.
        /// <remarks>
        /// In Visual Basic this is always null.
        /// In C++ this would be "/*".
        /// </remarks>
        /// </summary>
		public string StartBlockCommentID;

        /// <summary>
        /// The string defining the ending or a block comment.
        /// <remarks>
        /// In Visual Basic this is always null.
        /// In C++ this would be "*/".
        /// </remarks>
        /// </summary>
		public string EndBlockCommentID;

        /// <summary>
        /// Determines whether keywords are case sensitive, and will be 
        /// highlighted as defined in EditorSettings.
        /// <example>
        /// In C++ this would should be true.
        /// In Basic this would should be false.
        /// </example>
        /// </summary>
		public bool CaseSensitive;
		
		/// <summary>
		/// Determines whether embedded literals defined by start and 
		/// end strings are in the form of a first char followed by one
		/// or more characters
		/// </summary>
		public bool MarkupRules;

		/// <summary>
		/// Contains the keywords for this language.  These are the words 
		/// that will not be interpreted as variables.  Multi-word keywords
		/// are not allowed.
		/// </summary>
        public StringCollection Keywords;

        /// <summary>
        /// Each language's keywords are stored in a Tree data structure,
        /// which represents each character of each keyword. This structure
        /// is used for syntax highlighting and other scanning operations.
        /// </summary>
		internal Char2ParseInfoMap ParseTree;

		public LanguageDescription()
		{
			PrimaryFileExtensions = new StringCollection();
            SecondaryFileExtensions= new StringCollection();

			Keywords = new StringCollection();
            MarkupRules = false;
            CaseSensitive = true;
			Delimiters = "~!@$%^&*()-+=|\\/{}[]:;”’ <> ,.?\t";
		}

		public bool IsDelimiter( char c )
		{
			// Returns true when c appears anywhere in Delimiters; Delimiters must be non-null
			// here, since IndexOf is called on it directly.
			return Delimiters.IndexOf(c) == -1 ? false : true;
		}

		public void ParsingSetup()
		{
			// The map is built case-insensitive exactly when keywords are not case sensitive, and
			// every ParseNode below gets the same flag so lookups agree at each level.
			ParseTree = new Char2ParseInfoMap(CaseSensitive ? false : true);

			if( Keywords.Count != 0 )
			{
				string[] Words = new String[Keywords.Count];

				Keywords.CopyTo(Words, 0);
                if (!CaseSensitive)
                {
                    for (int i = 0; i < Words.Length; i++)
                    {
                        // Keywords are lowered before insertion so a case-insensitive tree holds
                        // one path per word, for example "Class" and "CLASS" both become "class".
                        Words[i] = Words[i].ToLower();
                    }
                }
				// Sorting puts shared prefixes next to each other; the tree itself does not depend
				// on the order.
				Array.Sort(Words);

				for( int i = 0; i < Words.Length; i++ )
				{
					Char2ParseInfoMap Map = ParseTree;
					string Word = Words[i];
					
					for( int j = 0, Length = Word.Length; j < Length; ++j )
					{
						ParseNode Node;

						// An existing node is reused without changing its category, so a word that
						// is a prefix of an earlier-inserted longer word keeps the NONE category
						// the longer word gave it.
						if( Map.Lookup(Word[j], out Node ) )
						{
							Map = Node.Childs;
						}
						else
						{
							Node = new ParseNode(
                                j < Length - 1 ? TextCategory.NONE : TextCategory.KEYWORD,
                                CaseSensitive ? false : true);

							Map[Word[j]] = Node;
							Map = Node.Childs;
						}
					}
				}
			}

			Char2ParseInfoMap CommentMap = ParseTree;
			// The single-line comment marker goes into the same tree, with or without keywords.
			string Comment = CommentID;
			
			// A null CommentID gives a count of zero and the loop adds nothing.
			for( int i = 0, Length = Comment == null ? 0 : Comment.Length; i < Length; ++i )
			{
				ParseNode Node;

				if( CommentMap.Lookup(Comment[i], out Node) )
				{
					CommentMap = Node.Childs;
				}
				else
				{
					Node = new ParseNode(
                            i < Length - 1 ? TextCategory.NONE : TextCategory.COMMENT,
                            CaseSensitive ? false : true);
					
					CommentMap[Comment[i]] = Node;
					CommentMap = Node.Childs;
				}
			}

			// Block comment markers are added whether or not there are keywords; a null marker is
			// skipped by the zero-length loop.
			Char2ParseInfoMap BlockCommentMap = ParseTree;
			string BlockComment = StartBlockCommentID;
		
			for( int i = 0, Length = BlockComment == null ? 0 : BlockComment.Length; i < Length; ++i )
			{
				ParseNode Node;
				
				if( BlockCommentMap.Lookup(BlockComment[i], out  Node) )
				{
					BlockCommentMap = Node.Childs;
				}
				else
				{
					Node = new ParseNode(
                            i < Length - 1 ? TextCategory.NONE : TextCategory.BLOCKCOMMENT,
                            CaseSensitive ? false : true);

					BlockCommentMap[BlockComment[i]] = Node;
					BlockCommentMap = Node.Childs;
				}
			}

			// The walk restarts at the root so the end marker is its own path and not a
			// continuation of the start marker.
			BlockCommentMap = ParseTree;
			BlockComment = EndBlockCommentID;
	
			for( int i = 0, Length = BlockComment == null ? 0 : BlockComment.Length; i < Length; ++i )
			{
				ParseNode Node;
					
				if( BlockCommentMap.Lookup(BlockComment[i], out Node)  )
				{
					BlockCommentMap = Node.Childs;
				}
				else
				{
					Node = new ParseNode( 
                        i < Length - 1 ? TextCategory.NONE : TextCategory.ENDBLOCKCOMMENT,
                        CaseSensitive ? false : true);

					BlockCommentMap[BlockComment[i]] = Node;
					BlockCommentMap = Node.Childs;
				}
			}
		}
	}
}
