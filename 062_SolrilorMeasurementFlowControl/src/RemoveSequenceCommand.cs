/*
 * Undoable command that removes one or more sequences from wherever each sits in the task's tree.
 * It uses the before and after snapshots kept by Command, so Undo restores them all at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl
{
    internal class RemoveSequenceCommand : Command
    {
        /// <summary>
        /// Own copy of the sequences, so removing them from the tree does not change the list being
        /// iterated.
        /// </summary>
        List<AbstractSequence> _sequences = new List<AbstractSequence>();

        public RemoveSequenceCommand(SequenceTask task, AbstractSequence sequence)
            : base(task)
        {
            _sequences.Add(sequence);
        }

        public RemoveSequenceCommand(SequenceTask task, IEnumerable<AbstractSequence> sequences)
            : base(task)
        {
            _sequences.AddRange(sequences);
        }

        public override void Execute()
        {
            if (!StatePersisted)
            {
                RememberStateBefore();
                for (int i = 0; i < _sequences.Count; i++)
                {
                    var seq = _sequences[i];
                    // A sequence with no parent is taken from the task's top-level list; any other
                    // is taken from its parent's Children.
                    if (seq.Parent == null)
                    {
                        Task.Sequences.Remove(seq);
                    }
                    else
                    {
                        seq.Parent.Children.Remove(seq);
                    }
                }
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
