/*
 * Vertical cursor tied to a slice window. It draws a line at its screen position in the attached
 * waveform's colour, plus a small round marker where that line crosses each waveform in the
 * window. Marker heights come from each waveform's GetScreenYFromX at the cursor position. Hit
 * testing accepts points within 2 units either side of the line and strictly inside the inner
 * bounds. The pointer over it is always the horizontal resize arrow.
 */
using System;
using System.Collections.Generic;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using System.Drawing;
using Solrilor.Graph;
using Solrilor.Utils.Command;
using Solrilor.Graph.DataDependency;

namespace Solrilor.Plots
{
    /// <summary>
	/// Can be attached to a transient waveform(s).
	/// </summary>
	public class SliceCursor : AbstractCursor {

        private SliceWindow _window;

        public SliceCursor(CursorType type, ValueHolder<double> pos, CartesianAxisScaling scale,
			Color color, string name, CommandStack commandStack, TransASPlotBase plot,
			TpcWaveformBase attachedWfm, SliceWindow window
			)
			: base(type, pos, scale, color, name, commandStack, plot, attachedWfm){
		
			this.ZOrder = 101;
			this.Window = window;
			this.MoveCursorFromSampleToSample = true;
		}

        /// <summary>
        /// Always reads null; assigned values are dropped.
        /// </summary>
        public override Object CursorLayout
        {
            get
            {
                return null;
            }
            set
            {

            }
        }
		
		public SliceWindow Window {
			get { return this._window; }
			private set { this._window = value; }
		}
	
		protected override void OnDraw(DrawingContext c)
		{
			base.OnDraw(c);
						
			Graphics g = c.graphics;

            RectangleF ib = InnerBounds;

			double scx = this.ScreenPos();

            using (var blueBrush = new SolidBrush(Color.LightGray))
            using (Pen scp = new Pen(Plot.WhiteBackground ? Color.Blue : Color.Yellow, 0.25f)) //size in mm 
            using (Pen wp = new Pen(this.AttachedWaveform.Color, 0.35f)) //size in mm 
            {
				g.DrawLine(wp, (float)scx,ib.Top, (float)scx,ib.Bottom);
				foreach(TpcWaveformBase wfm in this.Window.GetIncludedWaveforms()){
					// Only the first y value gets a marker; a waveform that returns no value at
					// this position gets none.
					float[] y = this.GetYPointsFromX(wfm, 0);
					if(y.Length != 0){
						float sy = y[0];
						float r = 2.5f;
						
						
						// A 2.5-wide square centred on (scx, sy): scx 100 and sy 40 give
						// 98.75..101.25 by 38.75..41.25. The ellipse filled in it is outlined blue
						// on a white background and yellow otherwise.
						RectangleF clip = new RectangleF(
	                        (float)scx - r / 2, sy - r/2, r, r);
						
						g.FillEllipse(blueBrush, clip);
						
						g.DrawArc(scp, clip, 0, 360);
					}
				}
            }
		}

        //returns all Y-coordinates for the given x value
        //(corresponding to all blocks of data across the waveform where x is visible).
        public virtual float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal) {
            return this.GetYPointsFromX(waveform, xReal, -1);
        }

        //returns all Y-coordinates for the given x value in the given data block
        public virtual float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal, int blockNr) {
            // A negative block number reads every block, so the array can hold one y per visible
            // block; otherwise only the given block is read.
            if (blockNr < 0) return waveform.GetScreenYFromX(GetPosition(), true);
            else return waveform.GetScreenYFromX(GetPosition(), blockNr, true);
        }

        public override System.Collections.Generic.IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            double posMpx = this.ScreenPos();

            float x = ctx.X;
            float y = ctx.Y;

            const double SlopePx = 2;
            // A non-finite screen position never hits. With the line at 100, x strictly between 98
            // and 102 hits.
            if (AuxMath.IsFinite(posMpx) && x - SlopePx < posMpx && posMpx < x + SlopePx)
            {
                if (y > InnerBounds.Top)
                    if (y < InnerBounds.Bottom)
                    {
                        yield return new PointTestResult(this, 1, 1);
                    }
            }
        }

        public override System.Windows.Forms.Cursor GetCursor()
        {
            return System.Windows.Forms.Cursors.SizeWE;
        }
    }
}
