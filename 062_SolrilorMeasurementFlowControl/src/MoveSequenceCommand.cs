/*
 * Undoable command whose Execute takes a sequence out of the given parent list between the before
 * and after snapshots kept by Command. Redo reloads the after-state, and Undo reloads the
 * before-state, which puts the sequence back where it was.
 */
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl
{
    internal class MoveSequenceCommand : Command
    {
        ListWithEvents<AbstractSequence> _parentSequences;
        AbstractSequence _sequence;

        public MoveSequenceCommand(SequenceTask task, ListWithEvents<AbstractSequence> parentSequences, AbstractSequence sequence)
            : base(task)
        {
            _parentSequences = parentSequences;
            _sequence = sequence;
        }

        public override void Execute()
        {
            if (!StatePersisted)
            {
                RememberStateBefore();
                _parentSequences.Remove(_sequence);
                RememberStateAfter();
            }
            else
                LoadStateAfter();
        }

        public override void Undo()
        {
            LoadStateBefore();
        }
    }
}
