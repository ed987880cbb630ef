/*
 * Typed TextActionItem stack; Pop returns null when empty, whereas Peek throws.
 */
using System;
using System.Collections;

namespace galroBex.eDX
{
	internal class TextActionStack : Stack
	{
		public void Push(TextActionItem Item)
		{
			base.Push(Item);
		}
		
		public TextActionItem Pop()
		{
			if (base.Count == 0)
				return null;
			return (TextActionItem)base.Pop();
		}

		public TextActionItem Peek()
		{
			return (TextActionItem)base.Peek();
		}

		public TextActionItem this[int Index]
		{
			get
			{
				// ToArray lists the top first, so index 0 is the most recent push.
				return (TextActionItem)base.ToArray()[Index];
			}
		}
	}
}
