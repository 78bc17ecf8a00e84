/*
 * A cursor tied to one waveform (AttachedWaveform) and one block number, drawn only as a bullet on
 * that waveform. Its value and screen point are read from the waveform at the cursor's X position.
 * GetYPointsFromX picks which block supplies the sample, based on whether blocks 0 and 1 have
 * different sample rates and on the display and x-axis modes. For ECR waveforms,
 * GetNearestSamplePoint limits snapping to dual or non-dual samples to match the cursor's block.
 * An optional PlotLabel is invalidated when data changes, and clipboard copy goes to the tagged
 * label or arrow indicator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.GlobalRecordingLogs;
using Solrilor.Graph.Drawing;
using Solrilor.HdfFiles;
using Solrilor.Graph.Scales;

using Solrilor.Utils;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
    public class TrackCursor : VerticalCursor
	{
        #region Fields

        PlotLabel _label;
        int _blockNr;
        #endregion Fields
        
		public TrackCursor(ValueHolder<double> pos, Color color, string name, TransASPlotBase plot, TpcWaveformBase AttachedWaveform, int blockNr)
			: base(pos,plot.xScaling,  color, name, plot.CommandStack, plot)
		{
			// The layout sets a cyan solid line of width 1 with a circle and a partial horizontal
			// line but no vertical line, and takes its position from pos.
			var layout = new VerticalCursorLayout();
			layout.color = Color.Cyan.ToArgb();
			layout.shape = System.Drawing.Drawing2D.DashStyle.Solid;
			layout.lineWidth = 1;
			layout.showVerticalLine = false;
            layout.showHorizontalLine = true;
            layout.showFullHorizontalLine = false;
            layout.showCircle = true;
			layout.isLockedOnScreen = false;
			layout.name = name;
            layout.CursorPos = pos.Value;
			CursorLayout = layout;
            this.AttachedWaveform = AttachedWaveform;
            // The block number is fixed at construction and exposed read-only through BlockNr.
            _blockNr = blockNr;
		}


        public override bool OnlyDrawBullet
        {
            // Always true, which makes GetAttachedWfmCursoirPoint compute points even when the
            // horizontal line is off.
            get { return true; }
        }

        public int BlockNr
        {
            get { return _blockNr; }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the waveform before base disposal; after this GetValue returns NaN and
            // GetAttachedWfmCursoirPoint returns null.
            AttachedWaveform = null;
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public PlotLabel Label
        {
            get { return _label; }
            set { _label = value; }
        }

        protected override void OnDataChanged()
        {
            if (Label != null)
                Label.InvalidateElement();
        }

        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, Graph.Drawing.MouseState mouseState)
        {
            return base.MouseDown(e, point, isSender, mouseState);
        }
        
        /// <summary>
        /// NaN when no waveform is attached or no sample exists at the cursor X for this block;
        /// otherwise the first value.
        /// </summary>
        public override double GetValue()
        {
            if (AttachedWaveform == null)
                return Double.NaN;

            var ys = AttachedWaveform.GetYFromX(GetPosition(), BlockNr);
            if (ys == null || ys.Length == 0)
                return Double.NaN;

            return ys[0];
        }

        public override float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal)
        {
            // Any exception in the lookup yields an empty array, so callers simply get no point.
            try
            {
                 //Duals with different sample rates:
                var differentBlockSampleRate = false;
                // Sample rates are compared only when there is more than one block, and only
                // between blocks 0 and 1.
                if (waveform != null && waveform.DataSource != null && waveform.DataSource.NrOfBlocks>1)
                {
                    var tmd0 = waveform.DataSource.TryGetTimeMetaData(0);
                    var tmd1 = waveform.DataSource.TryGetTimeMetaData(1);
                    if (tmd0 != null && tmd1 != null)
                        differentBlockSampleRate = (tmd0.SampleRateHertz != tmd1.SampleRateHertz);
                }

                // In HiSpeed or Zoom mode the flag is true only for a TransAsAxis in one of the
                // two trigger-relative modes; in every other display mode it is true.
                var isInZoomedShotView = false;
                if (Plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.HiSpeed || Plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Zoom)
                {
                    //Special case:zoomed shot view assumes samples for all blocks on same x coordinates.
                    var xAxis = Plot.GetXAxis() as TransAsAxis;
                    if (xAxis != null)
                    {
                        isInZoomedShotView = xAxis.AxisMode == TransAsXAxisMode.TimeZeroAtTrigger
                                             || xAxis.AxisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay;
                    }
                }
                else
                {
                    isInZoomedShotView = true;
                }

                if (differentBlockSampleRate)
                {
                    // With mixed rates, a block-0 cursor or the zoomed view reads its own block
                    // directly and takes the first value.
                    if (BlockNr==0 || isInZoomedShotView)
                    {
                        var ys0 = waveform.GetScreenYFromX(xReal, BlockNr, false);
                        if (ys0 == null || ys0.Length == 0)
                            return new float[0] {};
                        return new float[] {ys0[0]};
                    }
                    
                    // different sampleRates at 0 and 1 (or 2 or 3)
                    var blockNrsWithoutDual = GetBlockNrWithoutDual();
                    int foundBlock = -1;
                    if (blockNrsWithoutDual != null && blockNrsWithoutDual.Length > 0)
                        foundBlock = blockNrsWithoutDual[blockNrsWithoutDual.Length - 1]; //select highest blocknr
                    if (foundBlock < 0)
                        return new float[] { };

                    var ys1 = base.GetYPointsFromX(waveform, xReal, foundBlock);
                    if (ys1.Length == 0)
                        return new float[] { };
                    return new float[] { ys1[ys1.Length - 1] };
                }

                if (isInZoomedShotView)
                {
                    var ys = waveform.GetScreenYFromX(xReal, BlockNr, false);
                    if (ys == null || ys.Length == 0)
                        return new float[0] { };
                    return new float[] { ys[0] };
				}

                // Same rates outside the zoomed view: the base lookup over all blocks, first
                // value.
                var baseYs = base.GetYPointsFromX(waveform, xReal);
                if (baseYs == null || baseYs.Length == 0)
                     return new float[0] { };
                return new float[] { baseYs[0] };
            }
            catch (Exception)
            {
                return new float[] {};
            }
		}

        public override float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal, int blockNr)
        {
            // This overload reads at the cursor position, not xReal; a negative block number means
            // no block filter.
            if (blockNr < 0)
                return waveform.GetScreenYFromX(GetPosition(), false);
            return waveform.GetScreenYFromX(GetPosition(), blockNr, false);
        }

        /// <summary>
        /// Returns all blocknrs that are attached to the waveform without the dual (block 0).
        /// </summary>
        /// <returns></returns>
        public int[] GetBlockNrWithoutDual()
        {
            var listBlockNrs = new List<int>(GetBlockNr());
            // Remove drops only the first 0 and keeps the order of the rest; e.g. [0,2,1] becomes
            // [2,1].
            listBlockNrs.Remove(0); //0=dual
            return listBlockNrs.ToArray();
        }

        public override int[] GetBlockNr()
        {
            // Block numbers present at the cursor's current position.
            return AttachedWaveform.GetBlockNumbers(GetPosition());
        }        

        public override PointF[] GetAttachedWfmCursoirPoint()
        {
            if (AttachedWaveform == null)
                return null;
            
            // Each point uses the cursor's screen X and one non-NaN Y; the result is empty when
            // the attached waveform is invisible or not among the plot's waveforms.
            double xS = ScreenPos();
            RectangleF r = InnerBounds;
            List<PointF> points = new List<PointF>();
            if (showHorizontalLine || OnlyDrawBullet)
            {
                foreach (TpcWaveformBase wfm in Plot.GetWaveforms())
                {
                    // Matched by Equals against the plot's waveform list.
                    if (!wfm.IsInvisible() && AttachedWaveform.Equals(wfm)) 
                    {
                        double xReal = GetPosition();
                        float[] ySs = this.GetYPointsFromX(wfm, xReal);
                        foreach (float yS in ySs)
                        {
                            if (!float.IsNaN(yS))
                            {
                                points.Add(new PointF((float)xS, (float)yS));
                            }
                        }
                    }
                }
            }

            return points.ToArray();
        }
		
		/// <summary>
		/// Get the nearest sampling point, using only the dual or only the non-dual blocks for ECR waveforms.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="direction"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		protected override double GetNearestSamplePoint(double position, TpcWaveformBase.SampleDirection direction, TpcWaveformBase.SamplePointType type)
		{
            // Only TpcYTWaveformBase instances can be in ECR mode.
            var isECRWfm = false;
            if (AttachedWaveform is TpcYTWaveformBase)
            {
                var ytWfm = (TpcYTWaveformBase) AttachedWaveform;
                isECRWfm = ytWfm.IsECRMode;
            }
            
            // The incoming type is always replaced: an ECR cursor on block 0 snaps to dual
            // samples, other ECR blocks to non-dual ones, and non-ECR waveforms to all samples.
            if (isECRWfm && BlockNr == 0)
		    {
                type = TpcWaveformBase.SamplePointType.OnlyDual;
		    }
            else if (isECRWfm && BlockNr != 0)
		    {
                type = TpcWaveformBase.SamplePointType.WithoutDual;
		    }
		    else
		    {
                type = TpcWaveformBase.SamplePointType.All;
		    }
            return base.GetNearestSamplePoint(position, direction, type);
		}

        public override void CopyToClipboard()
        {
            // Copies whichever element is tagged; nothing happens if it is neither a label nor an
            // arrow indicator.
            PlotLabel l=TagDrawingElement as PlotLabel;
            ArrowMeasureIndicator arrow=TagDrawingElement as ArrowMeasureIndicator;
            if(l != null )
            {
                l.CopyToClipboard();
            }
            else if (arrow != null)
            {
                arrow.CopyToClipboard();
            }

        }

        public virtual double GetXPosition()
        {
            return Position;
        } 
        
        public virtual string FormatXValue(double value, bool showUnit, NumberFormattingMode numberFormat, int numberOfDigits)
        {
            var units = "";
            if (showUnit)
                units = "";
            else
                units = "NoUnit";

            // With units, the unit comes from the waveform's XScaling axis, falling back to "s",
            // and the format string is "N" plus the digit count, e.g. "N3" for 3 digits.
            if (showUnit)
            {
                var waveform = AttachedWaveform;
                var unit = "s";
                var xAxis = waveform.XAxis as XScaling;
                if (xAxis != null)
                    unit = xAxis.XAxisSIUnit;

                var xRes = PhysicalUnit.SIUnit(unit, 1e-17, 1e19).
                    NumberToString(value, "N" + numberOfDigits.ToString());
                return xRes;
            }
            else
            {
                // Without units, formatting goes to StringUtils with the chosen mode and the
                // "NoUnit" units argument.
                return StringUtils.NumberToString(value, numberFormat, numberOfDigits, units);
            }
        }
     }
}
