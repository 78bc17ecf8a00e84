/*
 * Draws a vertical plot cursor: a line across the plot at the cursor's x position, a crosshair
 * marker where it crosses each visible waveform, optional harmonic tick marks and optional value
 * boxes with each waveform's y value. GetCursorPoints collects the screen points (the two line
 * ends, then one point per waveform crossing) and a parallel array of waveforms, and both OnDraw
 * and PointTest consume them. In OnDraw the value boxes are measured and sorted by Y. Overlapping
 * boxes are then stacked into IntersectionGroup lists, tracked through CheckedObject wrappers,
 * before they are drawn. CursorLayout saves and restores the settings, and SetPosition snaps the
 * cursor to a sample and shifts locked cursors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.Interfaces;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Extensions;
using FontDescription = Solrilor.Utils.FontDescription;

namespace Solrilor.Plots {


  public class VerticalCursor : AbstractCursor {

    #region Special Drawing-Code
    /// <summary>
    /// Draws the marker for one waveform crossing at (xScreen, yScreen): four arms, each
    /// crosshairLineWidth long and starting circleSize away from the centre, plus an optional
    /// circle and an optional line to bounds.Left and bounds.Right. With arm length 10, circle 6
    /// and x=100, the left arm runs from 84 to 94.
    /// </summary>
    public static void RenderCursorCrosshair(DrawingContext ctx, Pen pen,
      float xScreen, float yScreen,
      RectangleF bounds, float crosshairLineWidth, float circleSize,
      bool showHorizontalLine, bool showFullHorizontalLine,
      bool onlyDrawBullet, bool showCircle) {
        float lineLength = crosshairLineWidth;

        // On a non-snapshot printer the circle size is converted with PixeltoMM, so the marker
        // keeps its size in the printer's units.
        float fCircleSize = circleSize;
        if (ctx.IsPrinter && !ctx.IsSnapshot) {
          fCircleSize = GraphicsHelper.PixeltoMM(DIP.ScreenDpi, fCircleSize);
        }

        // The arms are skipped only when showHorizontalLine is false and onlyDrawBullet is true,
        // which leaves just the circle.
        if (showHorizontalLine | !onlyDrawBullet) {
          // Horizontalstrich im Kreuz
        	ctx.graphics.DrawLine(pen, xScreen - lineLength - fCircleSize, yScreen, xScreen - fCircleSize, yScreen);
        	ctx.graphics.DrawLine(pen, xScreen + lineLength + fCircleSize, yScreen, xScreen + fCircleSize, yScreen);
          // Vertikalstrich im Kreuz
        	ctx.graphics.DrawLine(pen, xScreen, yScreen - lineLength - fCircleSize, xScreen, yScreen - fCircleSize);
        	ctx.graphics.DrawLine(pen, xScreen, yScreen + lineLength + fCircleSize, xScreen, yScreen + fCircleSize);
        }

        if (showCircle) {
          // The circle's box starts half its size left of and above the point, so it is centred on
          // the crossing.
          var circle = new RectangleF(xScreen - fCircleSize / 2, yScreen - fCircleSize / 2, fCircleSize, fCircleSize);
        	ctx.graphics.DrawEllipse(pen, circle);
        }
        
        // The full-width line stops lineLength short of the centre on each side, leaving a gap
        // around the marker.
        if (showFullHorizontalLine) {
          // Horizontalstrich
        	ctx.graphics.DrawLine(pen, new PointF(bounds.Left, yScreen), new PointF(xScreen - lineLength, yScreen));
        	ctx.graphics.DrawLine(pen, new PointF(xScreen + lineLength, yScreen), new PointF(bounds.Right, yScreen));
        }
    }
    #endregion

    /// <summary>
    /// Base arm length, and also the height in screen units of each harmonic tick built by
    /// GetHarmonicPoints.
    /// </summary>
    private const float HARMONIC_LINE_LENGTH = 10.0f;
    protected bool showVerticalLine;
    protected bool showHorizontalLine;
    protected bool showFullHorizontalLine;
    protected bool showCircle = true;

    /// <summary>
    /// OnDraw overwrites this with line width times 10 on every draw, and PointTest reads whatever
    /// value the last draw left.
    /// </summary>
    protected DIP CrosshairLineLength = (DIP)HARMONIC_LINE_LENGTH;
    /// <summary>
    /// Starts at 6, the lowest value the CircleSize setter allows.
    /// </summary>
    private DIP _circleSize = (DIP)6.0f;
    private bool _harmonic;
    private System.Drawing.Font _arialNarrowFont;

    public VerticalCursor(ValueHolder<double> pos, CartesianAxisScaling scale,
      Color color, string name, Solrilor.Utils.Command.CommandStack commandStack, TransASPlotBase plot)
      : base(CursorType.Vertical, pos, scale, color, name, commandStack, plot) {
      this.showVerticalLine = true;
      this.showHorizontalLine = true;
      this.showFullHorizontalLine = false;
      this.ShowCircle = true;

      // The cursor reacts to changes of the plot's X axis domain through
      // AxisDomainValueHolder_ChangedEvent.
      plot.XAxisDomainValueHolder.ChangedEvent += new EventHandler<HolderEventArgs<Interval<double>>>(this.AxisDomainValueHolder_ChangedEvent);
    }

    public DIP CircleSize {
    	get { return _circleSize; }
    	set {
        // Clamps the size to 6..30 DIP, so 40 becomes 30 and 2 becomes 6. Every set requests a
        // redraw, even when the value is unchanged.
        if ((float)value < 6.0f) value = (DIP)6.0f;
        if ((float)value > 30.0f) value = (DIP)30.0f;
    		_circleSize = value;
    		NeedsRedraw();
    	}
    }

    /// <summary>
    /// Builds a VerticalCursorLayout snapshot. It stores the colour as an ARGB int, the font as a
    /// FontDescription and the circle size as an int DIP value, together with the current position.
    /// </summary>
    public override object CursorLayout {
      get {
        var layout = new VerticalCursorLayout();

        layout.color = Color.ToArgb();
        layout.lineWidth = LineWidth;
        layout.name = CursorName;
        layout.shape = ShapeType;

        layout.showVerticalLine = this.showVerticalLine;
        layout.showHorizontalLine = this.showHorizontalLine;
        layout.showFullHorizontalLine = this.showFullHorizontalLine;
        layout.showCircle = this.ShowCircle;
        layout.CircleSize = this.CircleSize.DIPValueInt;

        layout.isLockedOnScreen = this.IsLockedOnScreen;
        layout.lockedScreenPos = this.LockedScreenPos;

        layout.NumberFormat = this.NumberFormat;
        layout.NumberOfDigits = this.NumberOfDigits;
        layout.ShowUnit = this.ShowUnit;
        layout.font = new FontDescription(Font.FontFamily.Name, Font.SizeInPoints, Font.Style);
        layout.MeasureIndicatorEnabled = this.MeasureIndicatorEnabled;
        layout.MoveCursorToSample = this.MoveCursorFromSampleToSample;

        layout.CursorPos = GetPosition();

        return layout;
      }
      set {
        // Anything that is not a VerticalCursorLayout is ignored. Colour, line width and shape are
        // written straight to fields, while the rest go through property setters that request
        // redraws, and CircleSize is clamped again.
        if (value is VerticalCursorLayout) {
          VerticalCursorLayout layout = (VerticalCursorLayout)value;

          color = Color.FromArgb(layout.color);
          lineWidth = layout.lineWidth;
          this.CursorName = layout.name;
          this.shapeType = layout.shape;

          this.showVerticalLine = layout.showVerticalLine;
          this.showHorizontalLine = layout.showHorizontalLine;
          this.showFullHorizontalLine = layout.showFullHorizontalLine;
          this.ShowCircle = layout.showCircle;
          this.CircleSize = (DIP)layout.CircleSize;

          this.IsLockedOnScreen = layout.isLockedOnScreen;
          this.LockedScreenPos = layout.lockedScreenPos;

          this.NumberFormat = layout.NumberFormat;
          this.NumberOfDigits = layout.NumberOfDigits;
          this.ShowUnit = layout.ShowUnit;
          // An empty font description falls back to Arial Narrow at 12.
          this.Font = layout.font.IsEmpty ? new Font("Arial Narrow", 12) : layout.font.CreateFont();
          this.MeasureIndicatorEnabled = layout.MeasureIndicatorEnabled;
          this.MoveCursorFromSampleToSample = layout.MoveCursorToSample;
      
		  // The position is restored only when the layout holds one. SetPosition runs after every
		  // other setting, so it works with the restored lock and sample settings in place.
		  if(layout.CursorPos != null) {
		    SetPosition((double)layout.CursorPos);
		  }
        }
      }
    }
    /// <summary>
    /// Always false here. When true, GetCursorPoints collects waveform crossings even with the
    /// horizontal line hidden, and the crosshair arms are dropped if the horizontal line is off.
    /// </summary>
    public virtual bool OnlyDrawBullet {
      get {
        return false;
      }
    }

    public bool ShowVerticalLine {
      get { return showVerticalLine; }
      set { showVerticalLine = value; NeedsRedraw(); }
    }

    public bool ShowHorizontalLine {
      get { return showHorizontalLine; }
      set { showHorizontalLine = value; NeedsRedraw(); }
    }

    public bool ShowFullHorizontalLine {
      get { return showFullHorizontalLine; }
      set { showFullHorizontalLine = value; NeedsRedraw(); }
    }

    public bool ShowCircle {
      get { return showCircle; }
      set { showCircle = value; NeedsRedraw(); }
    }

    public bool Harmonic {
      get { return _harmonic; }
      set { _harmonic = value; NeedsRedraw(); }
    }

    protected override void AllocateDrawingResources() {
      // The cursor-name label in OnDraw uses this font.
      _arialNarrowFont = new Font("Arial Narrow", 8.0f);
    }

    protected override void FreeDrawingResources() {
      if (_arialNarrowFont != null) {
        _arialNarrowFont.Dispose();
      }
    }

    /// <summary>
    /// Stops early when the cursor's screen position is not finite or lies outside -1000..1000.
    /// Otherwise it draws the line, the markers, the ticks and the value boxes in that order.
    /// </summary>
    protected override void OnDraw(DrawingContext c) {
      var realPos = ScreenPos();
      if (!AuxMath.IsFinite(realPos)) return;
      if ((realPos < -1000.0) || (realPos > 1000.0)) return;

      var cursorPoints = GetCursorPoints(realPos);

      // cursorPoints[0] holds the top and bottom line ends at indexes 0 and 1, then one crossing
      // per waveform. cursorPoints[1] is the waveform array with matching indexes.
      var points = (PointF[])cursorPoints[0];

      // The harmonic ticks start at the Y of the line's top end.
      var harmonicPoints = GetHarmonicPoints(points[0].Y);

      var bounds = new[] { new PointF(InnerBounds.Left, 0), new PointF(InnerBounds.Right, 0) };
      // The colour is made to contrast with the plot. On non-snapshot printers white is replaced
      // by black so the cursor still shows on paper.
      var clr = TransASPlotBase.MakeContrast(this, this.color);

      if (c.IsPrinter && !c.IsSnapshot && clr == Color.White) {
        clr = Color.Black;
      }

      // The graphics state is saved and the lineWidth field is overwritten with a converted width.
      // Both are put back at the end of the method, so the stored width stays in DIP.
      GraphicsState gstate = c.graphics.Save();
      float lineW = lineWidth;
      if (c.IsPrinter && !c.IsSnapshot) {
        lineWidth = GraphicsHelper.PixeltoMM(DIP.ScreenDpi, lineWidth);
      }
      else {
        // On screen the width is converted from DIP to pixels. The points are mapped from device
        // to page space, the page unit is switched to pixels, and the points are mapped back, so
        // they match pixel-unit drawing.
        lineWidth = DIP.ToPixelsF(lineWidth);
        GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Device, CoordinateSpace.Page, points);
        GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Device, CoordinateSpace.Page, bounds);
        // The harmonic array is transformed only when it holds at least one tick, which is a pair
        // of points.
        if (harmonicPoints.Length > 1) GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Device, CoordinateSpace.Page, harmonicPoints);
        c.graphics.PageUnit = GraphicsUnit.Pixel;
        GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Page, CoordinateSpace.Device, points);
        GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Page, CoordinateSpace.Device, bounds);
        if (harmonicPoints.Length > 1) GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Page, CoordinateSpace.Device, harmonicPoints);

      }

      using (var pen = GraphicsHelper.CreatePen(clr, lineWidth, ShapeType)) {
        // The line is drawn when showVerticalLine is set, or when no waveform crossings were found
        // (only the two ends are present).
        if (showVerticalLine || points.Length == 2) {
          // Strich durch alle Kurven
          try {
            SizeF txt_size = GraphicsHelper.MeasureDisplayString(c.graphics, CursorName, _arialNarrowFont);
            PointF tmp_p = points[0];
            // Unless cursor letters go to the status bar, the name is drawn centred on the top
            // end. The line then starts two thirds of the text height lower, so it does not run
            // through the label.
            if (!Plot.WfmDisplay.ExternDisplayElements.CursorLettersInStatusbar) {
              tmp_p = new PointF(points[0].X, points[0].Y + txt_size.Height / 1.5f);
              c.graphics.DrawText(CursorName, _arialNarrowFont, GetTxtBrush(c), tmp_p.X - txt_size.Width / 2, points[0].Y - txt_size.Height / 2);
            }
            c.graphics.DrawLine(pen, tmp_p, points[1]);
          }
          catch { }
        }
        // Crosshairs, ticks and value boxes are drawn solid, whatever dash style ShapeType gave
        // the vertical line.
        pen.DashStyle = DashStyle.Solid;

        try {
          // Arm length follows the width in drawing units: a 2 px width gives arms of 20.
          CrosshairLineLength = (DIP)(lineWidth * HARMONIC_LINE_LENGTH);

          // The loop starts at 2 to skip the two line ends.
          for (int i = 2; i < points.Length; i++) {
            var xScreen = points[i].X;
            var yScreen = points[i].Y;
                        
            RenderCursorCrosshair(c, pen,
                        xScreen, yScreen,
                        new RectangleF(bounds[0].X, 0, bounds[1].X - bounds[0].X, 0),
                        (float)CrosshairLineLength, (float)CircleSize,
                        ShowHorizontalLine, ShowFullHorizontalLine, OnlyDrawBullet, ShowCircle
            );
          }

          if (_harmonic) {
            for (int i = 0; i < harmonicPoints.Length; i += 2) {
              // harmonicPoints holds pairs, and each tick runs from point i to point i+1.
              c.graphics.DrawLine(pen, harmonicPoints[i], harmonicPoints[i + 1]);
            }
          }

          // Value boxes are drawn only while the cursor's screen position lies within the x
          // scaling's screen range.
          bool insideBounds = Plot.xScaling.ScreenRange.First <= realPos && realPos <= Plot.xScaling.ScreenRange.Last;

          // Messwertbox
          if (MeasureIndicatorEnabled && insideBounds)
          {
            var waveforms = (TpcWaveformBase[])cursorPoints[1];
            List<CheckedObject<MeasureBoxObj>> checkList = new List<CheckedObject<MeasureBoxObj>>();
            for (int i = 2; i < points.Length; i++)
            {
              // waveforms[i] belongs to points[i] because GetCursorPoints adds to both lists in
              // step.
              MeasureBoxObj mbox = new MeasureBoxObj(points[i], waveforms[i], "", SizeF.Empty);

              TpcWaveformBase waveform = mbox.waveform;
              if (waveform != null)
              {
                // The value is read at the cursor's data position. The first result is used, and
                // the value is NaN when there is none.
                double[] res = waveform.GetYFromX(GetPosition());
                double yValue = Double.NaN;
                if (res != null && res.Length > 0)
                {
                  yValue = res[0];
                }
                // When units are shown, one is appended after formatting: FormulaUnit with a
                // leading space, otherwise the amplitude metadata's PhysicalUnit with no space.
                // The text is measured again after each append.
                string unit = ShowUnit ? "" : "NoUnit";

                string tmp_txt = StringUtils.NumberToString(yValue,
                        NumberFormat, NumberOfDigits, unit
                );

                SizeF tmp_txse = GraphicsHelper.MeasureDisplayString(c.graphics, tmp_txt, Font);

                if (ShowUnit)
                {
                  if (!String.IsNullOrEmpty(waveform.FormulaUnit))
                  {
                    tmp_txt += " " + waveform.FormulaUnit;
                    tmp_txse = GraphicsHelper.MeasureDisplayString(c.graphics, tmp_txt, Font);
                  }
                  else
                  {
                    var amplitude_meta = waveform.DataSource.TryGetAmplitudeMetaData();
                    if (amplitude_meta != null)
                    {
                      tmp_txt += amplitude_meta.PhysicalUnit;
                      tmp_txse = GraphicsHelper.MeasureDisplayString(c.graphics, tmp_txt, Font);
                    }
                  }
                }

                mbox.text = tmp_txt;
                mbox.textSize = tmp_txse;
              }
            
              CheckedObject<MeasureBoxObj> co = new CheckedObject<MeasureBoxObj>(mbox,false);
              checkList.Add(co);
            }

            // Sorted by descending Y, so the boxes lowest on screen are grouped first and become
            // group leaders.
            checkList.Sort(new PointYSorter());

            //++++++Intersection+++++++++++++++++++++++++++++++++++++++++++++++++++++
            List<IntersectionGroup> groups = new List<IntersectionGroup>();
            // The gap between stacked boxes is 8 px scaled by DpiX/96, for example 12 at 144 DPI.
            // Non-snapshot printers instead use a fixed value passed through PixeltoMM.
            float lineDistance = 8.0f * (c.graphics.DpiX / 96f);
            if (c.IsPrinter && !c.IsSnapshot)
            {
              lineDistance = 50.8f;
              lineDistance = GraphicsHelper.PixeltoMM(c.graphics, lineDistance);
            }

            // Each box not yet placed becomes the leader of a new group. Boxes that overlap it
            // join the group and are stacked above the leader, or the leader joins a group that
            // one of them already belongs to.
            for (int i = 0; i < checkList.Count; i++)
            {
              CheckedObject<MeasureBoxObj> co = checkList[i];
              int n = 1;
              int totalHeight = 0;
              if (!co.IsChecked)
              {
                MeasureBoxObj outerMbox = co.Object;
                var outerX = outerMbox.point.X;
                var outerY = outerMbox.point.Y;
                int outerWidth = (int)(outerMbox.textSize.Width + 2 * pen.Width);
                int outerHeight = (int)(outerMbox.textSize.Height + 2 * pen.Width);
                totalHeight += (outerHeight + (int)lineDistance);

                // The right edge is the X plus Width of the first horizontal band's cell (0, 12),
                // with the width carried in the PointF's Y. A box that would pass this edge is
                // moved to the left of the cursor by its width plus two arm lengths.
                HorizontalBand band = Plot.GetHorizontalBands()[0];
                RectangleF rf = band.GetCellBounds(0, 12);

                var border = new PointF[1] { new PointF(rf.X, rf.Width) };

                if (!c.IsPrinter || c.IsSnapshot) {
                  border = GraphicsHelper.MMtoPixel(c.graphics, border);
                }

                if (border[0].X + border[0].Y < (outerX + outerWidth))
                {
                  outerX = outerX - outerWidth - (2 * (int)CrosshairLineLength);
                  outerMbox.point = new PointF(outerX, outerY);
                }

                Rectangle retc1 = new Rectangle((int)(outerX + (float)CrosshairLineLength), (int)(outerY - ((float)CrosshairLineLength)), outerWidth, outerHeight);
                IntersectionGroup ig = new IntersectionGroup(outerMbox);
                

                // Every box is moved to the leader's X, even one that does not overlap, so stacked
                // boxes line up in a column.
                for (int j=0; j<checkList.Count; j++) {
                  CheckedObject<MeasureBoxObj> innerCO = checkList[j];
                  MeasureBoxObj innerMbox = innerCO.Object;
                  var innerX = innerMbox.point.X;
                  var innerY = innerMbox.point.Y;
                  int innerWidth = (int)(innerMbox.textSize.Width + 2 * pen.Width);
                  int innerHeight = (int)(innerMbox.textSize.Height + 2 * pen.Width);

                  if (outerX != innerX)
                  {
                    innerX = outerX;
                    innerMbox.point = new PointF(innerX, innerY);
                  }
                  Rectangle retc2 = new Rectangle((int)(innerX + (float)CrosshairLineLength), (int)(innerY - ((float)CrosshairLineLength)), innerWidth, innerHeight);
                  
                  
                  // If the overlapped box already has a group, the leader joins that group
                  // instead. It is placed above the group's first member by the member count times
                  // (height + gap), and its own group is dropped.
                  if ((i != j) && retc1.IntersectsWith(retc2))
                  {
                    if (innerCO.Group != null)
                    {
                      float initY = innerCO.Group.Group[0].point.Y;
                      outerMbox.point = new PointF(innerX, initY - innerCO.Group.Group.Count * (outerHeight + lineDistance));
                      co.Object = outerMbox;
                      innerCO.Group.AddToGroup(outerMbox);
                      co.Group = innerCO.Group;
                      
                      ig = null;
                      break;
                    }
                    else {
                      // Otherwise the overlapped box is lifted n steps above the leader. With
                      // height 20 and gap 8, the first overlap goes 28 above and the second 56
                      // above.
                      innerMbox.point = new PointF(innerX, outerY - n * (outerHeight + lineDistance));
                      innerCO.Object = innerMbox;
                      ig.AddToGroup(innerMbox);
                      innerCO.Group = ig;
                      n++;
                      totalHeight += (outerHeight + (int)lineDistance);
                      innerCO.IsChecked = true;
                    }
                  }

                }
                if (ig != null)
                {
                  // A group's area is recorded only when the leader kept its own group.
                  ig.GroupArea = new RectangleF(outerX, outerY, outerHeight, totalHeight);
                  groups.Add(ig);
                }
                co.IsChecked = true;
              }
            }
            
            // Every grouped box gets a rounded border in its waveform's colour, filled with that
            // waveform's background colour.
            foreach (IntersectionGroup groupC in groups) {
                List<MeasureBoxObj> group = groupC.Group;
              for (int i = 0; i < group.Count; i++)
              {
                MeasureBoxObj mbox = group[i];
                TpcWaveformBase waveform = mbox.waveform;
                var x = mbox.point.X;
                var y = mbox.point.Y;

                float offsetUnderlyingWfmX = (float)CrosshairLineLength;
                using (Pen p = new Pen(waveform.Color, lineWidth))
                {
                  float lw = p.Width;
                  float w1 = mbox.textSize.Width + 4 * lw;
                  float h1 = mbox.textSize.Height + 4 * lw;

                  // The box sits one arm length right of its point, with its bottom edge two line
                  // widths above it. Padding is four line widths.
                  RectangleF rect = new RectangleF(x + offsetUnderlyingWfmX, y - h1 - 2 * lw, w1, h1);
                  Color color = waveform.BackgroundColor;
                  // With a transparent background, pure white or black fills are replaced by
                  // PlotLabel's alpha versions.
                  if (IsBackgroundTransparent)
                  {
                    if (color.CompareArgb(Color.White))
                    {
                      color = PlotLabel.WhiteAlpha;
                    }
                    else if (color.CompareArgb(Color.Black))
                    {
                      color = PlotLabel.BlackAlpha;
                    }
                  }                  
                  Renderer.DrawBorder(c.graphics, rect, BorderType.Round, color, waveform.Color, lineWidth);
                  p.Dispose();
                  c.graphics.DrawText(mbox.text, Font, GetTxtBrush(c), rect.X + 2 * lw, rect.Y + rect.Height / 2 - mbox.textSize.Height / 2, GraphicsHelper.GetStringFormat());
                }
              }
            }
            
          }
        }
        catch (Exception) { }
      }

      lineWidth = lineW;
      c.graphics.Restore(gstate);
    }

    /// <summary>
    /// A hit needs the pointer within 2 px of the cursor's x and inside the inner bounds less 2 px
    /// margins. It then yields a result for the line (distance up to 2) and for each crosshair box
    /// that contains the pointer.
    /// </summary>
    public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx) {
      float x = ctx.X;
      float y = ctx.Y;
      double realPos = ScreenPos();
      if (AuxMath.IsFinite(realPos) && (x - 2 < realPos) && (realPos < x + 2) && CheckY(y)) {
        object[] points = GetCursorPoints(realPos);
        var pSlice = (PointF[])points[0];
        if (showVerticalLine || pSlice.Length == 2) {
          double dist = AuxMath.DistancePointToLine(pSlice[0], pSlice[1], new PointF(x, y));

          if (dist <= 2) {
            yield return new PointTestResult(this, 0, 1);
          }
        }
        for (int i = 2; i < pSlice.Length; i++) {
         
          // Each crosshair's hit box spans arm length plus circle size on each side of the
          // crossing, scaled by the constant factor. It uses CrosshairLineLength as the last draw
          // left it.
          float outerX = (float)(pSlice[i].X - 0.2645834 * ((int)CrosshairLineLength + (int)_circleSize));
          float outerY = (float)(pSlice[i].Y - 0.2645834 * ((int)CrosshairLineLength + (int)_circleSize));
          float width = (float)(0.2645834 * (((float)CrosshairLineLength * 2.0) + (2.0 * (float)_circleSize)));
          float height = (float)(0.2645834 * (((float)CrosshairLineLength * 2.0) + (2.0 * (float)_circleSize)));

          RectangleF rf1 = new RectangleF(outerX, outerY, width, height);
          if (rf1.Contains(x, y)) {
            yield return new PointTestResult(this, 0, 1);
          }
        }
      }
    }

    public override Cursor GetCursor() {
      return Cursors.SizeWE;
    }

    /// <summary>
    /// A NaN position falls back to the value at the left end of the screen range, and the position
    /// is snapped to the nearest sample in the given direction when one is found. Locked cursors
    /// are shifted by the change before Position is updated, because the change is computed from
    /// the old Position.
    /// </summary>
    public override void SetPosition(double position, TpcWaveformBase.SampleDirection direction) {
      
      if (Double.IsNaN(position)) {
        position = Scale.FromScreen(Scale.ScreenRange.First);
      }
	
      double nearestSamplePoint = GetNearestSamplePoint(position, direction);	  
      if (!Double.IsNaN(nearestSamplePoint)) {
        position = nearestSamplePoint;
      }
	  
      SetScreenLockPos(Scale.ToScreen(position));

      Plot.UpdateLockedCursors(this, position - Position);

      Position = position;
    }
    
    /// <summary>
    /// Like SetPosition, but with no sample snapping and no shifting of locked cursors.
    /// </summary>
    public void SetPositionWithoutLock(double position) {
      if (Double.IsNaN(position)) {
        position = Scale.FromScreen(Scale.ScreenRange.First);
      }
	  
      SetScreenLockPos(Scale.ToScreen(position));

      Position = position;
    }

	/// <summary>
	/// Orders boxes by descending Y, so larger screen Y comes first.
	/// </summary>
	public class PointYSorter : IComparer<CheckedObject<MeasureBoxObj>> {
      public int Compare(CheckedObject<MeasureBoxObj> x, CheckedObject<MeasureBoxObj> y) {
        if (x.Object.point.Y < y.Object.point.Y) return 1;
        else if (x.Object.point.Y > y.Object.point.Y) return -1;
        
        return 0;
      }
    }
  
    /// <summary>
    /// One value box. Its point starts at the waveform crossing and is moved during grouping, and
    /// its text and size are filled in by OnDraw.
    /// </summary>
    public class MeasureBoxObj {
      public PointF point;
      public TpcWaveformBase waveform;
      public string text;
      public SizeF textSize;

      public MeasureBoxObj(PointF point, TpcWaveformBase waveform, string text, SizeF textSize) {
        this.point = point;
        this.waveform = waveform;
        this.text = text;
        this.textSize = textSize;
      }
    }

    /// <summary>
    /// The boxes drawn as one stack. The first member is the leader, whose Y is the base for any
    /// later joiners.
    /// </summary>
    public class IntersectionGroup {
      private RectangleF _groupArea;
      private List<MeasureBoxObj> _group = new List<MeasureBoxObj>();

      public IntersectionGroup() {
      
      }

      public IntersectionGroup(PointF point, TpcWaveformBase waveform, string text, SizeF textSize) {
        MeasureBoxObj mbox = new MeasureBoxObj(point, waveform, text, textSize);
        AddToGroup(mbox);
      }

      public IntersectionGroup(MeasureBoxObj obj) {
        AddToGroup(obj);
      }
      public void AddToGroup(MeasureBoxObj obj) {
        Group.Add(obj);
      }
      public RectangleF GroupArea {
        get { return _groupArea; }
        set { _groupArea = value; }
      }
      public List<MeasureBoxObj> Group {
        get { return _group; }
      }
    }

    /// <summary>
    /// Wraps a value with a flag that marks it as already placed during grouping, along with the
    /// group it joined.
    /// </summary>
    public class CheckedObject<T>  {
      private T _obj;
      private bool _IsChecked;
      private IntersectionGroup _group;
      public CheckedObject(T obj, bool IsChecked) {
        Object = obj;
        this.IsChecked = IsChecked;
      }

      public bool IsChecked {
        get { return _IsChecked; }
        set { _IsChecked = value; }
      }

      public T Object {
        get { return _obj; }
        set { _obj = value; }
      }

      public IntersectionGroup Group {
        get { return _group; }
        set { _group = value; }
      }

    }

    #region Extracurric
    /// <summary>
    /// Returns null when no waveform is attached. Otherwise it returns the attached waveform's
    /// screen points at the cursor position, but only when the horizontal line is shown or
    /// bullet-only drawing is on, and an empty array otherwise.
    /// </summary>
    public virtual PointF[] GetAttachedWfmCursoirPoint() {
      if (AttachedWaveform == null)
        return null;
      var realPos = ScreenPos();
      List<PointF> points = new List<PointF>();
      if (showHorizontalLine || OnlyDrawBullet) {

        foreach (TpcWaveformBase waveform in Plot.GetWaveforms()) {
          if (!waveform.IsInvisible())
            if (AttachedWaveform.Equals(waveform)) {
              var yScreenA = waveform.GetScreenYFromX(GetPosition(), true);

              foreach (float ys in yScreenA) {
                if (!float.IsNaN(ys)) points.Add(new PointF((float)realPos, ys));
              }
            }
        }
      }
      return points.ToArray();
    }

    public virtual int[] GetBlockNr() {
      return null;
    }

    /// <summary>
    /// Returns a two-element array of parallel PointF and waveform arrays. The line ends get null
    /// waveforms so that indexes stay aligned. Waveform Y comes from GetPosition(), while x
    /// supplies only the screen X, and an exception returns whatever was gathered so far.
    /// </summary>
    public virtual object[] GetCursorPoints(double x) {
      var innerBounds = InnerBounds;
      var points = new List<PointF>();
      List<TpcWaveformBase> waveforms = new List<TpcWaveformBase>();
      object[] obj = new object[2];
      try {
        points.Add(new PointF((float)x, innerBounds.Top + 3));
        points.Add(new PointF((float)x, innerBounds.Bottom - 3));
        waveforms.Add(null);
        waveforms.Add(null);

        if (showHorizontalLine || OnlyDrawBullet) {

          foreach (TpcWaveformBase waveform in Plot.GetWaveforms()) {
            if (!waveform.IsInvisible()) {
              // A null AttachedWaveform means every visible waveform contributes crossings.
              if (AttachedWaveform == null || AttachedWaveform.Equals(waveform)) {
                float[] yPoints = GetYPointsFromX(waveform, GetPosition());
                if (yPoints != null) {
                  foreach (float yScreen in yPoints) {
                    if (!float.IsNaN(yScreen)) {
                      points.Add(new PointF((float)x, yScreen));
                      waveforms.Add(waveform);
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch(Exception) { }
      obj[0] = points.ToArray();
      obj[1] = waveforms.ToArray();
      return obj;
    }

    public virtual float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal) {
      return GetYPointsFromX(waveform, xReal, -1);
    }

    /// <summary>
    /// A negative blockNr queries the waveform without a block number.
    /// </summary>
    public virtual float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal, int blockNr) {
      if (blockNr < 0) {
        return waveform.GetScreenYFromX(GetPosition(), true);
      }
      else {
        return waveform.GetScreenYFromX(GetPosition(), blockNr, true);
      }
    }

    /// <summary>
    /// For i from 2 to 50, adds a tick pair from y to y+10 at ScreenPos(i). It stops at the first
    /// position that is non-finite, outside -1000..1000 or within 3 px of the previous one; for
    /// example, 100 followed by 101.5 stops the loop.
    /// </summary>
    protected PointF[] GetHarmonicPoints(float y) {
      var ret = new List<PointF>();

      double left = ScreenPos();
      double d = 3;

      for (int i = 2; i <= 50; i++) {
        double xx = ScreenPos(i);
        if (!AuxMath.IsFinite(xx) || xx < -1000 || xx > 1000 || Math.Abs(xx - left) < d) break;

        left = xx;
        float yy = y + HARMONIC_LINE_LENGTH;

        ret.Add(new PointF((float)xx, y));
        ret.Add(new PointF((float)xx, yy));
      }

      return ret.ToArray();
    }
    #endregion
    #region private Code

    /// <summary>
    /// True when y lies inside the inner bounds shrunk by 2 px at top and bottom.
    /// </summary>
    private bool CheckY(float y) {
      float minY, maxY;

     
      RectangleF bounds = InnerBounds;
      minY = bounds.Top + 2;
      maxY = bounds.Bottom - 2;
      return minY <= y && y <= maxY;
    }    
    #endregion
  }
}
