/*
 * Removes an arrow measure indicator and keeps its description and its first cursor's waveform so
 * that Undo can rebuild it.
 */
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class RemoveMeasureIndicatorCommand : Command
    {
        private ArrowMeasureIndicator _indicator;
        private TpcWaveformBase _attachedWaveform;
        private Solrilor.DataSources.ArrowMeasureIndicatorDescription _desc;

        public RemoveMeasureIndicatorCommand(ArrowMeasureIndicator label)
        {
            this._indicator = label;
        }

        public override void Execute()
        {
            // Captured before RemoveItself; Undo relies only on these two values.
            _attachedWaveform = _indicator.Cursor1.AttachedWaveform;
            _desc = _indicator.GetDescription();
            _indicator.RemoveItself();
        }

        public override void Undo()
        {
            if (_attachedWaveform != null)
            {
                // Undo builds a new indicator from the description, and this field is replaced so
                // a later Execute removes the new one.
                _indicator = _attachedWaveform.AddMeasureIndicator(_desc);
            }
        }
    }

}
