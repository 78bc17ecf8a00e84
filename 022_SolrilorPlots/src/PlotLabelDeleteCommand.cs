/*
 * Removes a plot label and its attached cursor from their horizontal band as one undoable step,
 * and puts both back on Undo. Execute captures the band and the label's waveform before removing
 * anything, and Undo restores from those captured fields, so Undo only makes sense after Execute.
 */
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class PlotLabelDeleteCommand : Command
    {
        private readonly PlotLabel _label;
        private HorizontalBand _band;
        private TpcWaveformBase _attachedWaveform;

        public PlotLabelDeleteCommand(PlotLabel label)
        {
            this._label = label;
        }

        public override void Execute()
        {
            // A label outside a HorizontalBand leaves _band null, so Execute does nothing and a
            // later Undo does nothing either.
            _band = _label.Container as HorizontalBand;
            if (_band == null)
            {
                return;
            }
            // The waveform is saved before removal so Undo can reattach the cursor to it.
            _attachedWaveform = _label.AttachedWaveform;
            // The cursor is removed before the label, and Undo adds them back in that same order.
            _band.Remove(_label.AttachedCursor);
            _band.Remove(_label);
        }

        public override void Undo()
        {
            if (_band == null)
            {
                return;
            }
            // The cursor gets its saved waveform back before it is added to the band again.
            _label.AttachedCursor.AttachedWaveform = _attachedWaveform;
            _band.Add(_label.AttachedCursor);
            _band.Add(_label);
            // Handlers are set again once the label is back in the band.
            _label.SetEventHandlers();
        }
    }
}
