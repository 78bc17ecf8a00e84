/*
 * Immutable description of an input channel, addressed by device, board and input, with an
 * optional block or identifier. The three constructors differ in which optional parts they fill.
 * Only the calculation type can change after construction.
 */
using Solrilor.FormulaEditor;
using Solrilor.DataSources;
using Solrilor.Mathematic;
using System;

namespace Solrilor.FormulaEditor {
    public class ChannelInfo : MarshalByRefObject, IChannelInfo {
        private readonly int _device;
        private readonly char _board;
        private readonly int _input;
        private readonly int? _block;
        private readonly string _identifier;
     
        private readonly bool _showBlockLength;
        private readonly bool _showSampleFrequency;
        private readonly long _nrOfBlocks;
        private CalculationType _calculationType; // Until now, the calculation type is valid only in the file!

        public ChannelInfo(int device, char board, int input, int? block, long NrOfBlocks) {
            _device = device;
            // Upper-cased with the invariant culture, so 'b' and 'B' give the same board.
            _board = char.ToUpperInvariant(board);
            _input = input;
            _block = block;
            _nrOfBlocks = NrOfBlocks;
            // Every constructor passes through here, so the calculation type always starts as
            // Primary.
            _calculationType = CalculationType.Primary;

        }
     
        /// <summary>
        /// Chains with block 0 and then replaces it with null, so identifier channels always report
        /// a null Block.
        /// </summary>
        public ChannelInfo(int device, char board, int input, string identifier, long NrOfBlocks)
            : this(device, board, input, 0, NrOfBlocks) {
            _identifier = identifier;
            _block = null; 
            
        }

        /// <summary>
        /// Block stays 0 here. The two flags are set only by this constructor and are false
        /// otherwise.
        /// </summary>
        public ChannelInfo(int device, char board, int input, bool ShowBlockLength, bool ShowSampleFrequency, long NrOfBlocks) :
            this(device, board, input, 0, NrOfBlocks) {

            _showBlockLength = ShowBlockLength;
            _showSampleFrequency = ShowSampleFrequency;
        }

        public int Device {
            get { return _device; }
        }
        public char Board {
            get { return _board; }
        }
        public int Input {
            get { return _input; }
        }
        public int? Block {
            get { return _block; }
        }
        public string Identifier {
            get { return _identifier; }
        }

        // Only for hardware devices
        public bool ShowBlockLength {
            get { return _showBlockLength; }
        }
        // Only for hardware devices
        public bool ShowSampleFrequency {
            get { return _showSampleFrequency; }
        }
        // Only for file devices
        public long NrOfBlocks {
            get { return _nrOfBlocks; }
        }
        // Only for file devices
        public CalculationType CalculationType { get { return _calculationType; } set { _calculationType = value; } }
        /// <summary>
        /// Example: device 2, board 'B' and input 5 give "Ch5 (2.B5)". Block and identifier are not
        /// part of the text.
        /// </summary>
        public override string ToString() {
            return string.Format("Ch{0} ({1}.{2}{3})", Input, Device, Board, Input);
        }
    }
}
