/*
 * Event data pairing a sequence with a TaskContext.
 */
using System;

namespace Solrilor.MeasurementFlowControl
{
	/// <summary>
	/// Event came from schedule.
	/// </summary>
	public class SequenceEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are set once here, and the private setters keep handlers from replacing
		/// them.
		/// </summary>
		public SequenceEventArgs(TaskContext context, AbstractSequence sequence)
		{
			Context = context;
			Sequence = sequence;
		}

		#region Properties

		public TaskContext Context
		{
			get { return _context; }
			private set { _context = value; }
		}

		public AbstractSequence Sequence
		{
			get { return _sequence; }
			private set { _sequence = value; }
		}
		
		#endregion

		#region Fields

		private TaskContext _context;
		private AbstractSequence _sequence;

		#endregion
	}
}
