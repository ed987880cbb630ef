using System;
using System.Collections;

namespace galroBex.eDX
{
	/// <summary>
	/// This class is used to map from char values to ParseNode's.
	/// </summary>
	internal class Char2ParseInfoMap : Hashtable
	{
		/// <summary>
		/// Lookup lowercases the key only when this is set, so keys must then be stored lowercase
		/// to be found.
		/// </summary>
		private bool IgnoreCase;

		internal Char2ParseInfoMap(bool IgnoreCase)
		{
			this.IgnoreCase = IgnoreCase;
		}

		internal bool Lookup(char key, out ParseNode Value)
		{
			if (IgnoreCase)
				key = Char.ToLower(key);
			
			// The key is boxed as a char, so entries stored under other types never match.
			if (!base.Contains(key))
			{
				Value = null;
				return false;
			}
			Value = (ParseNode)base[key];
			return true;
		}
	}
}
