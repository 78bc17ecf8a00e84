/*
 * Plots an XY point source as a waveform, fetching only the points in the visible x range. Axis,
 * scaling and source events call TraceDataInvalidate, which builds a single DataRequest for block
 * 0 and hands it to the source. When the data arrives, DataSource_OnRequestedDataAvailable
 * converts the points into TimeData held in _dataSet under _lockObj, and OnGetData serves that
 * list to drawing. While the source is not ready, a WinForms timer retries the build every 100 ms,
 * for up to 99 retries in a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Controls.CrashReport;
using Solrilor.Graph.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Plots
{
	public class TpcPointWaveform : TpcWaveformBase
	{
		/// <summary>
		/// Guards _dataSet, which the data callbacks replace and fill.
		/// </summary>
		private readonly object _lockObj = new object();
		private List<AbstractTimeData> _dataSet = new List<AbstractTimeData>();
		/// <summary>
		/// Set only when SetXAxis receives a TransAsAxis. Until then no requests are built and
		/// GetXRange reports NaN.
		/// </summary>
		private TransAsAxis _axis;
		private Timer _reTryBuildRequests;
		/// <summary>
		/// Counts consecutive retries and is reset once a request list is obtained.
		/// </summary>
		private int _reTryBuildRequestsCounter;
		public TpcPointWaveform(IPointDataSource dataSource)
		{
			AutoEnvelope = true;
			DataSource = new TpcPointDataSource(dataSource);
		}

		public override bool ShowInLegend { get { return Visible; } }

		public override string LegendText
		{
			get
			{
				return DataSource.Name;
			}
		}

		protected override void OnResetDrawing()
		{
			base.OnResetDrawing();
			TraceDataInvalidate();
		}

		protected override void OnScalingDomainChanged(bool xChanged, bool yChanged)
		{
			base.OnScalingDomainChanged(xChanged, yChanged);
			// Requests depend only on the x range, so a y-only change keeps the data.
			if (xChanged)
			{
				TraceDataInvalidate();
			}
		}

		protected override void DataSource_OnDataChanged(object sender, EventArgs e)
		{
			TraceDataInvalidate();
			base.DataSource_OnDataChanged(sender, e);
		}

		protected override void DataSource_OnSourceChanged(object sender, EventArgs e)
		{
			TraceDataInvalidate();
			base.DataSource_OnSourceChanged(sender, e);
		}

		protected override void DataSource_OnRequestedDataAvailable(object sender, EventArgs e)
		{
			base.DataSource_OnRequestedDataAvailable(sender, e);
			// A DataRequest sender is unsubscribed so it delivers once, and _dataSet then holds
			// only its points. Any other sender rebuilds from every request of the last source and
			// clears the drawing parts.
			if (sender is DataRequest)
			{
				var request = ((DataRequest)sender);
				request.OnDataAvailable -= DataSource_OnRequestedDataAvailable;
				CreateDrawingData(request);
			}
			else
			{
				CreateDrawingData();
			}
		}

		protected override void DataSource_OnMemoryCleared(object sender, EventArgs e)
		{
			// A cleared source leaves nothing to draw: the parts and the data set are dropped and
			// a redraw is asked for.
			if ((DrawingParts != null) && (DrawingParts.Count != 0))
			{
				DrawingParts = null;
			}
			lock (_lockObj)
				_dataSet = new List<AbstractTimeData>();
			NeedsRedraw();
		}

		public override void SetXAxis(TransAsAxisBase axis)
		{
			if (axis is TransAsAxis)
				_axis = (TransAsAxis)axis;
		}

		public override void GetBlockIndexes(out int blockStart, out int blockEnd)
		{
			double x0 = xAxis.Domain.First;
			double x1 = xAxis.Domain.Last;
			DataSource.GetBlockIndexes(TimeAxisType.None, x0, x1, out blockStart, out blockEnd);
		}

		public override double[] GetYFromX(double x)
		{
			return GetYFromX(x, 0);
		}
		public override double[] GetYFromX(double x, int blockNr)
		{
			var ret = new List<double>();

			try
			{
				if (DataSource != null)
				{
					var src = (TpcPointDataSource)DataSource;
					long s, e;
					// Example: points (0,0) and (2,4) with x=1 give m=2 and b=0, so the result is
					// 2. If s equals e, that sample's Y is returned. Any exception yields an empty
					// array.
					src.GetStartAndEndSamples(x, x, out s, out e);
					var data = src.PointDataSource.GetXYData(s, e - s + 1);
					if (s == e)
					{
						return new[] { data[0].Y };
					}
					var m = (data[1].Y - data[0].Y) / (data[1].X - data[0].X);
					var b = data[0].Y - m * data[0].X;
					return new[] { m * x + b };
				}
			}
			catch (Exception) { }

			return ret.ToArray();
		}
		public override void GetXRange(out double min, out double max)
		{
			min = double.NaN;
			max = double.NaN;

			if (DataSource == null || !DataSource.IsValid)
			{
				return;
			}

			if (_axis == null)
			{
				return;
			}

			var nrOfBlocks = DataSource.NrOfBlocks;
			// With no blocks, both bounds stay NaN.
			if (nrOfBlocks == 0)
			{
				return;
			}

			var src = DataSource as TpcPointDataSource;
			src.GetXRange(out min, out max);
		}

		public override void GetYRange(out double min, out double max)
		{
			min = double.NaN;
			max = double.NaN;
			if ((DataSource == null) || (!DataSource.IsValid))
			{
				return;
			}
			var src = DataSource as TpcPointDataSource;
			src.GetYRange(out min, out max);
		}

		protected override List<AbstractTimeData> OnGetData()
		{
			// Callers get the live list; replacements happen under _lockObj.
			return _dataSet;
		}

		protected void TraceDataInvalidate()
		{
			// Nothing is built until an x axis exists.
			if (XAxis == null)
				return;

			BuildRequests();
		}

		private void CreateDrawingData(DataRequest request)
		{
			// Recalculate the drawing data here
			var lastDataSource = WaveformDataSource.GetLastDataSource(DataSource);
			lock (_lockObj)
			{
				if (lastDataSource.Requests != null)
				{
					// A new list replaces the old one instead of clearing it, so a reader still
					// holding the old list is not changed under it.
					_dataSet = new List<AbstractTimeData>();

					PrepareDataForDrawing(request);
				}
			}
		}

		private void CreateDrawingData()
		{
			var lastDataSource = WaveformDataSource.GetLastDataSource(DataSource);
			lock (_lockObj)
			{
				if (lastDataSource.Requests != null)
				{
					_dataSet = new List<AbstractTimeData>();
					foreach (var request in lastDataSource.Requests)
					{
						PrepareDataForDrawing(request);
					}
					ClearDrawingParts();
				}
			}
		}

		protected virtual void PrepareDataForDrawing(DataRequest request)
		{
			// Overridable data conversion part
			var td0 = new double[request.PointData.Count];
			var td1 = new double[request.PointData.Count];
			// UserData is the RequestInfo set in GetRequestList, and each point's X is shifted by
			// its T0.
			var info = (RequestInfo)request.UserData;
			for (int i = 0; i < request.PointData.Count; i++)
			{
				var pt = request.PointData[i];
				td0[i] = info.T0 + pt.X;
				td1[i] = pt.Y;
			}
			var td = new TimeData(td0, td1);

			_dataSet.Add(td);
		}

		protected void ClearDrawingParts()
		{
			DrawingParts = null;
			NeedsRedraw();
		}

		private void BuildRequests()
		{
			if (Disposed)
			{
				return;
			}

			// Errors are swallowed, except those UnhandledExceptionHandler marks as critical.
			try
			{
				var rl = new List<DataRequest>();
				if (_axis != null)
				{
					rl = GetRequestList(_axis);
					double xMin = _axis.ScreenToCurrentDomain(_axis.ScreenMin),
						xMax = _axis.ScreenToCurrentDomain(_axis.ScreenMax);

					if (DataSource != null && DataSource.IsValid)
					{
						// A null list means the source has no blocks, no amplitude metadata or no
						// data yet, so the timer retries.
						if (rl == null)
						{
							rl = new List<DataRequest>();
							if (_reTryBuildRequests == null)
							{
								_reTryBuildRequests = new Timer();

								_reTryBuildRequests.Tick += BuildRequestsReTry;
								_reTryBuildRequests.Interval = 100;
							}

							_reTryBuildRequests.Enabled = true;
						}
						else
						{
							_reTryBuildRequestsCounter = 0;
						}
					}
					else
					{
						rl = new List<DataRequest>();
					}
				}

				// An empty request list clears the parts and the data set and forces a redraw.
				if (rl.Count == 0)
				{
					if ((DrawingParts != null) && (DrawingParts.Count != 0))
					{
						DrawingParts = null;
					}

					lock (_lockObj)
						_dataSet = new List<AbstractTimeData>();
					NeedsRedraw();
				}
				else
				{
					// For a magnitude chain that is not a file source, the requests go to the last
					// source in the chain. Plain or magnitude sources take them directly, and any
					// other math type gets none.
					if (DataSource.LastLinkedDataSource.MathType == CalculationType.Magnitude && !(DataSource is Tpc5FileDataSource))
					{
						var lastDataSource = WaveformDataSource.GetLastDataSource(DataSource);
						lastDataSource.SetSourceRequest(rl);
					}
					else if (DataSource.MathType == CalculationType.None || DataSource.MathType == CalculationType.Magnitude)
					{
						DataSource.SetRequests(rl);
					}
				}
			}
			catch (TransPCException ex)
			{
				var errorCode = ex.ErrorCode;
			}
			catch (Exception ex)
			{
				if (UnhandledExceptionHandler.IsCriticalException(ex))
					throw;
			}
		}

		private void BuildRequestsReTry(object x, EventArgs e)
		{
			_reTryBuildRequestsCounter++;
			// The timer stops on every tick; BuildRequests re-enables it only while the source is
			// still not ready.
			_reTryBuildRequests.Enabled = false;

			if (_reTryBuildRequestsCounter < 100 && !Disposed)
			{
				BuildRequests();
			}
		}

		private List<DataRequest> GetRequestList(TransAsAxis axis)
		{
			var ret = new List<DataRequest>();
			if (DataSource == null)
			{
				return null;
			}

			if (!DataSource.IsValid)
			{
				return null;
			}

			int nrOfBlocks = DataSource.NrOfBlocks;
			if (nrOfBlocks == 0)
			{
				return null;
			}

			AmplitudeMetaData amp = DataSource.TryGetAmplitudeMetaData();
			if (amp == null)
			{
				return null;
			}
			if (!amp.HasData)
			{
				return null;
			}

			const bool visibleBlocksChanged = true;

			// Only block 0 is requested, and AllBlocksDrawn is always set true.
			var visibleBlks = new List<int> { 0 };

			AllBlocksDrawn = visibleBlocksChanged; // Buffers for DecimateVisual might be altered...
			NrVisibleBlocks = visibleBlks.Count;

			foreach (int index in visibleBlks)
			{
				TimeMetaData time = DataSource.TryGetTimeMetaData(index);
				if (time == null)
				{
					continue;
				}

				long nSamples = time.BlockLength;
				bool isGrowing = time.IsGrowing;

				bool sampleRateChanged = false;
				// The axis scaling uses a copy of the block's time metadata with 1.0 as its second
				// argument, and unitSetting travels in the request.
				var timeForSpan = new TimeMetaData(time.BlockLength, 1.0, time.TriggerSample, time.TriggerTimeSeconds, time.StartTime);
				double unitSetting, span1;
				axis.GetXAxisScaling(timeForSpan, out unitSetting, out span1);

				if (index == 0 && DataSource.NrOfBlocks > 1)
				{
					var nextTime = DataSource.TryGetTimeMetaData(1);
					sampleRateChanged = nextTime.SampleRateHertz != time.SampleRateHertz;
				}

				double x0 = axis.DomainMin, x1 = axis.DomainMax;

				long start, end;
				var pSrc = this.DataSource as TpcPointDataSource;
				pSrc.GetStartAndEndSamples(x0, x1, out start, out end);

				// The range grows by one sample on each side where bounds allow: start 5 becomes 4
				// but start 1 stays 1, and end grows only while end+1 is below TotalBlockLength.
				if (start - 1 > 0)
				{
					start--;
				}
				if (end + 1 < pSrc.TotalBlockLength)
				{
					end++;
				}


				var req = new DataRequest(index, start, end - start + 1);
				req.UserData = new RequestInfo(DataSource.MathType, unitSetting, double.NaN,
					amp.BinToPhysicalFactor, amp.BinToPhysicalConstant, amp.AnalogMask,
					amp.MarkerMask, index, time.TriggerTimeSeconds, sampleRateChanged, UniqueWaveformID);

				// The handler removes this subscription once the data has arrived.
				req.OnDataAvailable += DataSource_OnRequestedDataAvailable;
				ret.Add(req);
			}

			return ret;
		}

		public override WaveformDescription GetDescription()
		{
			var desc = base.GetDescription();
			desc.WaveformType = WaveformType.XYPoint;
			return desc;
		}
	}
}
