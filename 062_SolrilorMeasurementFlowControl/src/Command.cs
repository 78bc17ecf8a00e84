/*
 * Base class for the undoable edits of a task's sequence tree. Subclasses call
 * RememberStateBefore, change the sequences, then call RememberStateAfter; both snapshots are XML
 * copies of the whole task's Sequences. After that StatePersisted is true, so a later Execute
 * (redo) calls LoadStateAfter and Undo calls LoadStateBefore. Each hands the saved snapshot to
 * SetXmlSequence instead of replaying the change.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Command;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;

namespace Solrilor.MeasurementFlowControl
{
    internal class Command : AbstractCommand
    {
        List<XmlSequence> _stateBefore;
        List<XmlSequence> _stateAfter;
        SequenceTask _task;
        bool _statePersisted;

        public Command(SequenceTask task)
        {
            _task = task;
        }

        public SequenceTask Task
        {
            get { return _task; }
            private set { _task = value; }
        }

        public override bool CanExecute { get; set; }

        public bool StatePersisted
        {
            get { return _statePersisted; }
            private set { _statePersisted = value; }
        }

        public override void CanExecuteChanged()
        {
            
        }

        public override void Execute()
        {
        }

        public override void Undo()
        {
        }

        /// <summary>
        /// Returns no merged command for any input.
        /// </summary>
        public override ICommand MergeWith(ICommand command)
        {
            return null;
        }

        public override void Dispose()
        {
            
        }

        protected void RememberStateBefore()
        {
            StatePersisted = true;
            _stateBefore = XmlHelper.GetXmlSequences(_task.Sequences);
        }

        protected void RememberStateAfter()
        {
            StatePersisted = true;
            _stateAfter = XmlHelper.GetXmlSequences(_task.Sequences);
        }

        /// <summary>
        /// Needs RememberStateBefore to have run, since _stateBefore stays null until then.
        /// </summary>
        protected void LoadStateBefore()
        {
            _task.SetXmlSequence(_stateBefore);
        }

        protected void LoadStateAfter()
        {
            _task.SetXmlSequence(_stateAfter);
        }
    }
}
