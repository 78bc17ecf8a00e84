/*
 * Panel that paints a vertical gradient behind its children, tinted with the readout's waveform
 * color, and then lets the base panel draw them. The color is read on each draw, so it follows
 * waveform changes, and LightGray is used when there is no waveform.
 */
using Solrilor.Graph.Layout;
using Solrilor.Graph.Drawing;
using System.Drawing;
using Solrilor.Utils;

namespace Solrilor.DigitalAnalogReadouts
{
    public class WaveformPanelIndicator : PanelDrawing
    {
        AbstractReadout _readout;
        public WaveformPanelIndicator(AbstractReadout readout)
        {
            _readout = readout;
        }
        protected override void OnDraw(DrawingContext c)
        {
            RectangleF Bounds = InnerBounds;
            PointF center = DrawingHelper.GetCenterPoint(Bounds);
            
            System.Drawing.Drawing2D.LinearGradientBrush grBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
             new PointF(Bounds.X, Bounds.Bottom),
             new PointF(Bounds.Left, Bounds.Top),
             Color.FromArgb(175, _readout.Waveform != null ? _readout.Waveform.Color : Color.LightGray),
             Color.FromArgb(150, Color.Black));


            System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend();
            // Tint at alpha 175 over the bottom and top 10%, black in between; this blend
            // overrides the constructor's end colors.
            cblend.Colors = new Color[] {Color.FromArgb(175, _readout.Waveform != null ? _readout.Waveform.Color : Color.LightGray),
                Color.Black,Color.Black,Color.FromArgb(175, _readout.Waveform != null ? _readout.Waveform.Color : Color.LightGray)};
            cblend.Positions = new float[] {0.0f, 0.1f,0.9f, 1.0f }; 

            grBrush.InterpolationColors = cblend;

            c.graphics.FillRectangle(grBrush, Bounds);                        
            // A fresh brush is made on every draw, so it is disposed right after filling.
            grBrush.Dispose();

            base.OnDraw(c);
        }
    }
}
