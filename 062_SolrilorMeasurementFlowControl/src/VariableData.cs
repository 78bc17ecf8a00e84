/*
 * Pairs a variable name with its ArgumentType. The empty constructor leaves both to be filled in
 * through the setters.
 */
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    public class VariableData
    {
        public VariableData()
        { }

        public VariableData(string variableName, ArgumentType argType)
        {
            this.VariableName = variableName;
            this.ArgumentType = argType;
        }

        public string VariableName { get; set; }

        public ArgumentType ArgumentType { get; set; }
    }
}
