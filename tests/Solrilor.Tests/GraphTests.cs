using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.Graph.MainDrawings;
using Solrilor.Graph.Mappings;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Printing;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Scales.NumberInterpretations;
using Solrilor.Utils;
using Xunit;
using DockStyle = Solrilor.Graph.Layout.DockStyle;
using GraphDrawing = Solrilor.Graph.MainDrawings.Drawing;
using SizeType = Solrilor.Graph.Layout.SizeType;

namespace Solrilor.Tests
{
    public class GraphTests
    {
        /// <summary>
        /// A panel whose mouse and drag events the test can raise, as the user would.
        /// </summary>
        class InputPanel : Panel
        {
            public void Mouse(string kind, MouseButtons button, Point p, int clicks = 1)
            {
                var e = new MouseEventArgs(button, clicks, p.X, p.Y, 0);
                switch (kind)
                {
                    case "down": OnMouseDown(e); break;
                    case "move": OnMouseMove(e); break;
                    case "up": OnMouseUp(e); break;
                    default: OnMouseDoubleClick(e); break;
                }
            }

            public void Drop(bool over, Point client, object data)
            {
                Point s = PointToScreen(client);
                var e = new DragEventArgs(new DataObject(data), 0, s.X, s.Y, DragDropEffects.All, DragDropEffects.Copy);
                if (over) OnDragOver(e); else OnDragDrop(e);
            }
        }

        class Host : IDisposable
        {
            public Form Form = new Form { Width = 800, Height = 600, StartPosition = FormStartPosition.Manual };
            public InputPanel Panel = new InputPanel { Dock = System.Windows.Forms.DockStyle.Fill };
            public DrawingAreaController Controller;
            public float Dpi;

            public Host(GraphDrawing drawing)
            {
                Form.Controls.Add(Panel);
                Controller = new DrawingAreaController(Panel, drawing);
                Form.Show();
                Application.DoEvents();
                Panel.Refresh();
                using (Graphics g = Panel.CreateGraphics())
                    Dpi = g.DpiX;
            }

            /// <summary>Client pixel of a drawing position in millimetres.</summary>
            public Point Px(double xMm, double yMm)
            {
                return new Point((int)Math.Round(xMm * Dpi / 25.4), (int)Math.Round(yMm * Dpi / 25.4));
            }

            public void Dispose()
            {
                Controller.Dispose();
                Form.Dispose();
            }
        }

        static void Near(double expected, double actual, double tolerance)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        static double[] Wave(int n, double f)
        {
            return Enumerable.Range(0, n).Select(i => Math.Sin(i * f)).ToArray();
        }

        static Plot2D PlotWithLine(out YtCurve curve)
        {
            var plot = new Plot2D("test", 0, 10, "t", -1, 1, "U");
            curve = new YtCurve(Color.Blue, "zero", new TimeData(0, 0.1, new double[101]));
            plot.AddCurve(curve);
            return plot;
        }

        [Fact]
        public void Controller_PaintsInMillimetresAndZoomsToTheDraggedRectangle()
        {
            YtCurve curve;
            Plot2D plot = PlotWithLine(out curve);
            using (var host = new Host(plot))
            {
                Assert.True(plot.IsDrawn);
                Near(host.Panel.ClientSize.Width * 25.4 / host.Dpi, plot.CellBounds.Width, 0.5);

                CartesianAxisScaling x = plot.XAxis.AxisScaling, y = plot.YAxis.AxisScaling;
                RectangleF area = curve.InnerBounds;
                double x1 = area.Left + 10, x2 = area.Left + 60, y1 = area.Top + 5, y2 = area.Top + 25;
                double[] expectX = { x.FromScreen(x1), x.FromScreen(x2) }, expectY = { y.FromScreen(y2), y.FromScreen(y1) };
                host.Panel.Mouse("down", MouseButtons.Left, host.Px(x1, y1));
                host.Panel.Mouse("move", MouseButtons.Left, host.Px(x2, y2));
                host.Panel.Mouse("up", MouseButtons.Left, host.Px(x2, y2));

                double tolX = 0.3 * 10 / area.Width, tolY = 0.3 * 2 / area.Height;
                Near(expectX[0], x.Domain.First, tolX);
                Near(expectX[1], x.Domain.Last, tolX);
                Near(expectY[0], y.Domain.First, tolY);
                Near(expectY[1], y.Domain.Last, tolY);
            }
        }

        [Fact]
        public void Controller_RightDragPansAndRightClickAsksForTheContextMenu()
        {
            YtCurve curve;
            Plot2D plot = PlotWithLine(out curve);
            using (var host = new Host(plot))
            {
                var menus = new List<DrawingElement>();
                host.Controller.PopupMenuRequested += (s, e) => menus.Add(e.DrawingElement);
                CartesianAxisScaling x = plot.XAxis.AxisScaling;
                RectangleF area = curve.InnerBounds;
                double perMm = 10 / area.Width;

                host.Panel.Mouse("down", MouseButtons.Right, host.Px(area.Left + 20, area.Top + 5));
                host.Panel.Mouse("move", MouseButtons.Right, host.Px(area.Left + 40, area.Top + 5));
                host.Panel.Mouse("up", MouseButtons.Right, host.Px(area.Left + 40, area.Top + 5));
                // Dragging 20 mm to the right shows the values 20 mm further left.
                Near(-20 * perMm, x.Domain.First, 0.3 * perMm);
                Near(10 - 20 * perMm, x.Domain.Last, 0.3 * perMm);
                Assert.Empty(menus);

                host.Panel.Mouse("down", MouseButtons.Right, host.Px(area.Left + 20, area.Top + 5));
                host.Panel.Mouse("up", MouseButtons.Right, host.Px(area.Left + 20, area.Top + 5));
                Assert.Equal(new DrawingElement[] { null }, menus);
            }
        }

        [Fact]
        public void Controller_ACurveChangedOnAWorker_InvalidatesThePanelOnItsThread()
        {
            UiThread.Run(() =>
            {
                YtCurve curve;
                using (var host = new Host(PlotWithLine(out curve)))
                {
                    // As a file opened in the background or a spectrum calculated on a worker hands on its data;
                    // Mono's controls are not invalidated safely from two threads at once.
                    var threads = new List<int>();
                    host.Panel.Invalidated += (s, e) => threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    System.Threading.Tasks.Task.Run(() => curve.NeedsRedraw()).Wait();
                    Application.DoEvents();
                    Assert.Equal(new[] { System.Threading.Thread.CurrentThread.ManagedThreadId }, threads.Distinct());
                }
            });
        }

        [Fact]
        public void Controller_ReportsDoubleClickAndDropOnTheElementUnderThePointer()
        {
            YtCurve curve;
            Plot2D plot = PlotWithLine(out curve);
            using (var host = new Host(plot))
            {
                var clicked = new List<DrawingElement>();
                var drops = new List<DragDropEventArgs>();
                host.Controller.DoubleClicked += (s, e) => clicked.Add(e.DrawingElement);
                host.Controller.DragDrop += (s, e) => drops.Add(e);
                double yZero = plot.YAxis.AxisScaling.ToScreen(0), xMid = plot.XAxis.AxisScaling.ToScreen(5);

                host.Panel.Mouse("double", MouseButtons.Left, host.Px(xMid, yZero), 2);
                host.Panel.Mouse("double", MouseButtons.Left, host.Px(xMid, yZero - 15), 2);
                Assert.Equal(new DrawingElement[] { curve }, clicked);

                host.Panel.Drop(true, host.Px(xMid, yZero), "trace");
                host.Panel.Drop(false, host.Px(xMid, yZero), "trace");
                Assert.Single(drops);
                Assert.Same(curve, drops[0].DrawingElement);
                Assert.Equal("trace", drops[0].Data.GetData(typeof(string)));
                Near(xMid, drops[0].PointMM.X, 0.5);
            }
        }

        [Fact]
        public void Plot2D_AutoScalesYtAndXyCurvesAndDrawsDenseDataAsEnvelope()
        {
            var plot = new Plot2D("p", 0, 1, "t", 0, 1, "U");
            var sparse = new YtCurve(Color.Empty, "sparse", new TimeData(0, 0.5, Wave(21, 0.3)));
            var dense = new YtCurve(Color.Empty, "dense", new TimeData(0, 0.001, Wave(10001, 0.05)));
            var xy = new XyCurve(Color.Red, "xy", new double[] { -3, 12 }, new double[] { -2, 1.5 });
            plot.AddCurve(sparse);
            plot.AddCurve(dense);
            plot.AddCurve(xy);
            plot.AutoScale();
            // Data span x -3..12, y -2..1.5, enlarged by 2 %.
            Near(-3.15, plot.XAxis.AxisScaling.Domain.First, 1e-6);
            Near(12.15, plot.XAxis.AxisScaling.Domain.Last, 1e-6);
            Near(-2.035, plot.YAxis.AxisScaling.Domain.First, 1e-6);
            Assert.NotEqual(sparse.Color, dense.Color);

            plot.CreateBitmap(600, 400).Dispose();
            Assert.All(sparse.DrawingParts, p => Assert.Equal(CurveDrawingPart.ItemType.LineStretch, p.Type));
            Assert.Contains(dense.DrawingParts, p => p.Type == CurveDrawingPart.ItemType.EnvelopePolygon);
            RectangleF area = xy.InnerBounds;
            PointF[] line = xy.DrawingParts.Single().Points;
            Assert.Equal(2, line.Length);
            Near(plot.XAxis.AxisScaling.ToScreen(-3), line[0].X, 1e-3);
            Near(plot.YAxis.AxisScaling.ToScreen(1.5), line[1].Y, 1e-3);
            Assert.True(area.Contains(line[0]) && area.Contains(line[1]));
        }

        [Fact]
        public void MultiPlot_PlacesPlotsSideBySideUnderTheTitle()
        {
            var left = new Plot2D("a", 0, 1, "x", 0, 1, "y");
            var right = new Plot2D("b", 0, 1, "x", 0, 1, "y");
            var multi = new MultiPlot(1, 2) { Title = "both" };
            multi.AddPlot(left, 0, 0);
            multi.AddPlot(right, 0, 1);
            multi.CreateBitmap(800, 400).Dispose();

            Near(left.CellBounds.Width, right.CellBounds.Width, 0.1);
            Near(left.CellBounds.Right, right.CellBounds.Left, 0.1);
            Near(left.CellBounds.Top, right.CellBounds.Top, 1e-3);
            Assert.True(left.CellBounds.Top > multi.CellBounds.Top + 3);
        }

        static string[] Labels(CartesianAxis axis)
        {
            return axis.Graduation.Where(g => g.Level == 0).Select(g => g.Text).ToArray();
        }

        [Fact]
        public void AxisLabels_ShowNumbersDurationsAndClockTimes()
        {
            var numbers = new Plot2D("n", 0, 10, "x", -1, 1, "y");
            var durations = new Plot2D("d", 0, 7200, "x", -1, 1, "y");
            durations.XAxis.NumberInterpreter = new TimeSpanInterpreter { PhysUnit = PhysicalUnit.Time };
            var clock = new Plot2D("c", 0, 6 * 3600, "x", -1, 1, "y");
            clock.XAxis.NumberInterpreter = new AbsoluteTimeInterpreter(new DateTime(2024, 5, 1, 8, 0, 0));
            // Displayed as millivolts: 0..10 V reads 0..10000.
            var scaled = new Plot2D("s", 0, 10, "x", -1, 1, "y");
            scaled.XAxis.NumberInterpreter = new ScaledNumberInterpreter(1000, 0);
            foreach (Plot2D p in new[] { numbers, durations, clock, scaled })
                p.CreateBitmap(600, 400).Dispose();

            Assert.Equal(Enumerable.Range(0, 11).Select(i => i.ToString()), Labels(numbers.XAxis));
            Assert.Equal(Enumerable.Range(0, 11).Select(i => (i * 1000).ToString()), Labels(scaled.XAxis));
            // Two hours are divided into quarter hours, not into 500 s steps.
            Assert.Equal(Enumerable.Range(0, 9).Select(i => (i * 900).ToString()), Labels(durations.XAxis));
            Assert.Equal("01:02:05", TimeSpanInterpreter.RelativeTime.ConvertNumberToTime(3725).ToString());
            Assert.Equal("1d 01:01:01", TimeSpanInterpreter.RelativeTime.ConvertNumberToTime(90061).ToString());
            Assert.Equal(new[] { "2024.05.01 08:00", "2024.05.01 10:00", "2024.05.01 12:00", "2024.05.01 14:00" }, Labels(clock.XAxis));
        }

        [Fact]
        public void AxisLabels_MinuteAxisStepsAreNotDenserThanTheLabelSpacing()
        {
            // Ten minutes on 100 mm with labels at least 100/60 mm apart: a step below 10 s
            // would put labels closer than that.
            var minutes = new TimeSpanInterpreter { PhysUnit = PhysicalUnit.Time };
            Assert.Equal(15, minutes.GetMajorDivision(new LinearMapping(0, 100, 0, 600), 100 / 60.0));
        }

        [Fact]
        public void Plot2D_DrawsTheCustomLabelOfTheLeftAxis()
        {
            var plot = new Plot2D("p", 0, 10, "t", -1, 1, "U");
            plot.YAxis.EnableChannelNames = false;
            using (Bitmap blank = plot.CreateBitmap(600, 400))
            {
                plot.YAxis.CustomLabel = "volts";
                using (Bitmap labelled = plot.CreateBitmap(600, 400))
                {
                    Assert.NotEqual(0, Enumerable.Range(0, 600 * 400).Count(i => blank.GetPixel(i % 600, i / 600) != labelled.GetPixel(i % 600, i / 600)));
                }
            }
        }

        [Fact]
        public void Layouts_GridAndFlowPlaceElementsAndButtonExpanderAndControlReactInTheDrawing()
        {
            var root = new GraphDrawing();
            var grid = new GridLayoutDrawing(2, 2);
            grid.Columns[0].Type = SizeType.Absolute;
            grid.Columns[0].Width = 30;
            grid.Rows[1].Type = SizeType.Absolute;
            grid.Rows[1].Height = 20;
            var label = new LabelDrawing("value") { DockStyle = DockStyle.Fill };
            var button = new ButtonDrawing(new LabelDrawing("ok")) { DockStyle = DockStyle.Fill };
            var flow = new FlowLayoutDrawing { DockStyle = DockStyle.Fill };
            var a = new LabelDrawing("a") { Width = 12, Height = 5 };
            var b = new LabelDrawing("b") { Width = 8, Height = 5 };
            flow.Add(a);
            flow.Add(b);
            var expander = new ExpanderDrawing(ExpanderPosition.Bottom) { DockStyle = DockStyle.Fill };
            var content = new PanelDrawing { DockStyle = DockStyle.Fill };
            expander.Add(content);
            var textBox = new TextBox();
            content.Controls.Add(new KeyValuePair<Control, ControlInfo>(textBox, new ControlInfo(new PointF(0, 0), DockStyle.Fill)));
            grid.Add(label, 0, 0);
            grid.Add(button, 0, 1);
            grid.Add(flow, 1, 0);
            grid.Add(expander, 1, 1);
            root.Add(grid);

            using (var host = new Host(root))
            {
                RectangleF all = grid.InnerBounds;
                Near(30, label.CellBounds.Width, 1e-3);
                Near(all.Width - 30, button.CellBounds.Width, 0.01);
                Near(all.Height - 20, label.CellBounds.Height, 0.01);
                Assert.Equal(new RectangleF(flow.CellBounds.X, flow.CellBounds.Y, 12, 5), a.CellBounds);
                Near(a.CellBounds.Right, b.CellBounds.Left, 1e-3);

                // The text box fills the expander's content area (below the 5 mm arrow strip).
                RectangleF c = content.CellBounds;
                Assert.Same(host.Panel, textBox.Parent);
                Assert.Equal(host.Px(c.Left, c.Top), textBox.Location);

                int clicks = 0;
                button.Click += (s, e) => clicks++;
                PointF bc = new PointF(button.CellBounds.X + 5, button.CellBounds.Y + 5);
                host.Panel.Mouse("down", MouseButtons.Left, host.Px(bc.X, bc.Y));
                host.Panel.Mouse("up", MouseButtons.Left, host.Px(bc.X, bc.Y));
                Assert.Equal(1, clicks);

                int expandedEvents = 0;
                expander.ExpandedEvent += (s, e) => expandedEvents++;
                PointF arrow = new PointF(expander.CellBounds.X + 10, expander.CellBounds.Y + 2);
                host.Panel.Mouse("down", MouseButtons.Left, host.Px(arrow.X, arrow.Y));
                host.Panel.Mouse("up", MouseButtons.Left, host.Px(arrow.X, arrow.Y));
                Assert.False(expander.IsExpanded);
                Assert.True(content.IsInvisible());
                expander.LockExpander = true;
                host.Panel.Mouse("down", MouseButtons.Left, host.Px(arrow.X, arrow.Y));
                host.Panel.Mouse("up", MouseButtons.Left, host.Px(arrow.X, arrow.Y));
                Assert.False(expander.IsExpanded);
                Assert.Equal(1, expandedEvents);
            }
        }

        [Fact]
        public void TileLayout_SplitsTheAreaByShare()
        {
            var tiles = new TileLayout();
            var left = new LabelDrawing("l");
            var right = new LabelDrawing("r");
            tiles.Add(left, Direction.Horizontal, 25);
            tiles.Add(right, Direction.Horizontal, 75);
            var root = new GraphDrawing();
            root.Add(tiles);
            root.CreateBitmap(400, 200).Dispose();
            Near(tiles.CellBounds.Width * 0.25, left.CellBounds.Width, 0.01);
            Near(tiles.CellBounds.Width * 0.75, right.CellBounds.Width, 0.01);
            Near(left.CellBounds.Right, right.CellBounds.Left, 0.01);
        }

        [Fact]
        public void ImageDrawingSurface_WritesBitmapWithExtensionCopiesItAndDrawsThePlot()
        {
            var surface = new ImageDrawingSurface(400, 300, false, new Panel());
            var plot = new Plot2D("img", 0, 1, "x", 0, 1, "y");
            plot.AddCurve(new XyCurve(Color.Red, "line", new double[] { 0, 1 }, new double[] { 0, 1 }));
            surface.AddDrawing(plot);
            string path = Path.Combine(Path.GetTempPath(), "graphtest_" + Guid.NewGuid().ToString("N"));
            Clipboard.Clear();
            using (Image image = surface.RenderToImage(ref path, 0, Color.White, true))
            {
                Assert.True(Clipboard.ContainsImage());
                Assert.EndsWith(".bmp", path);
                Assert.True(File.Exists(path));
                var bmp = (Bitmap)image;
                Assert.Equal(new Size(400, 300), bmp.Size);
                bool red = false;
                for (int x = 0; x < bmp.Width && !red; x++)
                    for (int y = 0; y < bmp.Height && !red; y++)
                        red = bmp.GetPixel(x, y).R > 200 && bmp.GetPixel(x, y).G < 80;
                Assert.True(red);
            }
            File.Delete(path);
        }

        [Fact]
        public void Printing_DrawsThePlotIntoThePageMarginsAndPreviewFormHasItsImages()
        {
            var plot = new Plot2D("print", 0, 1, "x", 0, 1, "y");
            var helper = new PrintHelper();
            plot.InitializePrinter(helper);
            var page = new Bitmap(827, 1169);
            page.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                var args = new PrintPageEventArgs(g, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), new PageSettings());
                helper.PrintDocument.PrintController = new PreviewPrintController();
                try
                {
                    typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(helper.PrintDocument, new object[] { args });
                }
                catch (TargetInvocationException e) when (e.InnerException is InvalidPrinterException)
                {
                    // Mono reads the printer resolution only from an installed (CUPS) printer;
                    // the page has been drawn before that.
                }
            }
            // 100 hundredths of an inch of margin: the drawing starts 25.4 mm in.
            Near(25.4, plot.CellBounds.X, 0.05);
            Near(627 * 0.254, plot.CellBounds.Width, 0.05);
            int white = Color.White.ToArgb();
            Assert.Contains(Enumerable.Range(100, 627), x => page.GetPixel(x, 100 + 969 / 2).ToArgb() != white);
            Assert.All(Enumerable.Range(0, 1169), y => Assert.Equal(white, page.GetPixel(50, y).ToArgb()));

            using (var form = new PrintPreviewForm(helper, plot))
            {
                var buttons = form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<ToolStrip>().Single()
                    .Items.OfType<ToolStripButton>().ToList();
                Assert.Equal(7, buttons.Count(b => b.Image != null));
                Assert.Same(plot, form.DrawingElement);
            }
        }

        [Fact]
        public void Drawing_ReportsChangesButNotTheLayoutWorkOfItsOwnPaint()
        {
            var root = new GraphDrawing();
            var grid = new GridLayoutDrawing(1, 3);
            root.Add(grid);
            var changed = new List<DrawingElement>();
            root.DrawingElementChanged += (s, e) => changed.Add(e.DrawingElement);

            root.IsDrawing = true;
            // Three 50 % columns are corrected to a third each while laid out.
            grid.SetDrawingBounds(new RectangleF(0, 0, 90, 30), new DrawingContext((Graphics)null));
            Assert.Empty(changed);
            Near(30, grid.Columns[1].ActualWidth, 1e-3);

            root.IsDrawing = false;
            grid.ShowGrid = true;
            Assert.Equal(new DrawingElement[] { grid }, changed);
        }

        [Fact]
        public void Scaling_SharedDomainFollowsBothAxesAndMapsScreenMillimetres()
        {
            var holder = new ValueHolder<Interval<double>>(new Interval<double>(0, 10));
            var x = new XScaling(new LinearMapping(0, 1, 0, 1), holder, "s");
            var y = new YScaling(new LinearMapping(0, 1, 0, 1), holder);
            int changes = 0;
            x.DomainChanged += (s, e) => changes++;
            x.SetDrawingBounds(new RectangleF(10, 20, 100, 50), null);
            y.SetDrawingBounds(new RectangleF(10, 20, 100, 50), null);
            Near(60, x.ToScreen(5), 1e-9);
            Near(45, y.ToScreen(5), 1e-9);
            Near(10, y.FromScreen(20), 1e-9);

            y.SetDomain(-5, 5);
            Assert.Equal(new Interval<double>(-5, 5), x.Domain);
            Assert.Equal(2, changes);
            // A new mapping takes the holder's domain when the change is announced.
            x.Mapping = new LogarithmicMapping(0, 1, 1, 10);
            holder.Value = new Interval<double>(1, 100);
            Assert.Equal(new Interval<double>(1, 100), x.Mapping.DomainB);
        }

        [Fact]
        public void AuxMath_RoundsOnto125AndSeriesAndClipsLines()
        {
            Near(5, AuxMath.Round125(3.2, AuxMath.RoundingMode.Up), 1e-9);
            Near(0.2, AuxMath.Round125(0.37, AuxMath.RoundingMode.Down), 1e-9);
            Near(2, AuxMath.Round125(2, AuxMath.RoundingMode.Up), 1e-9);
            Near(50, AuxMath.SelectFromSeries(47, new double[] { 10, 13, 16, 20, 25, 32, 40, 50, 63, 80, 100 }, AuxMath.RoundingMode.Ceil), 1e-9);
            Near(10, AuxMath.SelectFromSeries(8.1, new double[] { 1, 2, 5, 10 }, AuxMath.RoundingMode.Nearest), 1e-9);
            Assert.Equal(5, AuxMath.Mantissa10(0.05));
            Near(1, AuxMath.DistancePointToLine(new PointF(0, 0), new PointF(10, 0), new PointF(11, 0)), 1e-9);

            var bounds = new RectangleF(0, 0, 10, 10);
            double x1 = -5, y1 = 5, x2 = 5, y2 = 5;
            Assert.Equal(ClipResult.ClipClipped, AuxMath.ClipLine(bounds, ref x1, ref y1, ref x2, ref y2));
            Near(0, x1, 1e-9);
            double a = 20, b = 20, c = 30, d = 5;
            Assert.Equal(ClipResult.ClipOutside, AuxMath.ClipLine(bounds, ref a, ref b, ref c, ref d));

            // A curve leaving and re-entering the area is split into two stretches.
            var builder = new ClippedLineSegmentBuilder(bounds);
            builder.AddRange(new double[] { 1, 5, 9, 15, 9 }, new double[] { 1, 20, 1, 1, 9 });
            var parts = builder.Finish();
            Assert.Equal(3, parts.Count);
            Assert.Equal(new PointF(1, 1), parts[0].Points[0]);
            Near(10, parts[2].Points[0].X, 1e-4);
        }

        [Fact]
        public void PageText_PlacesAndMeasuresTextInMillimetres()
        {
            using (var bmp = new Bitmap(400, 200))
            using (Graphics g = Graphics.FromImage(bmp))
            using (var font = new Font("DejaVu Sans", 10))
            {
                g.Clear(Color.White);
                SizeF pixels = g.MeasureText("Hello", font);
                g.PageUnit = GraphicsUnit.Millimeter;
                SizeF mm = g.MeasureText("Hello", font);
                Near(pixels.Width * 25.4 / g.DpiX, mm.Width, 0.1);
                g.DrawText("Hello", font, Brushes.Black, 20, 10);

                int left = Enumerable.Range(0, bmp.Width).First(x => Enumerable.Range(0, bmp.Height).Any(y => bmp.GetPixel(x, y).R < 128));
                Assert.InRange(left, 20 * g.DpiX / 25.4 - 1, 20 * g.DpiX / 25.4 + 6);

                PointF[] pts = { new PointF(10, 20) };
                GraphicsHelper.TransformPoints(g, CoordinateSpace.Device, CoordinateSpace.Page, pts);
                Near(10 * g.DpiX / 25.4, pts[0].X, 0.01);
                GraphicsHelper.TransformPoints(g, CoordinateSpace.Page, CoordinateSpace.Device, pts);
                Near(20, pts[0].Y, 1e-3);
            }
        }
    }
}
