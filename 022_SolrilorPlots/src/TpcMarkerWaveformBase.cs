/*
 * Shared base for marker waveforms, which draw digital marker bits as stacked tracks inside a
 * HorizontalBand. FromDescription picks the hardware or file subclass from the description, and
 * SetProperties takes the marker bit count from the source's amplitude metadata before applying
 * the rest. OnPrepareDrawing turns DigitalData into drawing parts, GetHasLinesOrEnvelopes
 * classifies those parts, and GetYRange places the tracks by this waveform's marker index in its
 * band.
 */
using System;
using System.Collections.Generic;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Plots
{
	public abstract class TpcMarkerWaveformBase : TpcYTWaveformBase
	{
		public override void SetProperties(WaveformDescription desc)
		{
			// NMarkers is set before base.SetProperties, so the description is applied with the
			// source's bit count. Without amplitude metadata, the previous count stays.
			AmplitudeMetaData am = DataSource.TryGetAmplitudeMetaData();
			if (am != null)
			{
				NMarkers = am.NumberOfMarkerBits;
			}
			base.SetProperties(desc);
		}

		public static TpcMarkerWaveformBase FromDescription(WaveformDescription description)
		{
			// The hardware check comes first. A description that is neither hardware nor file
			// yields null.
			if (description.IsHardwareChannel)
			{
				TpcMarkerWaveform newWf = new TpcMarkerWaveform(description.DeviceIndex, description.BoardAddr, description.Input);
				newWf.SetProperties(description);
				return newWf;
			}
			else if (description.IsFile)
			{
				TpcMarkerFileWaveform newWf = new TpcMarkerFileWaveform(description.FilePath, description.MeasurementIndex, description.ChannelIndex);
				newWf.SetProperties(description);
				return newWf;
			}
			return null;
		}

		protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
		{
			CartesianDrawingElementOnPrepareDrawing(c, pass, out ok);
			// For printer output, the input sources are forced to update and the preparation runs
			// again, so ok reflects the second pass.
			if (c.IsPrinter)
			{
				TpcInputDataSource.ForceUpdate();
				CartesianDrawingElementOnPrepareDrawing(c, pass, out ok);
			}
			// The parts are rebuilt on every preparation. Without DigitalData, the list stays
			// empty.
			DigitalDrawingParts = new List<AbstractDigitalCurveDrawingPart>();
			if (DigitalData != null)
			{
				foreach (var data in DigitalData)
				{
					foreach (var drawingPart in DigitalDataUtils.DigitalConvertDataToDrawingPart(data, this, false))
					{
						drawingPart.PrepareDrawing(c.graphics);
						DigitalDrawingParts.Add(drawingPart);
					}
				}
			}
		}

		protected override void GetHasLinesOrEnvelopes(out bool hasLines, out bool hasEnvelopes)
		{
			hasLines = false;
			hasEnvelopes = false;
			if (DigitalDrawingParts != null)
			{
				foreach (var drawingPart in DigitalDrawingParts)
				{
					if (drawingPart is DigitalLineDrawingPart)
					{
						hasLines = true;
					}
					else if (drawingPart is DigitalEnvelopeDrawingPart)
					{
						hasEnvelopes = true;
					}
				}
			}
		}

		public override void GetYRange(out double min, out double max)
		{
			var c = Container;
			var band = c as HorizontalBand;
			if (band == null)
			{
				// The range only exists inside a HorizontalBand.
				throw new InvalidOperationException();
			}
			// Each bit track takes 8.5 units and runs downward. Example: nr=1 and NMarkers=2 give
			// i1=1 and i2=2, so min = -17 - 7.15 = -24.15 and max = -8.5 + 0.65 = -7.85.
			var nr = band.GetMarkerIndex2(this);
			var i1 = nr;
			var i2 = nr + NMarkers - 1;
			const double mrkSize = 6.5;
			const double mrkMargins = 2;

			min = -i2 * (mrkSize + mrkMargins) - mrkSize * 1.1;
			max = -i1 * (mrkSize + mrkMargins) + mrkSize * 0.1;
			// With NMarkers of 0, nr=0 gives i2=-1, so min=1.35 and max=0.65; this swap restores
			// the order.
			if (min > max)
			{
				var temp = min;
				min = max;
				max = temp;
			}
		}
	}
}
