/*
 * Moves a plot text to new U/V coordinates as an undoable command, and lets consecutive moves of
 * the same text collapse into one. Execute records the current position before writing the new
 * one, and MergeWith keeps the earliest recorded position with the newest target, so one Undo
 * returns the text to where the series of moves began.
 */
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class PlotTextMoveCommand : Command
    {
        private readonly double _newU;
        private readonly double _newV;

        /// <summary>
        /// Filled only by Execute, so an Undo without a prior Execute writes the default 0.0
        /// values.
        /// </summary>
        private double _prevU;
        private double _prevV;

        private readonly PlotText _plotText;

        public PlotTextMoveCommand(PlotText legend, double u, double v)
        {
            _plotText = legend;
            _newU = u;
            _newV = v;
        }


        public override void Execute()
        {
            _prevU = _plotText.UPos;
            _prevV = _plotText.VPos;

            _plotText.UPos = _newU;
            _plotText.VPos = _newV;
        }


        public override void Undo()
        {
            _plotText.UPos = _prevU;
            _plotText.VPos = _prevV;
        }

        /// <summary>
        /// Returns null when the commands cannot merge.
        /// </summary>
        public override ICommand MergeWith(ICommand previousCommand)
        {
            PlotTextMoveCommand prev = previousCommand as PlotTextMoveCommand;
            if (prev == null)
            {
                return null;
            }
            if (this._plotText != prev._plotText)
            {
                return null;
            }
            // For moves A to B and then B to C, the merged command has A as its previous position
            // and C as its target, so Undo restores A.
            PlotTextMoveCommand merged = new PlotTextMoveCommand(_plotText, _newU, _newV);
            merged._prevU = prev._prevU;
            merged._prevV = prev._prevV;
            return merged;
        }
    }
}
