/*
 * Shows a value as a red horizontal bar that grows from a zero line between Min and Max, with a
 * tick scale underneath. LevelReadout builds a two-by-two grid. Its top row, 6.5 units high, holds
 * the dependent-window and scalar-function labels, and its lower row holds a
 * WaveformPanelIndicator. Inside that indicator, a two-row grid stacks a Level bar over a 10-unit
 * Scale. Level and Scale read Min, Max, ZeroLine, CurrentValue and NrOfDigits from the readout
 * each time they prepare or draw. A "Set levels" menu entry lets the user edit Min and Max in a
 * dialog.
 */
namespace Solrilor.DigitalAnalogReadouts
{
    using Solrilor.Graph.Drawing;
    using Solrilor.Graph.Layout;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using Solrilor.Plots;
    using Solrilor.ScalarTables.Common;
    using Solrilor.Utils;
    using Solrilor.Utils.Collections;
    using Solrilor.Utils.Extensions;
    using Solrilor.Graph;

    public class LevelReadout:AbstractReadout
    {
        private GridLayoutDrawing _grid;
        private GridLayoutDrawing _MainGrid;
        private Level _level;
        private Scale _scale;
        /// <summary>
        /// The bar grows from this value; the setter requests a redraw so the bar and scale follow
        /// it.
        /// </summary>
        private double _ZeroLine = 0.0;
       

        public double ZeroLine
        {
            get { return _ZeroLine; }
            set { _ZeroLine = value; NeedsRedraw(); }
        }

        public LevelReadout(IExternDisplayElements externElements)
            : base(externElements)
        {
            Type = AbstractReadoutType.LevelReadout;
            // Scale labels use this as their number of significant digits.
            NrOfDigits = 1;
            EnableBorder = true;
            BorderType = BorderType.Round;
            BorderColor = Color.White;
            BorderThickness = 0.25f;

            // With a range of -5 to 5 and a value of 0 at the zero line, the bar starts with zero
            // width.
            Min = -5.0;
            Max = 5.0;
            CurrentValue = 0;
            _MainGrid = new GridLayoutDrawing(2, 2);
            _MainGrid.DockStyle = DockStyle.Fill;
            _MainGrid.SetPadding(1.0f);
            _MainGrid.SetMargin(1.0f);
            _MainGrid.Rows[0].Height = 6.5f;
            _MainGrid.Rows[0].Type = SizeType.Absolute;

            _MainGrid.Add(LbDependentWindow, 0, 0);
            _MainGrid.Add(LbScalarFunc, 0, 1);
            WaveformPanelIndicator _value = new WaveformPanelIndicator(this);

            _value.DockStyle = DockStyle.Fill;
            _MainGrid.Add(_value, 1, 1,0,2);

            _grid = new GridLayoutDrawing(2, 1);

            _grid.MarginTop = 4;
            _grid.MarginBottom = 4;
            
            _grid.DockStyle = DockStyle.Fill;
            // The scale row is fixed at 10 units, and the bar row takes the rest of the height.
            _grid.Rows[1].Height =10;
            _grid.Rows[1].Type = SizeType.Absolute;
            _grid.DockStyle = DockStyle.Fill;

            
            _value.Add(_grid);

            _level = new Level(this);
            _level.DockStyle = DockStyle.Fill;
            _level.MarginTop = 1f;
            _level.MarginLeft = 2f;
            _level.MarginRight = 2f;
            _grid.Add(_level, 0, 0);
            _scale = new Scale(this);
            _scale.DockStyle = DockStyle.Fill;
            _scale.MarginTop = 0.5f;
            _scale.MarginLeft = 2f;
            _scale.MarginRight =2f;
            _grid.Add(_scale, 1, 0);
          
            Add(_MainGrid);

            // Adds to the menu inherited from the base readout.
            ReadoutMenuStrip.Items.Add("Set levels", null, SetLevels);
        }

        /// <summary>
        /// Sets the inner grid's top and bottom margins to 10% of the main grid's height before the
        /// base lays out the children; a height of 40 gives margins of 4. The height read here is
        /// the value before this layout pass.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            _grid.MarginTop = _MainGrid.Height * 0.1f;
            _grid.MarginBottom = _MainGrid.Height * 0.1f;
            base.SetDrawingBounds(bounds, c);
        }

      

        private void SetLevels(object sender, EventArgs e)
        {
            // The using block disposes the dialog after it closes.
            using (LevelMinMax limitsForm = new LevelMinMax())
            {
                limitsForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                limitsForm.Min = Min;
                limitsForm.Max = Max;

                System.Windows.Forms.DialogResult result = limitsForm.ShowDialog(DrawingSurface.DrawingControl);
                // Only OK applies changes, and a NaN from the dialog leaves that limit as it was.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    if (!Double.IsNaN(limitsForm.Min))
                    {
                        Min = limitsForm.Min;
                    }
                    if (!Double.IsNaN(limitsForm.Max))
                    {
                        Max = limitsForm.Max;
                    }
                }
            }

        }

        protected override void OnScalarFunctionChanged(ScalarFunction func)
        {
            SetScalarFunctionText();
        }

        /// <summary>
        /// A null display leaves the previous label text in place.
        /// </summary>
        protected override void OnDependentWindowChanged(WaveformDisplay display)
        {
            if (LbDependentWindow != null && display != null)
            {
                LbDependentWindow.Text = display.Title;
            }
        }

        protected override void OnWaveformChanged(TpcWaveformBase wfm)
        {
            SetScalarFunctionText();
        }

        /// <summary>
        /// Builds the label as the abbreviation followed by the source name in parentheses, for
        /// example "Avg(CH1)"; it is skipped while the label, waveform or data source is null.
        /// </summary>
        void SetScalarFunctionText()
        {
           
            if (LbScalarFunc != null && Waveform!=null && Waveform.DataSource!=null)
            {
                LbScalarFunc.Text = Abbreviation + "(" + Waveform.DataSource.Name_BI + ")";
            }
        }

    }

    /// <summary>
    /// Red bar whose extent runs from the ZeroLine position to the CurrentValue position, both
    /// given as fractions of the Min to Max range.
    /// </summary>
    public class Level : DrawingElement
    {
        private LevelReadout _readout;


        public Level(LevelReadout readout)
        {
            _readout = readout;
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);
            // With Min -5, Max 5, ZeroLine 0 and a value of 2.5, width is 0.75 and zeroLine is
            // 0.5, so the bar covers 50% to 75% of the inner width.
            float width = (float)((_readout.CurrentValue - _readout.Min) / (_readout.Max - _readout.Min));
            float zeroLine = (float)((_readout.ZeroLine - _readout.Min) / (_readout.Max - _readout.Min));

            RectangleF borderRect;
            // For values below the zero line the rectangle starts at the value; at -2.5 it covers
            // 25% to 50%, which keeps the rectangle width positive.
            if (width < zeroLine)
            {
               borderRect = new RectangleF(InnerBounds.X + InnerBounds.Width * width, InnerBounds.Y, InnerBounds.Width * zeroLine - InnerBounds.Width * width, InnerBounds.Height);
            }

            else
            {
                borderRect = new RectangleF(InnerBounds.X +InnerBounds.Width*zeroLine, InnerBounds.Y, InnerBounds.Width*width-InnerBounds.Width*zeroLine , InnerBounds.Height);
            }

           
            // A new brush is created and disposed on each draw.
            using (Brush b = new SolidBrush(Color.Red))
            {
                c.graphics.FillRectangle(b, borderRect);
            }
            

        }
    }

    /// <summary>
    /// Tick marks with value labels placed at the same horizontal positions as the Level bar,
    /// because both use the readout's Min and Max.
    /// </summary>
    public class Scale: DrawingElement
    {
        private LevelReadout _readout;
        private Pen WhitePen;
        private Font font;
        private List<Mark> list = new List<Mark>();
      

        public Scale(LevelReadout readout)
        {
            _readout = readout;
        }



        /// <summary>
        /// Maps the value linearly across the inner width and returns a tick 2 units tall from the
        /// top edge. With Min -5, Max 5, inner X 10 and width 100, the value 0 lands at x 60.
        /// </summary>
        private ValuePair<PointF, PointF> CalculateTxtScreenCoordinates(double value,bool MajorLine)
        {
            float percentage = (float)((value - _readout.Min) / (_readout.Max - _readout.Min));
            float xStart = InnerBounds.X + InnerBounds.Width * percentage;
            float yStart = InnerBounds.Y ;
            float xStop = xStart;
            float yStop = yStart + 2;

            return new ValuePair<PointF, PointF>(new PointF(xStart, yStart), new PointF(xStop, yStop));
       }



        /// <summary>
        /// Rebuilds the marks on every prepare pass, so changes to Min, Max or ZeroLine show at the
        /// next draw. There are eight marks: Min, three equal steps up to ZeroLine, three equal
        /// steps up to Max, then Max again. For -5, 0 and 5 this gives -5, -3.33, -1.67, 0, 1.67,
        /// 3.33, 5 and 5.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            base.OnPrepareDrawing(c, pass, out ok);

            list.Clear();

            list.Add(new Mark(_readout.Min, CalculateTxtScreenCoordinates(_readout.Min, true)));

            int divisions = 3;
            double divider = (_readout.ZeroLine - _readout.Min)/divisions;
            double actualPos = _readout.Min;

            for(int i=0;i<divisions;i++)
            {
                actualPos += divider;
                list.Add(new Mark(actualPos, CalculateTxtScreenCoordinates(actualPos, true)));
            }

            divider = (_readout.Max - _readout.ZeroLine) / divisions;
            actualPos = _readout.ZeroLine;
           

            for (int i = 0; i < divisions; i++)
            {
                actualPos += divider;
                list.Add(new Mark(actualPos, CalculateTxtScreenCoordinates(actualPos, true)));
            }
            

            list.Add(new Mark(_readout.Max, CalculateTxtScreenCoordinates(_readout.Max, true)));
        }



        /// <summary>
        /// Pen and font are created here and released in FreeDrawingResources.
        /// </summary>
        protected override void AllocateDrawingResources()
        {
            WhitePen = new Pen(Brushes.White, 0.25f);
            font = new Font("Arial", 10);
            
        }

        protected override void FreeDrawingResources()
        {
            WhitePen.Dispose();
            font.Dispose();
        }

        /// <summary>
        /// Draws each tick, then centers its label horizontally under the tick's lower end.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);

            foreach (var mark in list)
            {
                c.graphics.DrawLine(WhitePen, new PointF(mark.ScreenValues.Value1.X, mark.ScreenValues.Value1.Y), new PointF(mark.ScreenValues.Value2.X, mark.ScreenValues.Value2.Y));
                string txt = StringUtils.NumberToString(mark.Value, NumberFormattingMode.SignificantDigits, _readout.NrOfDigits);
                SizeF txtsize = GraphicsHelper.MeasureDisplayString(c.graphics, txt, font);
                c.graphics.DrawString(txt, font, Brushes.White, new PointF(mark.ScreenValues.Value2.X - txtsize.Width/2, mark.ScreenValues.Value2.Y));
                
            }
        }
    }

    }
