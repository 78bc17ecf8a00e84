/*
 * Carries the SequenceArgument whose value changed and exposes the name of that argument's
 * constraint.
 */
using System;

namespace Solrilor.MeasurementFlowControl
{
	public class SequenceArgumentEventArgs : EventArgs
	{
		public SequenceArgumentEventArgs(SequenceArgument argument)
		{
			Argument = argument;
		}

		#region Properties

		public SequenceArgument Argument
		{
			get { return _argument; }
			private set { _argument = value; }
		}
		
		public String ParameterName
		{
			// Reads through Argument.Constraint, so an argument without a constraint makes this
			// getter throw.
			get { return Argument.Constraint.Name; }
		}
		
		#endregion

		#region Fields

		private SequenceArgument _argument;

		#endregion
	}
}
