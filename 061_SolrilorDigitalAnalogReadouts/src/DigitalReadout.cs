/*
 * Shows one scalar value as large digits inside a gradient panel, under a header row naming the
 * dependent window and the scalar function applied to a channel. The constructor builds a 2x2
 * grid: the first row holds the two header labels and the second holds a WaveformPanelIndicator
 * wrapping the value label. Each base notification (system configuration, scalar function,
 * waveform, curve scaling) rebuilds the function text. The CurrentValue setter reformats the value
 * label on every assignment, while NoData and ScalarError replace it with a message in a smaller
 * font.
 */
using System;
using Solrilor.Graph.Drawing;
using System.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.ScalarTables.Common;
using Solrilor.Utils;
using Solrilor.ScalarTables;
using Solrilor.DataSources;

namespace Solrilor.DigitalAnalogReadouts
{
    public class DigitalReadout : AbstractReadout
    {                
        private LabelDrawing _lbData;
        private GridLayoutDrawing _MainGrid;

        /// <summary>
        /// Shown in place of a number while no scalar function or no waveform is assigned.
        /// </summary>
        public const string NoSettings = "---.-";        
        public const float DigitalFontSize = 25.0f;
        Pen _WhitePen;
        Pen _RedPen;
                       
        public DigitalReadout(Solrilor.Plots.IExternDisplayElements externElements)
            : base(externElements)
        {
            Type = AbstractReadoutType.DigitalReadout;
            EnableBorder = true;
            BorderType = Graph.Drawing.BorderType.Simple;
            BorderColor = Color.White;
            BorderThickness = 0.25f;

            // The first row auto-sizes for the two header labels; the second row holds the value
            // panel.
            _MainGrid = new GridLayoutDrawing(2, 2);
            _MainGrid.SetPadding(1.0f);
            _MainGrid.SetMargin(1.0f);            
            _MainGrid.Rows[0].Height = 6.5f;
            _MainGrid.Rows[0].Type = SizeType.AutoSize;

            _MainGrid.Add(LbDependentWindow, 0, 0);
            _MainGrid.Add(LbScalarFunc, 0, 1);
                      
            WaveformPanelIndicator panelIndicator = new WaveformPanelIndicator(this);
            panelIndicator.DockStyle = DockStyle.Fill;
            _MainGrid.Add(panelIndicator, 1, 1,0,2);

            GridLayoutDrawing dataGrid = new GridLayoutDrawing(1, 1);
            _lbData = new LabelDrawing(NoSettings);
            _lbData.DockStyle = DockStyle.Fill;
            _lbData.ContentAlignment = Graph.Layout.ContentAlignment.MiddleRight;
            _lbData.Font = new Font("Arial", DigitalFontSize);
            dataGrid.Add(_lbData, 0, 0);
            // Set only after _lbData exists, because the CurrentValue override writes to that
            // label.
            NrOfDigits = 4;
            CurrentValue = 0.0;
           
            panelIndicator.Add(dataGrid);
            Add(_MainGrid);         
        }

        /// <summary>
        /// Hiding collapses column 0 to zero width and hides the first menu item. Showing gives
        /// column 0 50 percent of the width, with a minimum of 5.
        /// </summary>
        public override bool ShowDependentWindow
        {
 	         get
            {
                return base.ShowDependentWindow;
            }
             set
            {
                base.ShowDependentWindow = value;
                if (value == false)
                {
                    _MainGrid.Columns[0].MinimumWidth = 0;
                    _MainGrid.Columns[0].Type = SizeType.AutoSize;
                    _MainGrid.Columns[0].Width = 0;
                    ReadoutMenuStrip.Items[0].Visible = false;
                }
                else
                {
                    _MainGrid.Columns[0].MinimumWidth = 5;
                    _MainGrid.Columns[0].Type = SizeType.Percent;
                    _MainGrid.Columns[0].Width = 50;
                    ReadoutMenuStrip.Items[0].Visible = true;
                }
            }
        }

        protected override void OnSystemConfigurationChanged()
        {
            SetScalarFunctionText();
        }

        protected override void OnScalarFunctionChanged(ScalarFunction func)
        {
            SetScalarFunctionText();                      
        }

        protected override void OnDependentWindowChanged(Solrilor.Plots.WaveformDisplay display)
        {
            // A null display leaves the previous title in place.
            if (LbDependentWindow != null && display != null)
            {                
                LbDependentWindow.Text = display.Title;
            }
        }

        public override void CurveScalingChangedEvent(object sender, EventArgs e)
        {
            SetScalarFunctionText();
        }

        protected override void OnWaveformChanged(Solrilor.Plots.TpcWaveformBase wfm)
        {
            SetScalarFunctionText();
        }

        /// <summary>
        /// A function with ID None shows only the abbreviation. Otherwise the channel name starts
        /// as the data source's Name_BI; for YT waveforms it is replaced by the input's ChName
        /// attribute or by the file source's Name. A non-empty formula name wraps the result:
        /// formula Diff, abbreviation Max and channel CH1 give Diff(Max(CH1)), and without a
        /// formula the text is Max(CH1). If neither branch applies, the label keeps its text.
        /// </summary>
        void SetScalarFunctionText()
        {
            try
            {
                if (LbScalarFunc != null && ScalarFunc != null && ScalarFunc.ID == SFuncID.None)
                {
                    LbScalarFunc.Text = Abbreviation;
                }
                else if (LbScalarFunc != null && Waveform != null && Waveform.DataSource != null)
                {                                        
                    string channelAbbreviation = Waveform.DataSource.Name_BI;
                    string formulaString = null;

                    if (Waveform is Solrilor.Plots.TpcYTWaveformBase)
                    {                        
                        Plots.TpcYTWaveformBase yt = (Waveform as Solrilor.Plots.TpcYTWaveformBase);
                        TpcInputDataSource dataSource = yt.DataSource as TpcInputDataSource;
                        Tpc5FileDataSource tpc5DataSource = yt.DataSource as Tpc5FileDataSource;

                        if (dataSource != null)
                        {
                            channelAbbreviation = dataSource.Input.GetAttribute("ChName");
                        }
                        else if (tpc5DataSource != null)
                        {
                            channelAbbreviation = tpc5DataSource.Name;                           
                        }
                        formulaString = yt.FormulaName;
                    }

                    if (!string.IsNullOrEmpty(formulaString))
                    {
                        LbScalarFunc.Text = formulaString + "(" + Abbreviation + "(" + channelAbbreviation + "))";
                    }
                    else
                    {
                        LbScalarFunc.Text = Abbreviation + "(" + channelAbbreviation + ")";
                    }
                }
            }
            catch (Exception)
            {                
                // Any exception while reading the sources shows the channel as a question mark,
                // e.g. Max(?).
                LbScalarFunc.Text = Abbreviation + "(" + "?" + ")";
            }
        }
        
        /// <summary>
        /// Pens are created here and disposed in FreeDrawingResources.
        /// </summary>
        protected override void AllocateDrawingResources()
        {
            _WhitePen = new Pen(Brushes.White, 0.25f);            
            _RedPen = new Pen(Brushes.Red, 1.0f);
        }

        protected override void FreeDrawingResources()
        {
            _WhitePen.Dispose();            
            _RedPen.Dispose();
        }

        public override double CurrentValue
        {
            get
            {
                return base.CurrentValue;
            }
            set
            {
                base.CurrentValue = value;

                // Formatted from the value just stored, using the base's unit, digit count,
                // engineering mode and number format.
                String stringValue = FormatNumber(CurrentValue, Unit, NrOfDigits, EngineeringMode, NumberFormat);

                // Without a scalar function or a waveform, the placeholder replaces the number.
                if (ScalarFunc == null || Waveform == null)
                {
                    _lbData.Text = NoSettings;                   
                }
                else
                {
                    // Restores the 25-point size that NoData and ScalarError reduce to 15.
                    _lbData.FontSize = DigitalFontSize;
                    _lbData.Text = stringValue;
                }                
            }
        }

        protected override void NoData()
        {
            // Smaller font for the message; the next value shown through CurrentValue restores the
            // digit size.
            _lbData.FontSize = 15.0f;
            _lbData.Text = ResScalarFunctions.NoData;            
        }

        protected override void ScalarError(string message)
        {
            _lbData.FontSize = 15.0f;
            _lbData.Text = message;            
        }
        
        protected override void OnDraw(DrawingContext c)
        {

            // Paints a gradient behind the value label before the base draws the children, so the
            // digits end up on top.
            RectangleF Bounds = _lbData.InnerBounds;
            PointF center = DrawingHelper.GetCenterPoint(Bounds);

            // The gradient runs vertically from bottom to top; the blend below replaces the two
            // end colors given here.
            System.Drawing.Drawing2D.LinearGradientBrush grBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
             new PointF(Bounds.X, Bounds.Bottom),
             new PointF(Bounds.Left, Bounds.Top),
             Color.FromArgb(175, Waveform != null ? Waveform.Color : Color.LightGray),
             Color.FromArgb(150, Color.Black));


             System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend();
            // Waveform color, or LightGray without a waveform, at alpha 175 fills the bottom and
            // top 10%, and black fills the middle 80%.
            cblend.Colors = new Color[] {Color.FromArgb(175, Waveform != null ? Waveform.Color : Color.LightGray),
                Color.Black,Color.Black,Color.FromArgb(175, Waveform != null ? Waveform.Color : Color.LightGray)};
            cblend.Positions = new float[] {0.0f, 0.1f,0.9f, 1.0f }; 

            grBrush.InterpolationColors = cblend;

            c.graphics.FillRectangle(grBrush, Bounds);                        
            // A new brush is made on each draw, so it is disposed right after the fill.
            grBrush.Dispose();
            
            base.OnDraw(c);
            return;
        }
    }
}
