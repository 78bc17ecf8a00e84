using System;
using System.ComponentModel;

namespace Solrilor.Utils.Command
{
    /// <summary>
    /// A command that runs a delegate, e.g. a button of a view model. It cannot be undone and does
    /// not merge. CanExecuteChanged raises PropertyChanged for CanExecute, so that a control bound
    /// to it (e.g. a button's Enabled) reads it again.
    /// </summary>
    public class RelayCommand : AbstractCommand, INotifyPropertyChanged
    {
        private Action _execute;
        private Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// The result of the canExecute delegate; true without one. Setting it replaces the
        /// delegate by the fixed value.
        /// </summary>
        public override bool CanExecute
        {
            get { return _canExecute == null || _canExecute(); }
            set { _canExecute = () => value; }
        }

        public void ChangeExecute(Action execute)
        {
            _execute = execute;
        }

        public void ChangeCanExecute(Func<bool> canExecute)
        {
            _canExecute = canExecute;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override void CanExecuteChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanExecute)));
        }

        /// <summary>
        /// Runs the delegate when CanExecute allows it.
        /// </summary>
        public override void Execute()
        {
            if (_execute != null && CanExecute)
                _execute();
        }

        public override void Undo()
        {
        }

        public override ICommand MergeWith(ICommand previousCommand)
        {
            return null;
        }

        public override void Dispose()
        {
            _execute = null;
            _canExecute = null;
        }
    }
}
