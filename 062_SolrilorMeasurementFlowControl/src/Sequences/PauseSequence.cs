/*
 * Shows a pause dialog with a message and a set of task variables, then stops the task unless the
 * user chose to continue. Each variable named in PauseData is taken from the task's memory
 * variables, or created and registered there first. The resulting value objects are passed to the
 * dialog.
 */
using System.Collections.Generic;

using Solrilor.FormulaEditor.FormulaFunctions;
using PauseAction = Solrilor.FormulaEditor.PauseDialog.PauseAction;
using Solrilor.FormulaInterface;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class PauseSequence : AbstractSequence
    {
        public const string PauseParameter = "pauseData";

        public PauseSequence()
            : base("pause", Resource.SeqPause)
        {
            
        }

        protected override void InitializeDefaultParameters()
        {
            AddParameter(PauseParameter, new SequenceArgument(new PauseData()), new PauseConstraint(PauseParameter));
        }

        public override void Execute(TaskContext context)
        {
            SequenceArgument a = GetParameter(PauseParameter);
            PauseData data = (PauseData)a.Value;

            PauseAction action = default(PauseAction);

            List<IpValue> dialogVariables = new List<IpValue>();

            foreach (VariableData varData in data.Variables)
            {
                string varName = varData.VariableName;

                // An existing memory variable is passed as its stored object, so the dialog works
                // on the same instance the task holds.
                if (context.MemoryVariables.ContainsKey(varName))
                {
                    dialogVariables.Add(context.MemoryVariables[varName].MemoryObject);
                }
                else
                {
                    // A missing variable is created here. String arguments become an empty string;
                    // every other type becomes a number, set to 0.0 only for Number. The variable
                    // is added to MemoryVariables so later steps find it.
                    IpValue v = new IpValue(varData.ArgumentType == UserInterface.Constraints.ArgumentType.String ? TDataType.dtString : TDataType.dtNumber, "");
                    if (varData.ArgumentType == UserInterface.Constraints.ArgumentType.Number)
                    {
                        v.Value = 0.0;
                    }
                    v.Name = varName;
                    context.MemoryVariables.Add(varName, new FormulaMemoryObject(v));
                    dialogVariables.Add(v);
                }
            }

            action = (PauseAction)AutosequenceFunctions.PauseDialog(context.SynchronizationContext, data.Message, dialogVariables, context.Worker);

            // Only Continue lets the task go on; Stop and any other result end the calculation.
            switch (action)
            {
                case PauseAction.Stop:
                    {
                        context.StopCalculation();
                    }
                    break;
                case PauseAction.Continue:
                    {

                    }
                    break;
                default:
                    {
                        context.StopCalculation();
                    }
                    break;
            }
        }
    }
}
