using System;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.DataSources
{
	public partial class TpcVirtualArrayDataSource
	{
		/// <summary>
		/// A computed trace: the samples, unit and x axis of the waveform. The trigger sample is
		/// rounded to a whole sample; a waveform without absolute time starts at DateTime.MinValue.
		/// </summary>
		public TpcVirtualArrayDataSource(string name, Waveform waveform, bool addToManager)
			: this(name, waveform.YUnit, 1.0 / waveform.XAxis.Dt, (long)Math.Round(waveform.XAxis.TrigSample),
				   waveform.XAxis.ToTime(Math.Round(waveform.XAxis.TrigSample)), waveform.XAxis.AbsTime ?? DateTime.MinValue,
				   waveform.Samples, addToManager)
		{
		}
	}
}
