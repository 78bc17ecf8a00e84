/*
 * Carries the selection that changed and whether its start stayed put, as Selection reports when
 * raising SelectionChanged.
 */
using System;

namespace Solrilor.TextEditor
{
	public class SelectionArgs : EventArgs
	{
		private Selection _selection;
		private bool _forward;

		public SelectionArgs(Selection selection, bool forward)
		{
			_selection = selection;
			_forward = forward;
		}

		public Selection Selection
		{
			get { return _selection; }
		}

		public bool Forward
		{
			get { return _forward; }
		}
	}
}
