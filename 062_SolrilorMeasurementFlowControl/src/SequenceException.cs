/*
 * Exception that carries the failing sequence and a ShowError flag.
 */
using System;

namespace Solrilor.MeasurementFlowControl
{
	public class SequenceException : Exception
	{
		public SequenceException(String message, AbstractSequence sequence) : base(message)
		{
			Sequence = sequence;
		}
		
		/// <summary>
		/// Chains to the two-argument constructor, which sets the message and sequence, and only
		/// then overrides the flag.
		/// </summary>
		public SequenceException(String message, AbstractSequence sequence, bool showError) : this(message, sequence)
		{
			ShowError = showError;
		}

		#region Properties

		public AbstractSequence Sequence
		{
			get { return _sequence; }
			private set { _sequence = value; }
		}
		
		public bool ShowError
		{
			get { return _showError; }
			private set { _showError = value; }
		}

		#endregion

		#region Fields

		private AbstractSequence _sequence;
		/// <summary>
		/// Defaults to true, so the two-argument constructor always reports ShowError as true.
		/// </summary>
		private bool _showError = true;

		#endregion
	}
}
