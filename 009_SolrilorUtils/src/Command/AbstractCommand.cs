namespace Solrilor.Utils.Command
{
    /// <summary>
    /// Base of the product's commands; derived classes implement the action and its undo.
    /// </summary>
    public abstract class AbstractCommand : ICommand
    {
        private CommandStack _stack;

        public virtual CommandStack Stack
        {
            get { return _stack; }
            set { _stack = value; }
        }

        public virtual bool CanExecute { get; set; }

        public abstract void CanExecuteChanged();

        public abstract void Execute();

        public abstract void Undo();

        public abstract ICommand MergeWith(ICommand previousCommand);

        public abstract void Dispose();
    }
}
