/*
 * Undoable command that places a sequence at a given index in a target list, optionally taking it
 * out of its current owner first. The change happens between the before and after snapshots kept
 * by Command.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl
{
    internal class InsertSequenceCommand : Command
    {
        ListWithEvents<AbstractSequence> _insertSequences;
        AbstractSequence _sequence;
        bool _removeSequence;
        int _insertIndex = -1;

        public InsertSequenceCommand(SequenceTask task, ListWithEvents<AbstractSequence> insertSequences, AbstractSequence sequence, int insertIndex, bool removeSequence)
            :base(task)
        {
            _insertSequences = insertSequences;
            _sequence = sequence;
            _insertIndex = insertIndex;
            _removeSequence = removeSequence;
        }

        public override void Execute()
        {
            if (!StatePersisted)
            {
                RememberStateBefore();
                // The current owner is the task's top-level list when Parent is null, otherwise
                // the parent's Children. Removal comes before insertion, so within one list the
                // index refers to the shortened list: in [A, B, C], moving A to index 2 gives [B,
                // C, A].
                if (_removeSequence)
                {
                    if (_sequence.Parent == null)
                    {
                        Task.Sequences.Remove(_sequence);
                    }
                    else
                    {
                        _sequence.Parent.Children.Remove(_sequence);
                    }          
                }
                _insertSequences.Insert(_insertIndex, _sequence);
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
