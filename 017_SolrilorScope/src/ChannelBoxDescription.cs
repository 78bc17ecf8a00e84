/*
 * Holds the serializable settings of one channel box: device, board and input indexes that select
 * the input, three lists of per-function settings (digit counts, engineering-mode flags and scalar
 * function descriptions), and a color kept as a single ARGB integer. Values are stored exactly as
 * the setters receive them, with no checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;


namespace Solrilor.Scope
{
    /// <summary>
    /// Serialization covers the whole object graph, so every type the lists hold,
    /// ScalarFunctionDesc included, must be serializable as well.
    /// </summary>
    [Serializable()]
    public class ChannelBoxDescription
    {
        public ChannelBoxDescription()
        {

        }
        private int _DeviceIndex;
        public int DeviceIndex
        {
            get { return _DeviceIndex; }
            set { _DeviceIndex = value; }
        }
        private int _BoardIndex;
        public int BoardIndex
        {
            get { return _BoardIndex; }
            set { _BoardIndex = value; }
        }
        private int _InputIndex;
        public int InputIndex
        {
            get { return _InputIndex; }
            set { _InputIndex = value; }
        }
        /// <summary>
        /// Each list starts empty rather than null, but the setters store whatever reference they
        /// are given, so an assigned null stays null.
        /// </summary>
        private List<int> _NrOfDigitsFunctions = new List<int>();
        public List<int> NrOfDigitsFunctions
        {
            get { return _NrOfDigitsFunctions; }
            set { _NrOfDigitsFunctions = value; }
        }

        private List<bool> _EngineeringModeFunctions = new List<bool>();
        public List<bool> EngineeringModeFunctions
        {
            get { return _EngineeringModeFunctions; }
            set { _EngineeringModeFunctions = value; }
        }
        private List<Solrilor.ScalarTables.ScalarTableB.ScalarFunctionDesc> _ScalarFunctions = new List<Solrilor.ScalarTables.ScalarTableB.ScalarFunctionDesc>();
        public List<Solrilor.ScalarTables.ScalarTableB.ScalarFunctionDesc> ScalarFunctions
        {
            get { return _ScalarFunctions; }
            set { _ScalarFunctions = value; }
        }
        private int _ARGB;

        public int ARGB
        {
            get { return _ARGB; }
            set { _ARGB = value; }
        }
    }
}
