/*
 * Base class for a list row, holding two independent states: a three-valued CheckedState and a
 * boolean IsSelected. Each raises its own event only when the value actually changes, so setting
 * the same value again raises nothing.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.Controls
{
	[Serializable]
	public abstract class CheckedItem
	{
		private CheckState _checkState;

		public event EventHandler CheckedChanged;

		private void RaiseCheckedRangeEvent()
		{
			CheckedChanged?.Invoke(this, EventArgs.Empty);
		}

		public virtual CheckState CheckedState
		{
			get
			{
				return _checkState;
			}
			set
			{
                if (_checkState == value)
                    return;
				_checkState = value;
				RaiseCheckedRangeEvent();
			}
		}

		public event EventHandler SelectionChanged;

		private void RaiseSelectionChangedEvent()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		bool _isSelected = false;

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
                if (_isSelected == value)
                    return;
				_isSelected = value;
				RaiseSelectionChangedEvent();
			}
		}

        /// <summary>
        /// Copy puts this text on the clipboard, one line per selected item; by default it is
        /// ToString, so override it to emit columns.
        /// </summary>
        public virtual string ToTabSeparatedString()
        {
            return ToString();
        }
	}
}
