using System;

namespace galroBex.eDX
{
	/// <summary>
	/// Node of the parse tree, holding the text category and the child nodes keyed by character.
	/// </summary>
	internal class ParseNode {
		public TextCategory Type;
		public Char2ParseInfoMap Childs;

		/// <summary>
		/// Each node owns its own child map, created empty here.
		/// </summary>
		public ParseNode(TextCategory Type, bool IgnoreCase) {
			this.Type = Type;
			Childs = new Char2ParseInfoMap(IgnoreCase);
		}
	}
}
