/*
 * Undoable move of a VerticalCursor: Execute records the current position before setting the new
 * one, and Undo restores it.
 */
using Solrilor.Utils.Command;
using Solrilor.SignalProcessing;

namespace Solrilor.Plots
{
	public class CursorSetCommand : Command
	{
		readonly VerticalCursor _cursor;
		readonly double _newPosition;
		double _prevPosition;

		public CursorSetCommand(VerticalCursor cursor, double newPosition)
		{
			_cursor = cursor;
			_newPosition = newPosition;
		}

		public override void Execute()
		{
			_prevPosition = _cursor.GetPosition();
			_cursor.SetPosition(_newPosition);
		}

		public override void Undo()
		{
			_cursor.SetPosition(_prevPosition);
		}

		/// <summary>
		/// Merging with an earlier move of the same cursor keeps the earliest saved position, so
		/// moves from 1 to 2 and then 2 to 3 become one command whose Undo returns to 1. Other
		/// cursors or command types give null.
		/// </summary>
		public override ICommand MergeWith(ICommand previousCommand)
		{
			CursorSetCommand cmd = previousCommand as CursorSetCommand;
			if (cmd == null)
			{ return null; }
			if (_cursor != cmd._cursor)
			{ return null; }

			CursorSetCommand merged = new CursorSetCommand(_cursor, _newPosition);
			merged._prevPosition = cmd._prevPosition;

			return merged;
		}
	}
}
