/*
 * Event data reporting an error from a sequence: the sequence, the message text and a ShowError
 * flag.
 */
using System;

namespace Solrilor.MeasurementFlowControl
{
	public class SequenceErrorEventArgs : EventArgs
	{
		/// <summary>
		/// All three values are fixed here, and the private setters keep handlers from changing
		/// them afterwards.
		/// </summary>
		public SequenceErrorEventArgs(AbstractSequence sequence, String errorMessage, bool showError)
		{
			Sequence = sequence;
			ErrorMessage = errorMessage;
			ShowError = showError;
		}

		#region Properties
		
		public AbstractSequence Sequence
		{
			get { return _sequence; }
			private set { _sequence = value; }
		}
		
		public String ErrorMessage
		{
			get { return _errorMessage; }
			private set { _errorMessage = value; }
		}
		
		public bool ShowError
		{
			get { return _showError; }
			private set { _showError = value; }
		}

		#endregion

		#region Fields

		private AbstractSequence _sequence;
		private String _errorMessage;
		private bool _showError;
		
		#endregion
	}
}
