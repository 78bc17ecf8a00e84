/*
 * Describes a hardware board's input range, its backend and its device and board position.
 * EndInput is derived from StartInput and NrOfInputs, and BoardIdx from the letter BoardAddr; the
 * setters only store values.
 */
using Solrilor.Utils;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class HardwareInfo : NotifyPropertyChangedBase
    {
        private int _startInput;
        private int _nrOfInputs = 4;
        private IBoardAccess _access;
        /// <summary>
        /// Stays -1 until a device index is assigned.
        /// </summary>
        private int _deviceIdx = -1;
        private char _boardAddr = 'A';

        public HardwareInfo()
        {

        }

        public int StartInput
        {
            get { return _startInput; }
            set { _startInput = value; }
        }

        public int NrOfInputs
        {
            get
            {
                return _nrOfInputs;
            }
            set
            {
                _nrOfInputs = value; 
            }
        }

        public int EndInput
        {
            // StartInput 0 with the default of 4 inputs gives 3.
            get { return StartInput + NrOfInputs - 1; }
        }

        public IBoardAccess Access
        {
            get { return _access; }
            set
            {
                _access = value;
            }
        } 

        public int DeviceIdx
        {
            get { return _deviceIdx; }
            set
            {
                _deviceIdx = value;
            }
        }

        public char BoardAddr
        {
            get { return _boardAddr; }
            set
            {
                _boardAddr = value;
            }
        }

        public int BoardIdx
        {
            get
            {
                // Converts the letter to an index, so 'A' gives 0 and 'C' gives 2; this is the
                // inverse of BoardLink.BoardAddr.
                return BoardAddr - 'A';
            }
        }
    }
}
