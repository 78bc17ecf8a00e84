/*
 * Event data wrapping one SequenceTask, which is set in the constructor and which the private
 * setter keeps handlers from replacing.
 */
using System;

namespace Solrilor.MeasurementFlowControl
{
	public class SequenceTaskEventArgs : EventArgs
	{

		public SequenceTaskEventArgs(SequenceTask task)
		{
			Task = task;
		}
		#region Properties

		public SequenceTask Task
		{
			get { return _task; }
			private set { _task = value; }
		}
		#endregion

		#region Attributes		
			
		private SequenceTask _task;
			
		#endregion
	}
}
