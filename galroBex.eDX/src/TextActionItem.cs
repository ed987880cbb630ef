/*
 * Defines the record kept for each document action and the line type those actions edit.
 * TextActionItem stores an action type, start and end points, a small payload in UserData and a
 * sequence length. GetSize estimates the record's storage from its marshaled layout plus any
 * string payload. Line wraps a StringBuilder with a flag byte for bookmark and breakpoint marks.
 * Its navigation methods sort each character into identifier characters (letter, digit or
 * underscore), whitespace or other, and return a new index within the line. Its search methods
 * return a match index and move a ref offset forward, so callers can loop until the offset reaches
 * the line end.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Runtime.InteropServices;

namespace galroBex.eDX
{
	// Action Items permit to undo, redo all the document actions, so they should be small in storage consumption

	#region class TextActionItem
	[StructLayout(LayoutKind.Sequential)]
	internal class TextActionItem
	{
		#region class UserData
		/// <summary>
		/// Holds the payload slots an action can use: a char, an int, a string and an unsigned
		/// value. GetSize counts only str.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal class UserData
		{
			public char	c;
			public int n;
			public string str;
			public uint dw;
			public UserData()
			{
				str = null;
			}
		}
		#endregion
		

		/// <summary>
		/// Starts from the marshaled size of the runtime type, which the sequential layout allows.
		/// For the listed text-carrying action types it adds the marshaled size of a char for each
		/// character in the string payload. For example, a 10-character payload adds ten char
		/// sizes. Any other action type reports only the fixed size.
		/// </summary>
		public int GetSize()
		{
			int Size = Marshal.SizeOf(this.GetType());

			switch( m_eType )
			{
				case Document.ActionType.InsertString:
				case Document.ActionType.InsertLine:
				case Document.ActionType.InsertLines:
				case Document.ActionType.DeleteLine:
				case Document.ActionType.ConcatenateSuccessingLine:
				case Document.ActionType.TruncateIntoNewLine:
				case Document.ActionType.RemoveRange:
				{
					if( m_UserData.str != null )
					{
						Size += (m_UserData.str.Length * Marshal.SizeOf(typeof(System.Char)) );
					}
				}
				break;
			}
            return Size;
		}
		internal Document.ActionType	m_eType;
		internal Point				m_pointStart;
		internal Point				m_pointEnd;
		internal UserData			m_UserData;
		internal int				SequenceLength; // If 0, InsertChar follows

		internal TextActionItem(Document.ActionType Type)
		{
			m_eType = Type;
			m_UserData = new UserData();
		}
	}
	#endregion	
	

	#region class Line
	/// <summary>
	/// Stores one line of text in a mutable StringBuilder, with a flag byte beside it. Every
	/// position that the methods take or return is a character index into Data.
	/// </summary>
	public class Line
	{
		internal StringBuilder Data = null;

		/// <summary>
		/// These are single-bit masks combined in Flags. IsBookmark and ToggleBookmark touch only
		/// the 0x01 bit.
		/// </summary>
		internal const byte Line_FLG_IS_BOOKMARK = (byte)0x01;
		internal const byte Line_FLG_IS_BREAKPOINT = (byte)0x02;			// Text is a breakpoint
		internal const byte Line_FLG_IS_BREAKPOINT_ENABLED = (byte)0x04;	// Text is an enabled breakpoint
		internal const byte Line_FLG_IS_CURRENT_LINE = (byte)0x08;			// Text is the Visible current line of execution

		internal byte Flags;

		internal Line()
		{
            Data = new StringBuilder();
			Flags = 0;
		}
		internal Line( string Text, byte cFlags )
		{
            Data = new StringBuilder(Text);
			Flags = cFlags;
		}
		internal Line( string Text )
		{
            Data = new StringBuilder(Text);
			Flags = 0;
		}

		/// <summary>
		/// Reads and writes go straight to the StringBuilder, so an index outside 0..Length-1
		/// throws from there.
		/// </summary>
		public Char this[int Index]
		{
			get
			{
				return Data[Index];
			}
			set
			{
				Data[Index] = value;
			}
		}
		
		public int Length
		{
			get
			{
				return Data.Length;
			}
		}

		internal bool IsStringDelimiter( char c )
		{
			return ( c == '"' || c == '\'' );

		}
		/// <summary>
		/// Char.IsLetterOrDigit accepts any Unicode letter, so accented letters also count as word
		/// characters here.
		/// </summary>
		internal static bool __iscsym( char c )
		{
			return( Char.IsLetterOrDigit(c) || c == '_' );
		}

		/// <summary>
		/// Setting StringBuilder.Length truncates the line, or pads it with '\0' characters when it
		/// grows.
		/// </summary>
		internal void SetSize( int nNewSize)
		{
			Data.Length = nNewSize;
		}

		/// <summary>
		/// Returns the index of the first character that isn't whitespace. For example, "  ab"
		/// gives 2. An empty or all-whitespace line also gives 0.
		/// </summary>
		public int GetFirstNonWhitespacePosition()
		{
			int i;

			for( i = 0; i < Data.Length; i++ )
			{
				if( Char.IsWhiteSpace(Data[i]) == false )
					return i;
			}
			return 0;
		}

		/// <summary>
		/// Scans from the last index down to index 1 and returns the first character that isn't
		/// whitespace. For example, "ab  " gives 1. If nothing qualifies above index 0, it returns
		/// 0.
		/// </summary>
		public int GetLastNonWhitespacePosition()
		{
			int i;

			for( i = Data.Length - 1; i > 0; i-- )
			{
				if( Char.IsWhiteSpace(Data[i]) == false )
					return i;
			}
			return 0;
		}

        /// <summary>
        /// From inside an identifier, it skips the rest of the identifier and then any whitespace
        /// after it. It stops at the next character that is neither, so "foo  bar" from 0 gives 5
        /// and "foo(bar" from 0 gives 3. From any other character it moves to the next identifier
        /// character, so "foo(bar" from 3 gives 4. A position at or past the end comes back
        /// unchanged.
        /// </summary>
        public int GetNextWordPosition(int CurrentPosition)
        {
            int position = CurrentPosition;
            if (position < Data.Length)
            {
                if (__iscsym(Data[CurrentPosition]))
                {
                    while (position < Data.Length)
                    {
                        if (__iscsym(Data[position]) == false)
                        {
                            if (Char.IsWhiteSpace(Data[position]) == true)
                            {
                                while (position < Data.Length)
                                {
                                    if (Char.IsWhiteSpace(Data[position]) == false)
                                        break;
                                    position++;
                                }
                            }
                            return position;
                        }
                        position++;
                    }
                }
                else
                {
                    while (position < Data.Length)
                    {
                        if (__iscsym(Data[position]))
                            break;
                        position++;
                    }
                }
            }
            return position;
        }

		/// <summary>
		/// A position equal to Length is first pulled back onto the last character. On an
		/// identifier character it returns that identifier's start. Off one, it steps left past
		/// whitespace, and the post-decrement at 476 skips the first non-whitespace character
		/// found. It then walks back to the start of that word. For example, "ab cd ef" from 5
		/// gives 3. A walk that reaches index 0 returns 0.
		/// </summary>
		public int GetPrevWordPosition(int CurrentPosition)
		{
			if( CurrentPosition == Data.Length )
				CurrentPosition = Data.Length - 1;

			int Position = CurrentPosition;
			if(  Position > 0 )
			{
				if( __iscsym( Data[CurrentPosition] ) == true )
				{
					while( Position > 0 )
					{
						if( __iscsym( Data[Position] ) == false )
						{
							return Position + 1;
						}
						Position--;
					}
				}
				else
				{
					while( Position > 0 )
					{
						if( Char.IsWhiteSpace(Data[Position--]) == false )
						{
							while( Position > 0 )
							{
								if( __iscsym( Data[Position] ) == false )
									return Position + 1;
								Position--;
							}
						}
					}
				}
			}
			return Position;
		}

		/// <summary>
		/// Treats only whitespace as a word boundary. From a non-whitespace character it skips to
		/// the next whitespace and then past it, so "a.b  c" from 0 gives 5. From whitespace it
		/// skips to the next non-whitespace character.
		/// </summary>
		public int GetNextWordSimplePosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if( Position < Data.Length )
			{
				if( Char.IsWhiteSpace(this.Data[CurrentPosition]) == false )
				{
					while( Position < Data.Length )
					{
						if( Char.IsWhiteSpace(Data[Position]) == true )
						{
							while( Position < Data.Length )
							{
								if( Char.IsWhiteSpace(Data[Position]) == false )
									break;
								Position++;
							}
							return Position;
						}
						Position++;
					}
				}
                else
				{
					while( Position < Data.Length )
					{
						if( Char.IsWhiteSpace(Data[ Position ]) == false)
							break;
						Position++;
					}
				}
			}
			return Position;
		}

		/// <summary>
		/// Moves left the same way as GetPrevWordPosition, using identifier characters to find
		/// where the word begins.
		/// </summary>
		public int GetPrevWordSimplePosition(int CurrentPosition)
		{
			if( CurrentPosition == Data.Length )
				CurrentPosition = Data.Length - 1;

			int Position = CurrentPosition;
			if(  Position > 0 )
			{
				if( __iscsym( Data[CurrentPosition] ) == true )
				{
					while( Position > 0 )
					{
						char ch = Data[Position];
						if( __iscsym( ch ) == false )
						{
							return Position + 1;
						}
						Position--;
					}
				}
				else
				{
					while( Position > 0 )
					{
						if( Char.IsWhiteSpace(Data[Position--]) == false )
						{
							while( Position > 0 )
							{
								char ch = Data[Position];
								if( __iscsym( ch ) == false )
									return Position + 1;
								Position--;
							}
						}
					}
				}
			}
			return Position;
		}

		/// <summary>
		/// From a non-whitespace character it returns the index just after the nearest whitespace
		/// to the left, or 0, so "x a.b" from 4 gives 2. From whitespace it returns the index just
		/// after the nearest identifier character to the left, so "ab  " from 3 gives 2. A position
		/// of 0 or less comes back unchanged.
		/// </summary>
		public int GetSimplestWordStartPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if(  Position > 0 )
			{
				if( Char.IsWhiteSpace(Data[CurrentPosition]) == false )
				{
					while( Position >= 0 )
					{
						if( Char.IsWhiteSpace( Data[Position]) == true )
							break;
						Position--;
					}
					return Position + 1;
				}
				else
				{
					while( Position >= 0 )
					{
						if( __iscsym(Data[Position]) == true )
							break;
						Position--;
					}
					return Position + 1;					
				}
			}
			return Position;
		}

		/// <summary>
		/// From a non-whitespace character it returns the next whitespace index, or Length if there
		/// is none. From whitespace it returns the next non-whitespace index.
		/// </summary>
		public int GetSimplestWordEndPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if( Position < Data.Length )
			{
				if( Char.IsWhiteSpace(Data[CurrentPosition]) == false )
				{
					while( Position < Data.Length )
					{
						if( Char.IsWhiteSpace(Data[Position]) == true )
							return Position;
						Position++;
					}
				}
				else
				{
                    while (Position < Data.Length)
					{
						if( Char.IsWhiteSpace(Data[Position]) == false )
							break;
						Position++;
					}
				}
			}
			return Position;
		}

		/// <summary>
		/// On an identifier character it returns the start of that identifier, so "ab(cd" from 4
		/// gives 3. Otherwise it returns the index just after the nearest identifier character to
		/// the left, so "ab  (" from 4 gives 2.
		/// </summary>
		public int GetSimpleWordStartPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if(  Position > 0 )
			{
				if( __iscsym(Data[CurrentPosition]) == true )
				{
					while( Position >= 0 )
					{
						if( __iscsym( Data[Position]) == false )
							break;
						Position--;
					}
					return Position + 1;
				}
				else
				{
					while( Position >= 0 )
					{
						if( __iscsym(Data[Position]) == true )
							break;
						Position--;
					}
					return Position + 1;					
				}
			}
			return Position;
		}

		/// <summary>
		/// On an identifier character it returns the first index after the identifier, or Length,
		/// so "ab(cd" from 0 gives 2. Otherwise it skips only whitespace, so a '(' at the position
		/// returns that same position.
		/// </summary>
		public int GetSimpleWordEndPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if( Position < Data.Length )
			{
				if( __iscsym(Data[CurrentPosition]) == true )
				{
					while( Position < Data.Length )
					{
						if( __iscsym(Data[Position]) == false )
							return Position;
						Position++;
					}
				}
				else
				{
                    while (Position < Data.Length)
					{
						if( Char.IsWhiteSpace(Data[Position]) == false )
							break;
						Position++;
					}
				}
			}
			return Position;
		}

		/// <summary>
		/// Gives the same result as GetSimpleWordStartPosition for every input.
		/// </summary>
		public int GetWordStartPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if(  Position > 0 )
			{
				if( __iscsym(Data[CurrentPosition]) == true )
				{
					while( Position >= 0 )
					{
						if( __iscsym( Data[Position]) == false )
							break;
						Position--;
					}
					return Position + 1;
				}
				else
				{
					while( Position >= 0 )
					{
						if( __iscsym(Data[Position]) == true )
							break;
						Position--;
					}
					return Position + 1;					
				}
			}
			return Position;
		}

		/// <summary>
		/// Gives the same result as GetSimpleWordEndPosition for every input.
		/// </summary>
		public int GetWordEndPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if( Position < Data.Length )
			{
				if( __iscsym(Data[CurrentPosition]) == true )
				{
					while( Position < Data.Length )
					{
						if( __iscsym(Data[Position]) == false )
							return Position;
						Position++;
					}
				}
				else
				{
                    while (Position < Data.Length)
					{
						if( Char.IsWhiteSpace(Data[Position]) == false )
							break;
						Position++;
					}
				}
			}
			return Position;
		}

		/// <summary>
		/// The character at CurrentPosition picks the quote kind: '"', or otherwise the single
		/// quote. The scan starts one character to the left and stops at a quote of that kind that
		/// has no backslash before it. For example, in x = "ab" it goes from 7 to 4. If no such
		/// quote appears above index 0, it returns 0.
		/// </summary>
		public int GetStringStartPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if(  Position > 0 )
			{
				Position--;
				if( Data[CurrentPosition] == '"' )
				{
					for(; Position > 0 ; Position -- )
					{
						if( ( Data[Position] == '"' ) && ( ( Data[Position] != '"') || 
						( Data[Position-1] != '\\') ) )
						{
							break;
						}
					}
				}
                else
                {
                    while (Position > 0)
                    {
                        if ((Data[Position] == '\'') && ((Data[Position] != '\'') ||
                        (Data[Position - 1] != '\\')))
                        {
                            break;
                        }
                        Position--;
                    }                
                }
			}
			return Position;
		}

		/// <summary>
		/// Mirrors GetStringStartPosition to the right: from 4 in x = "ab" it returns 7. It returns
		/// Length when no closing quote is found.
		/// </summary>
		public int GetStringEndPosition(int CurrentPosition)
		{
			int Position = CurrentPosition;
			if( Position < Data.Length )
			{
				Position++;
				if( Data[CurrentPosition] == '"' )
				{
					for(; Position < Data.Length; Position ++ )
					{
						if( ( Data[Position] == '"' ) && ( ( Data[Position] != '"') || 
						( Data[Position-1] != '\\') ) )
						{
							break;
						}
					}
				}
                else
                {
                    while (Position < Data.Length)
                    {
                        if ((Data[Position] == '\'') && ((Data[Position] != '\'') ||
                        (Data[Position - 1] != '\\')))
                        {
                            break;
                        }
                        Position++;
                    }
                }
            }
			return Position;
		}

		/// <summary>
		/// Only the text is appended. This line keeps its own Flags, and the other line's flags are
		/// not merged in.
		/// </summary>
		internal void ConcatLine( Line Line )
		{
            Data.Append(Line.Data.ToString());
		}

		internal void InsertAt( int nIndex, char cChar )
		{
            Data.Insert(nIndex, cChar);
		}

		internal void InsertAt( int nIndex, string strChars )
		{
            Data.Insert(nIndex, strChars);
		}

		/// <summary>
		/// Overwrites in place without growing the line, so nIndex through nIndex+nCount-1 must
		/// already exist.
		/// </summary>
		internal void SetChar( int nIndex, char cChar, int nCount )
		{
			for( int i = nIndex; i < nIndex+nCount; i++ )
			{
				Data[i] = cChar;
			}
		}

		internal void SetAt( int nIndex, char cChar, byte nInfo, int nCount )
		{
			for( int i = nIndex; i < nIndex+nCount; i++ )
			{
				Data[i] = cChar;
			}
		}

		internal void Add( char cChar )
		{
            Data.Append(cChar);
		}

		internal void RemoveAt( int nIndex, int nCount )
		{
            Data.Remove(nIndex, nCount);
		}

		/// <summary>
		/// An nLength of -1 means the rest of the line, so "hello" with (2, -1) gives "llo".
		/// </summary>
		internal string ToString( int Offset, int nLength )
		{
			if( nLength == -1 )
			{
				nLength = Data.Length - Offset;
			}
            return Data.ToString(Offset, nLength);
		}

		internal string ToString( int Offset )
		{
			int Length = Data.Length - Offset;
            return Data.ToString(Offset, Length);
		}

		public override string ToString()
		{
			return Data.ToString();
		}

        /// <summary>
        /// The search includes nOffset itself. It returns -1 when nothing matches, and an nOffset
        /// at or past Length also gives -1.
        /// </summary>
        public int FindChar(char c, int nOffset)
        {
            while (nOffset < Data.Length)
            {
                if (Data[nOffset] == c)
                {
                    return nOffset;
                }
                nOffset ++;
            }
            return -1;
        }			

        /// <summary>
        /// The search includes nOffset itself, so nOffset must be below Length. The scan runs down
        /// to index 0.
        /// </summary>
        public int ReverseFindChar(char c, int nOffset)
        {
            while (nOffset >= 0)
            {
                if (Data[nOffset] == c)
                {
                    return nOffset;
                }
                nOffset--;
            }
            return -1;
        }			

        /// <summary>
        /// For example, on "a=b=c" with regex "=" and nOffset 2, the match in "b=c" sits at index
        /// 1. The method returns 3, with nOffset 4 and MatchLength 1.
        /// </summary>
        public int FindText(Regex regex, ref int nOffset, ref int MatchLength)
        {
            // Only the text from nOffset onward is matched; the returned index counts from the
            // start of the line.
            int Start = nOffset;
            Match m = regex.Match(ToString(nOffset));

            if( null != m )
            {
                if( m.Success == true )
                {
                    // nOffset moves to the end of the match.
                    nOffset = Start + m.Index + m.Length;
                    MatchLength = m.Length;
                    return Start + m.Index;
                }
            }
            // Putting nOffset at the line end on failure ends a caller's search loop.
            nOffset = Data.Length;
            return -1;
        }			

		/// <summary>
		/// Searches the text from nOffset onward. Case-insensitive mode lowercases both the text
		/// and the search string. On any hit, nOffset moves past the hit even when the whole-word
		/// test then fails, so a caller can keep searching. For example, "cat catalog" searched for
		/// "cat" as a whole word from 4 finds index 4 and moves nOffset to 7. It then returns -1,
		/// because 'a' follows the hit.
		/// </summary>
		public int FindText( string str, ref int nOffset, bool Matchcase, bool Wholeword )
		{
			int FindLength = str.Length;
			int Index;
            String _data = Data.ToString(nOffset, Data.Length - nOffset);

			if( Matchcase == true )
			{
				Index = _data.IndexOf(str);
			}
			else
			{
				_data = _data.ToLower();

				String _str = string.Copy(str);
				_str = _str.ToLower();
				Index = _data.IndexOf(_str);
			}
			
			if( Index != -1 )
			{
				int iText = Index + nOffset;
				nOffset = iText + FindLength;

				if( Wholeword == true )
				{
					if( ( ( iText == 0 ) || ( __iscsym( Data[iText-1] ) == false ) ) &&
                        ((iText + FindLength == Data.Length) || ( __iscsym( Data[iText + FindLength] ) == false )))
					{
						return iText;
					}
				}
				else
				{
					return iText;
				}
			}
			else
			{
				nOffset = Data.Length;
			}

			return -1;
		}			

		/// <summary>
		/// Returns the first index at or after nOffset whose character appears in str. nOffset
		/// changes only on failure, when it is set to Length.
		/// </summary>
		public int FindAnyCharOfString( ref int nOffset, string str )
		{
			for( int Offset = nOffset;  Offset < Data.Length; Offset++)
			{
				if( str.IndexOf(Data[Offset]) != -1 )
					return Offset;
			}
			nOffset = Data.Length;
			return -1;
		}

		/// <summary>
		/// Scans down from nOffset to 0, which needs nOffset below Length. On failure, nOffset
		/// becomes -1.
		/// </summary>
		public int FindAnyCharOfStringReverse( ref int nOffset, string str )
		{
			for( int Offset = nOffset;  Offset >= 0; Offset--)
			{
				if( str.IndexOf(Data[Offset]) != -1 )
					return Offset;
			}
			nOffset = -1;
			return -1;
		}

		/// <summary>
		/// The setter clears the bit with the mask 0xFF - 0x01 = 0xFE, so the other flag bits stay
		/// as they are.
		/// </summary>
		public bool IsBookmark
		{
			get
			{
				return (((Flags) & Line_FLG_IS_BOOKMARK) != 0);
			}
			set
			{
				if( value == false )
				{
					Flags &= (0xFF - Line_FLG_IS_BOOKMARK );
				}
				else
				{
					Flags |= Line_FLG_IS_BOOKMARK;
				}
			}
		}

		/// <summary>
		/// Flips the bookmark bit and returns its new state.
		/// </summary>
		public bool ToggleBookmark()
		{
			if( IsBookmark == false )
				Flags |= Line_FLG_IS_BOOKMARK;
			else
				Flags &= (0xFF - Line_FLG_IS_BOOKMARK);
			return IsBookmark;
		}

	}
	#endregion
	
}
