/*
 * Sets one of a time window indicator's two X positions as an undoable command. Execute stores the
 * previous value of the chosen position and Undo writes it back. MergeWith folds consecutive sets
 * of the same position on the same indicator into one command.
 */
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class TimeWindowSetCommand : Command
    {
        /// <summary>
        /// Only 1 selects XPos1; 0, 2 or any other value selects XPos2.
        /// </summary>
        private readonly int _index;
        private readonly double _newPosition;
        private double _previousPosition;
        private readonly TimeWindowIndicator _timeWindowIndicator;

        public TimeWindowSetCommand(TimeWindowIndicator tw, int ix, double newPosition)
        {
            _timeWindowIndicator = tw;
            _index = ix;
            _newPosition = newPosition;
        }

        public override void Execute()
        {
            // The old value is read before the write. For example, if XPos1 is 3.0 and is set to
            // 5.0, 3.0 is stored.
            _previousPosition = _index == 1 ? _timeWindowIndicator.XPos1.Value : _timeWindowIndicator.XPos2.Value;
            if (_index == 1)
            {
                _timeWindowIndicator.XPos1.Value = _newPosition;
            }
            else
            {
                _timeWindowIndicator.XPos2.Value = _newPosition;
            }
        }

        public override void Undo()
        {
            if (_index == 1)
            {
                _timeWindowIndicator.XPos1.Value = _previousPosition;
            }
            else
            {
                _timeWindowIndicator.XPos2.Value = _previousPosition;
            }
        }

        /// <summary>
        /// Returns null for a different command type, indicator or index, so those changes stay
        /// separate undo steps.
        /// </summary>
        public override ICommand MergeWith(ICommand previousCommand)
        {
            TimeWindowSetCommand prev = previousCommand as TimeWindowSetCommand;

            if (prev == null)
            {
                return null;
            }
            if (this._timeWindowIndicator != prev._timeWindowIndicator)
            {
                return null;
            }
            // XPos1 and XPos2 changes are kept apart because a command stores only one previous
            // position.
            if (this._index != prev._index)
            {
                return null;
            }
            TimeWindowSetCommand merged = new TimeWindowSetCommand(this._timeWindowIndicator, this._index, this._newPosition);
            // For sets 3.0 to 5.0 and then 5.0 to 7.0, the merged command targets 7.0 and its Undo
            // restores 3.0.
            merged._previousPosition = prev._previousPosition;
            return merged;
        }
    }
}
