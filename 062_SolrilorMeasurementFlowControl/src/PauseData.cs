/*
 * Holds a message and a list of variables, and both constructors leave the list non-null.
 */
using System.Collections.Generic;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Used for pause dialog configuration
    /// </summary>
    public class PauseData
    {
        public PauseData()
        {
            this.Variables = new List<VariableData>();
        }

        public PauseData(string message, List<VariableData> variables)
        {
            this.Message = message;
            this.Variables = variables;
            // A null list passed in is replaced with an empty one, so after construction Variables
            // can be enumerated without a null check.
            if (this.Variables == null)
            {
                this.Variables = new List<VariableData>();
            }
        }

        public string Message { get; set; }
        public List<VariableData> Variables { get; set; }
    }
}
