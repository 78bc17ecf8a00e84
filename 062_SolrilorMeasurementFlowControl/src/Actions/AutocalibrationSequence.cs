using Solrilor.FormulaEditor;

namespace Solrilor.MeasurementFlowControl.Actions
{
    /// <summary>
    /// Calibrates every recorder and waits until none of them is calibrating any more.
    /// </summary>
    public class AutocalibrationSequence : AbstractSequence
    {
        public AutocalibrationSequence()
            : base("autocalibration", Resource.SeqAutocalibration)
        {

        }

        public override bool IsExternalSequence
        {
            get { return true; }
        }

        public override void Execute(TaskContext context)
        {
            Functions.AutoCalibration();
        }
    }
}
