/*
 * Wraps an AbstractSequence as a list box entry, passing it to the base item while keeping its own
 * reference, and shows the sequence's Name as its text.
 */
using Solrilor.Controls;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class SequenceListBoxItem : ListBoxItem 
    {
        private AbstractSequence _sequence;
        private ListBoxWithGroups _listBox;

        public SequenceListBoxItem(AbstractSequence item, ListBoxWithGroups listBox)
            : base(item)
        {
            _sequence = item;
            _listBox = listBox;
        }

        public AbstractSequence Sequence
        {
            get
            {
                return _sequence;
            }
            set
            {
                _sequence = value;
            }
        }

        /// <summary>
        /// Reads Sequence on each call, so the text follows the setter.
        /// </summary>
        public override string ToString()
        {
            return Sequence.Name;
        }
    }
}
