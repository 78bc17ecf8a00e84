/*
 * Event data carrying a single Successful flag, set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace Solrilor.MeasurementFlowControl
{
	public class SequenceStoppedEventArgs : EventArgs
	{
		public SequenceStoppedEventArgs(bool successful)
		{
			Successful = successful;
		}
		
		#region Properties

		public bool Successful { get; private set; }
		
		#endregion
	}
}
