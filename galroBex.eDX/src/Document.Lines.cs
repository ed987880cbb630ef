namespace galroBex.eDX
{
	using System;
	using System.Drawing;

	internal partial class Document
	{
		#region Line changes
		/// <summary>
		/// Inserts Line at index nLine. Undo deletes it again; the item keeps its text for Redo.
		/// </summary>
		internal void InsertLine(int nLine, Line Line, bool bNoUndo)
		{
			try
			{
				if(!bNoUndo)
				{
					TextActionItem pItemAction = new TextActionItem(ActionType.InsertLine);
					pItemAction.m_pointStart = new Point(0, nLine);
					pItemAction.m_UserData.str = Line.ToString();
					PushUndoItem(pItemAction);
					Modify++;
				}

				Lines.Insert(nLine, Line);
				OnUpdate(new UpdateEventArgs(UpdateHint.Invalidate));
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Removes the line at index nLine. Undo inserts its saved text at the same index.
		/// </summary>
		internal void DeleteLine(int nLine, bool bNoUndo)
		{
			try
			{
				if(!bNoUndo)
				{
					TextActionItem pItemAction = new TextActionItem(ActionType.DeleteLine);
					pItemAction.m_pointStart = new Point(0, nLine);
					pItemAction.m_UserData.str = Lines[nLine].ToString();
					PushUndoItem(pItemAction);
					Modify++;
				}

				Lines.RemoveAt(nLine);
				OnUpdate(new UpdateEventArgs(UpdateHint.CheckSelection));
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Splits the line at point: the text from point.X on moves to a new line below. The item
		/// holds the moved text, and its range covers it on the old line.
		/// </summary>
		internal void TruncateIntoNewLine(Point point, bool bNoUndo)
		{
			try
			{
				Line pLine = Lines[point.Y];
				string str = pLine.ToString(point.X);
				if(!bNoUndo)
				{
					TextActionItem pItemAction = new TextActionItem(ActionType.TruncateIntoNewLine);
					pItemAction.m_pointStart = point;
					pItemAction.m_pointEnd = new Point(point.X + str.Length, point.Y);
					pItemAction.m_UserData.str = str;
					PushUndoItem(pItemAction);
					Modify++;
				}

				pLine.SetSize(point.X);
				Lines.Insert(point.Y + 1, new Line(str));
				OnUpdate(new UpdateEventArgs(UpdateHint.Invalidate));
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}

		/// <summary>
		/// Joins the line below nLine onto its end. The item holds the joined text, and its range
		/// covers it on the joined line.
		/// </summary>
		internal void ConcatenateSuccessingLine(int nLine, bool bNoUndo)
		{
			try
			{
				Line pLine = Lines[nLine];
				Line pNext = Lines[nLine + 1];
				if(!bNoUndo)
				{
					TextActionItem pItemAction = new TextActionItem(ActionType.ConcatenateSuccessingLine);
					pItemAction.m_pointStart = new Point(pLine.Length, nLine);
					pItemAction.m_pointEnd = new Point(pLine.Length + pNext.Length, nLine);
					pItemAction.m_UserData.str = pNext.ToString();
					PushUndoItem(pItemAction);
					Modify++;
				}

				pLine.ConcatLine(pNext);
				Lines.RemoveAt(nLine + 1);
				OnUpdate(new UpdateEventArgs(UpdateHint.Invalidate));
				SetModifiedFlag(true);
			}
			catch(OutOfMemoryException)
			{
			}
		}
		#endregion
	}
}
