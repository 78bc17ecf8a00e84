/*
 * Holds a board configuration: a hardware description, an input count, free-form string parameters
 * and a list of BoardLink entries, each covering an inclusive range of inputs. Changes to that
 * list are passed on to subscribers of BoardLinkChanged through a handler that is attached when
 * the list is assigned. Lookups scan the list for the link whose range holds an input index, or
 * for the first link that starts after it. InputRangeSorter orders links by StartInput and is
 * given to the list as its sorter.
 */
using System.Collections.Generic;
using Solrilor.Utils;
using System.Collections;
using System;
using Solrilor.Utils.Collections;

namespace Solrilor.VirtualSystem.Interfaces
{
    /// <summary>
    /// The BoordConfig class is used to store the configuration of the hardware board.
    /// </summary>
    public class BoardConfig
    {
        private string _hardwareDescription;
        private ListWithEvents<BoardLink> _boardLinks;
        /// <summary>
        /// Defaults to 4 until set; nothing in this class keeps it in step with the links' own
        /// NrOfInputs values.
        /// </summary>
        private int _nrOfInputs = 4;

        public BoardConfig()
        {
            Parameters = new Dictionary<string, string>();
            // Goes through the private setter so the change handler is attached, and the setter
            // wraps this list again with an InputRangeSorter.
            BoardLinks = new ListWithEvents<BoardLink>();
        }

        /// <summary>
        /// The hardware description of the hardware board.
        /// </summary>
        public string HardwareDescription
        {
            get { return _hardwareDescription; }
            set
            {
                _hardwareDescription = value;
            }
        }

        /// <summary>
        /// The hardware description of the hardware board, with the string "_Demo" added to the HardwareDescription
        /// property.
        /// </summary>
        public string DemoHardwareDescription
        {
            // For example a description "X" gives "X_Demo", and a null description gives "_Demo".
            get { return string.Format("{0}_Demo", HardwareDescription); }
        }

        /// <summary>
        /// The number of inputs of the physical board this BoardConfig instance targets.
        /// </summary>
        public int NrOfInputs
        {
            get { return _nrOfInputs; }
            set { _nrOfInputs = value; }
        }

        /// <summary>
        /// Created empty by the constructor, but the public setter lets callers replace it,
        /// including with null.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }


        /// <summary>
        /// A list of all physical boards configured for monitoring, their inputs etc.
        /// </summary>
        public ListWithEvents<BoardLink> BoardLinks
        {
            get { return _boardLinks; }
            private set 
            {
                // Detaches from the previous list first, so a replaced list stops forwarding its
                // changes to BoardLinkChanged.
                if (_boardLinks != null)
                    _boardLinks.SuspendableListChanged -= _boardLinks_ListChanged;                

                // Stores a new ListWithEvents built from value with an InputRangeSorter, not the
                // passed instance itself.
                _boardLinks = 
                    new ListWithEvents<BoardLink>(value, new InputRangeSorter());

                if (_boardLinks != null)
                {
                    _boardLinks.Sorter = new InputRangeSorter();
                    _boardLinks.SuspendableListChanged += _boardLinks_ListChanged;
                }
            }
        }

        public event EventHandler<ListChangedEventArgs<BoardLink>> BoardLinkChanged;
        
        private void _boardLinks_ListChanged(object sender, ListChangedEventArgs<BoardLink> e)
        {
            RaiseBoardLinkChangedEvent(e);
        }

        protected void RaiseBoardLinkChangedEvent(ListChangedEventArgs<BoardLink> e)
        {
            if (BoardLinkChanged != null)
                BoardLinkChanged(this, e);
        }

        public BoardLink GetBoardLink(int inputIdx)
        {
            // Returns the first link in list order whose inclusive range StartInput..EndInput
            // holds inputIdx, or null if none does; with links covering 0-3 and 4-7, inputIdx 5
            // returns the second.
            for (int i = 0; i < _boardLinks.Count; i++)
            {
                if (_boardLinks[i].ContaintInput(inputIdx))
                    return _boardLinks[i];
            }
            return null;
        }

        public BoardLink GetNextBoardLink(int inputIdx)
        {
            BoardLink nextLink = null;

            for (int i = 0; i < _boardLinks.Count; i++)
            {
                BoardLink link = _boardLinks[i];
                
                // Links that start at or before inputIdx are skipped, and the loop stops at the
                // first remaining link in list order; with links starting at 0, 4 and 8 and
                // inputIdx 5 the result is the link at 8, and null when no link starts above
                // inputIdx.
                if (inputIdx >= link.StartInput) 
                    continue;
                 
                if ((nextLink == null) || (link.StartInput < nextLink.StartInput))
                {
                    nextLink = link;
                    break;
                }
            }

            return nextLink;
        }


    }

    public class InputRangeSorter : IComparer<BoardLink>
    {
        public int Compare(BoardLink x, BoardLink y)
        {
            // Orders links by StartInput in ascending order; two links with the same StartInput
            // compare as equal.
            return x.StartInput.CompareTo(y.StartInput);
        }
    }

}
