/*
 * Holds a hardware description string and a string-keyed map of board parameters.
 */
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class BoardParameters
    {
        #region Constructors
        public BoardParameters()
        {
            // Parameters starts as an empty map so callers can add entries at once. The public
            // setter can still replace it, including with null.
            Parameters = new Dictionary<string, string>();
        }
        #endregion

        #region Members
        private string _hardwareDescription;
        #endregion

        #region Properties
        public string HardwareDescription
        {
            get { return _hardwareDescription; }
            set { _hardwareDescription = value; }
        }

        public Dictionary<string, string> Parameters { get; set; }
        #endregion
    }
}
