using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.Utils.Command
{
    /// <summary>
    /// Executes commands and keeps them for undo and redo. A command executed right after another
    /// is offered to merge with it (ICommand.MergeWith), e.g. the steps of one drag become one
    /// undo step; BreakMerging ends such a run.
    /// </summary>
    public class CommandStack : IDisposable
    {
        private readonly ListWithEvents<ICommand> _history = new ListWithEvents<ICommand>();
        private readonly List<ICommand> _redo = new List<ICommand>();
        private bool _mergeBroken = true;

        /// <summary>
        /// Executed commands, the last one at the end.
        /// </summary>
        public ListWithEvents<ICommand> History
        {
            get { return _history; }
        }

        /// <summary>
        /// While true, commands are executed but not recorded.
        /// </summary>
        public bool SuspendStack { get; set; }

        public bool CanUndo
        {
            get { return _history.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redo.Count > 0; }
        }

        /// <summary>
        /// Raised when CanUndo or CanRedo may have changed.
        /// </summary>
        public event EventHandler CanUndoRedoChanged;

        private void RaiseCanUndoRedoChanged()
        {
            CanUndoRedoChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Executes the command and records it, merged with the previous command where that
        /// command accepts it. Recording a command drops the commands that could be redone.
        /// </summary>
        public void ExecuteCommand(ICommand command)
        {
            command.Stack = this;
            command.Execute();
            if (SuspendStack)
                return;

            ICommand merged = null;
            if (!_mergeBroken && _history.Count > 0)
                merged = command.MergeWith(_history[_history.Count - 1]);

            if (merged != null)
            {
                merged.Stack = this;
                _history[_history.Count - 1] = merged;
            }
            else
            {
                _history.Add(command);
            }
            _mergeBroken = false;

            foreach (ICommand redo in _redo)
                redo.Dispose();
            _redo.Clear();
            RaiseCanUndoRedoChanged();
        }

        /// <summary>
        /// The next command is recorded on its own instead of merging with the last one.
        /// </summary>
        public void BreakMerging()
        {
            _mergeBroken = true;
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            ICommand command = _history[_history.Count - 1];
            _history.RemoveAt(_history.Count - 1);
            command.Undo();
            _redo.Add(command);
            _mergeBroken = true;
            RaiseCanUndoRedoChanged();
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            ICommand command = _redo[_redo.Count - 1];
            _redo.RemoveAt(_redo.Count - 1);
            command.Execute();
            _history.Add(command);
            _mergeBroken = true;
            RaiseCanUndoRedoChanged();
        }

        /// <summary>
        /// Disposes every recorded command and empties the stack.
        /// </summary>
        public void Dispose()
        {
            foreach (ICommand command in _history)
                command.Dispose();
            foreach (ICommand command in _redo)
                command.Dispose();
            _history.Clear();
            _redo.Clear();
            RaiseCanUndoRedoChanged();
        }
    }
}
