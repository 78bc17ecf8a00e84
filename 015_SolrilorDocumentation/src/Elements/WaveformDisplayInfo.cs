/*
 * Holds the time-window settings of a waveform display and reports each real change through
 * PropertyChanged, with the property's name. SetSplitTime applies the window to a display's
 * x-axis.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.Graph.Misc;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.ScalarTables;
using System.Drawing.Drawing2D;
using Solrilor.DataSources;
using Solrilor.SignalProcessing;
using Solrilor.Graph.DataDependency;

namespace Solrilor.Documentation.Elements
{
	public class WaveformDisplayInfo : INotifyPropertyChanged
	{
		Boolean _splitTime;
		Double _startTime;
		Double _splitInterval = 0.5;
        Double _endTime = 1.0;

		public WaveformDisplayInfo()
		{
		}

		public Boolean SplitTime
		{
			get { return _splitTime; }
			set
			{
				// Each setter returns early on an equal value, so listeners get no event for
				// unchanged assignments.
				if (_splitTime == value) return;

				_splitTime = value;
				RaisePropertyChanged("SplitTime");
			}
		}

		public Double SplitInterval
		{
			get { return _splitInterval; }
			set
			{
				if (_splitInterval == value) return;

				_splitInterval = value;
				RaisePropertyChanged("SplitInterval");
			}
		}

		public Double StartTime
		{
			get { return _startTime; }
			set
			{
				if (_startTime == value) return;

				_startTime = value;
				RaisePropertyChanged("StartTime");
			}
		}

		public Double EndTime
		{
			get { return _endTime; }
			set
			{
				if (_endTime == value) return;

				_endTime = value;
				RaisePropertyChanged("EndTime");
			}
		}

		public void SetSplitTime(WaveformDisplay display)
		{
			// The x-axis becomes StartTime to StartTime + SplitInterval; with the defaults 0 and
			// 0.5, that is 0 to 0.5. SplitTime and EndTime are not read here.
			display.MainDrawingBase.XAxisDomainValueHolder.Value = new Interval<double>(StartTime, StartTime + SplitInterval);
		}
		

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
    }
}
