/*
 * Undoable change of a CartesianAxisScaling's domain: Execute saves the current Domain.First and
 * Domain.Last before calling SetDomain, and Undo sets them back.
 */
using Solrilor.Graph.Scales;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
	public class ScaleCommand : Command
	{
		readonly double _newDomainA;
		readonly double _newDomainB;
		double _previousDomainA;
		double _previousDomainB;
		readonly CartesianAxisScaling _scaling;

		public ScaleCommand(CartesianAxisScaling scaling, double newDomainA, double newDomainB)
		{
			_scaling = scaling;
			_newDomainA = newDomainA;
			_newDomainB = newDomainB;
		}

		public override void Execute()
		{
			_previousDomainA = _scaling.Domain.First;
			_previousDomainB = _scaling.Domain.Last;
			_scaling.SetDomain(_newDomainA, _newDomainB);
		}

		public override void Undo()
		{
			_scaling.SetDomain(_previousDomainA, _previousDomainB);
		}

		/// <summary>
		/// Merging with an earlier change of the same scaling keeps the earliest domain: going from
		/// 0–10 to 0–5 and then to 0–2 becomes one command whose Undo restores 0–10. Other scalings
		/// or command types give null.
		/// </summary>
		public override ICommand MergeWith(ICommand previousCommand)
		{
			ScaleCommand cmd = previousCommand as ScaleCommand;
			if (cmd == null)
			{
				return null;
			}
			if (_scaling != cmd._scaling)
			{
				return null;
			}
			ScaleCommand merged = new ScaleCommand(_scaling, _newDomainA, _newDomainB);
			merged._previousDomainA = cmd._previousDomainA;
			merged._previousDomainB = cmd._previousDomainB;

			return merged;
		}
	}
}
