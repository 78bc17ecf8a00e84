/*
 * Undoable move of a TransASLegend to a new UPos and VPos; Execute saves both old values first,
 * and Undo writes them back.
 */
using Solrilor.Utils.Command;


namespace Solrilor.Plots
{
	public class LegendMoveCommand : Command
	{
		readonly TransASLegend _legend;
		readonly double _newU;
		readonly double _newV;
		double _prevU;
		double _prevV;

		public LegendMoveCommand(TransASLegend legend, double u, double v)
		{
			_legend = legend;
			_newU = u;
			_newV = v;
		}

		public override void Execute()
		{
			_prevU = _legend.UPos;
			_prevV = _legend.VPos;
			_legend.UPos = _newU;
			_legend.VPos = _newV;
		}

		public override void Undo()
		{
			_legend.UPos = _prevU;
			_legend.VPos = _prevV;
		}

		/// <summary>
		/// Merging with an earlier move of the same legend keeps this command's target and the
		/// earlier command's saved position, so one Undo reverts both moves; anything else gives
		/// null.
		/// </summary>
		public override ICommand MergeWith(ICommand previousCommand)
		{
			LegendMoveCommand cmd = previousCommand as LegendMoveCommand;
			if (cmd == null)
			{ return null; }
			if (_legend != cmd._legend)
			{ return null; }

			LegendMoveCommand merged = new LegendMoveCommand(_legend, _newU, _newV);
			merged._prevU = cmd._prevU;
			merged._prevV = cmd._prevV;

			return merged;
		}
	}
}
