using System;

namespace Solrilor.Utils.Command
{
    /// <summary>
    /// An undoable action, executed through a CommandStack.
    /// </summary>
    public interface ICommand : IDisposable
    {
        /// <summary>
        /// The stack that executed the command; set by CommandStack.ExecuteCommand.
        /// </summary>
        CommandStack Stack { get; set; }

        bool CanExecute { get; set; }

        /// <summary>
        /// Called when CanExecute may have changed.
        /// </summary>
        void CanExecuteChanged();

        void Execute();

        void Undo();

        /// <summary>
        /// Combines this command with the previous one on the stack, e.g. two moves of the same
        /// element into one move. Returns the combined command, or null when they do not merge.
        /// </summary>
        ICommand MergeWith(ICommand previousCommand);
    }
}
