/*
 * Adds one or more sequences to the end of a given sequence list as an undoable command, using the
 * snapshots kept by Command. The first Execute appends and records the task's state before and
 * after, a repeated Execute restores the after-state, and Undo restores the before-state.
 */
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl
{
    internal class AddSequenceCommand : Command
    {
        ListWithEvents<AbstractSequence> _parentSequences;
        /// <summary>
        /// Own copy of the sequences to add, so later changes to the caller's list do not alter
        /// what this command appends.
        /// </summary>
        List<AbstractSequence> _sequences = new List<AbstractSequence>();

        public AddSequenceCommand(SequenceTask task, ListWithEvents<AbstractSequence> parentSequences, AbstractSequence sequence)
            :base(task)
        {
            _parentSequences = parentSequences;
            _sequences.Add(sequence);
        }

        public AddSequenceCommand(SequenceTask task, ListWithEvents<AbstractSequence> parentSequences, List<AbstractSequence> sequences)
            : base(task)
        {
            _parentSequences = parentSequences;
            _sequences.AddRange(sequences);
        }

        public override void Execute()
        {
            if (!StatePersisted)
            {
                RememberStateBefore();
                _parentSequences.AddRange(_sequences);
                RememberStateAfter();
            }
            else
            {
                LoadStateAfter();
            }
            
        }

        public override void Undo()
        {
            LoadStateBefore();
        }
    }
}
