/*
 * Undoable command that empties the task's top-level sequence list, using the before and after
 * snapshots from Command. Undo brings back everything that was removed, and a repeated Execute
 * restores the emptied state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Command;

namespace Solrilor.MeasurementFlowControl
{
    internal class ClearSequencesCommand : Command
    {
        ListWithEvents<AbstractSequence> _sequences = new ListWithEvents<AbstractSequence>();

        public ClearSequencesCommand(SequenceTask task, ListWithEvents<AbstractSequence> sequences)
            : base(task)
        {
            _sequences.AddRange(sequences);
        }

        public override void Execute()
        {
            if (!StatePersisted)
            {
                RememberStateBefore();
                Task.Sequences.Clear();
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
