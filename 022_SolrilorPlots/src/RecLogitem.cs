/*
 * Holds one log entry: a time stamp, its time metadata, a text and, optionally, the waveform data
 * source it belongs to. All of these are fixed at construction. Only TextBoxSize can be set later,
 * and DataSource stays null when the three-argument constructor is used.
 */
using System;
using System.Drawing;
using Solrilor.DataSources;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Solrilor.Graph.DataDependency;
using Solrilor.Utils.Command;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Layout;
using Solrilor.Utils;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
	public class RecLogItem
	{
		/// <summary>
		/// Starts as an empty rectangle; it is set from outside, and nothing here computes it.
		/// </summary>
		private RectangleF _textBoxSize;
		private DateTime _time;
		private TimeMetaData _metaData;
		private string _text;
		private WaveformDataSource _dataSource;

		public RecLogItem(DateTime time, TimeMetaData metaData, string text)
		{
			_time = time;
			_metaData = metaData;
			_text = text;
		}

		public RecLogItem(DateTime time, TimeMetaData metaData, string text, WaveformDataSource DataSource)
			:this(time,metaData,text)
		{
			_dataSource = DataSource;
		}

		public RectangleF TextBoxSize
		{
			get { return _textBoxSize; }
			set { _textBoxSize = value; }
		}
		public DateTime Time
		{
			get { return _time; }
		}
		public TimeMetaData MetaData
		{
			get { return _metaData; }
		}
		public string Text
		{
			get { return _text; }
		}
		public WaveformDataSource DataSource
		{
			get { return _dataSource; }
		}
	}
}
