using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Solrilor.Documentation;
using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Documentation.TransPCIntegration;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Xunit;

namespace Solrilor.Tests
{
    public class DocumentationTests
    {
        static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>A .tpc5 file with one 50 Hz sine of 1000 samples at 10 kHz.</summary>
        static string WriteFile()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "sine.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(path, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IChannel ch = handle.Tpc5File.Measurements[0].AppendChannel();
                ch.Name = "U";
                ch.PhysicalUnit = "V";
                IBlock b = ch.AppendBlock();
                b.SampleRateHertz = 10000;
                b.StartTime = new DateTime(2024, 1, 1);
                b.AppendData(Enumerable.Range(0, 1000).Select(i => Math.Sin(2 * Math.PI * 50 * i / 10000.0)).ToArray(), 0, 1000);
            }
            return path;
        }

        /// <summary>
        /// The designer program's main window, shown, with a YT display of a file, a table A, a
        /// text with the page variables and an image placed on page 1 as the toolbox places them.
        /// </summary>
        static DesignDocumentationApp AppWithElements(string file)
        {
            var app = new DesignDocumentationApp();
            app.Show();
            Pump(300);
            DesignPanel page = app.Documentation.PaperView.PaperControls[0].ContentPanel;
            WaveformDisplay yt = page.AddDisplay(WaveformDisplay.WfmSlaveMode.Normal, true);
            yt.AddFile(file);
            page.AddScalarTableA(true);
            page.AddTextEditorElement(true).Text = "Page <%page%> of <%pages%>";
            page.AddImageElement(true).CurrentImage = new Bitmap(40, 30);
            foreach (var item in page.ResizableItems.Select((s, i) => new { s, i }))
            {
                item.s.SetPixelPosition(20, 20 + 120 * item.i);
                item.s.Position.Width = 100;
                item.s.Position.Height = 50;
            }
            Pump(500);
            return app;
        }

        [Fact]
        public void DesignerProgram_ShowsOneEmptyPageAndClosesFromItsMenu()
        {
            UiThread.Run(() =>
            {
                var app = new DesignDocumentationApp();
                app.Show();
                Pump(300);
                Assert.Equal(1, app.Documentation.PaperView.NrOfPages);
                Assert.True(app.Documentation.PaperView.IsPageEmpty(0));
                Assert.IsType<ExternDisplayElements>(app.Documentation.PaperView.ExternDisplayElements);
                var file = (ToolStripMenuItem)app.MainMenuStrip.Items[0];
                file.DropDownItems.Cast<ToolStripItem>().Last().PerformClick();
                Assert.True(app.IsDisposed);
            });
        }

        [Fact]
        public void Page_PlacesElementsSnapsThemToTheGridAndUndoesTheirPlacement()
        {
            string file = WriteFile();
            UiThread.Run(() =>
            {
                using (var app = AppWithElements(file))
                {
                    PaperView paper = app.Documentation.PaperView;
                    DesignPanel page = paper.PaperControls[0].ContentPanel;
                    var kinds = page.ResizableItems.Select(s => s.ChildControl.GetType()).ToList();
                    Assert.Equal(new[] { typeof(WaveformDisplay), typeof(ScalarFunctionTable_A), typeof(TextEditorElement), typeof(ImageElement) }, kinds);
                    Assert.Single(((WaveformDisplay)page.ResizableItems[0].ChildControl).GetWaveforms());

                    // Moved to pixel (53, 47): the place lands on the grid.
                    var image = page.ResizableItems[3];
                    image.SetPixelPosition(53, 47);
                    float grid = paper.Snapping.GridWidth.Value;
                    Assert.Equal(0, image.Position.X % grid, 3);
                    Assert.Equal(0, image.Position.Y % grid, 3);
                    Assert.Equal(paper.Snapping.FitPixelToUnitGrid(53), image.Position.X);

                    // The text fills its page variables once the page is previewed.
                    var text = (TextEditorElement)page.ResizableItems[2].ChildControl;
                    app.Documentation.IsDesignMode = false;
                    Assert.Equal("Page 1 of 1", text.Text.Trim());
                    app.Documentation.IsDesignMode = true;
                    Assert.Contains("<%page%>", text.Text);

                    paper.CommandStack.Undo();
                    Assert.Equal(3, page.ResizableItems.Count);
                    paper.CommandStack.Redo();
                    Assert.Equal(4, page.ResizableItems.Count);
                    Assert.IsType<ImageElement>(page.ResizableItems[3].ChildControl);
                }
            });
        }

        [Fact]
        public void Text_OnAPaintedPreviewPage_ShowsItsValues()
        {
            string file = WriteFile();
            UiThread.Run(() =>
            {
                using (var app = AppWithElements(file))
                {
                    DesignPanel page = app.Documentation.PaperView.PaperControls[0].ContentPanel;
                    var text = (TextEditorElement)page.ResizableItems[2].ChildControl;

                    // The previewed page is painted: the text keeps its values, and design mode
                    // brings the tags back.
                    app.Documentation.IsDesignMode = false;
                    page.Refresh();
                    Pump(300);
                    Assert.Equal("Page 1 of 1", text.Text.Trim());
                    app.Documentation.IsDesignMode = true;
                    Assert.Contains("<%page%>", text.Text);
                }
            });
        }

        [Fact]
        public void Pages_AllDeletedUndoneRedoneAndUndoneAgain_ComeBackOnce()
        {
            UiThread.Run(() =>
            {
                using (var app = new DesignDocumentationApp())
                {
                    app.Show();
                    Pump(300);
                    PaperView paper = app.Documentation.PaperView;
                    paper.AddPage(false);
                    paper.RemoveAllPages(true);
                    paper.CommandStack.Undo();
                    paper.CommandStack.Redo();
                    Assert.Equal(0, paper.NrOfPages);
                    paper.CommandStack.Undo();
                    Assert.Equal(2, paper.NrOfPages);
                }
            });
        }

        const int WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203, WM_CHAR = 0x102;
        static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Mouse messages in the middle of an element, to its frame's window, as Mono delivers them.</summary>
        static void ClickMiddle(ResizableSelection frame, params int[] messages)
        {
            foreach (int msg in messages)
                WndProc.Invoke(frame, new object[] { Message.Create(frame.Handle, msg, (IntPtr)(msg == WM_LBUTTONUP ? 0 : 1), (IntPtr)((frame.Height / 2 << 16) | frame.Width / 2)) });
        }

        [Fact]
        public void Elements_TakeTheClicksOnTheirBody_TheTextIsTypedIntoAndTheImageAsksForItsPicture()
        {
            string file = WriteFile();
            UiThread.Run(() =>
            {
                using (var app = AppWithElements(file))
                {
                    DesignPanel page = app.Documentation.PaperView.PaperControls[0].ContentPanel;
                    var text = (TextEditorElement)page.ResizableItems[2].ChildControl;
                    int length = text.Text.Length;
                    ClickMiddle(page.ResizableItems[2], WM_LBUTTONDOWN, WM_LBUTTONUP);
                    Assert.True(text.TextArea.Focused);
                    // A typed "f" is text, not the mnemonic of the File menu.
                    Message f = Message.Create(text.TextArea.Handle, WM_CHAR, (IntPtr)'f', IntPtr.Zero);
                    if (text.TextArea.PreProcessControlMessage(ref f) != PreProcessControlState.MessageProcessed)
                        WndProc.Invoke(text.TextArea, new object[] { f });
                    Assert.Equal(length + 1, text.Text.Length);

                    // A double click on the image opens the file dialog for its picture.
                    string dialog = null;
                    using (var timer = new Timer { Interval = 200 })
                    {
                        timer.Tick += (s, e) =>
                        {
                            Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Modal);
                            if (open != null) { dialog = open.GetType().Name; open.Close(); }
                        };
                        timer.Start();
                        ClickMiddle(page.ResizableItems[3], WM_LBUTTONDOWN, WM_LBUTTONUP, WM_LBUTTONDBLCLK, WM_LBUTTONUP);
                    }
                    Assert.NotNull(dialog);
                }
            });
        }

        [Fact]
        public void Layout_SavedAndLoadedInAFreshStart_HasTheSamePagesAndElements()
        {
            string file = WriteFile();
            string layout = Path.Combine(TestPaths.NewTempDirectory(), "doc.xml");
            UiThread.Run(() =>
            {
                using (var app = AppWithElements(file))
                {
                    app.Documentation.PaperView.AddPage(true);
                    app.Documentation.SaveLayout(layout);
                }
                using (var app = new DesignDocumentationApp())
                {
                    app.Show();
                    Pump(300);
                    app.Documentation.LoadLayout(layout);
                    Pump(300);
                    PaperView paper = app.Documentation.PaperView;
                    Assert.Equal(2, paper.NrOfPages);
                    DesignPanel page = paper.PaperControls[0].ContentPanel;
                    Assert.Equal(new[] { typeof(WaveformDisplay), typeof(ScalarFunctionTable_A), typeof(TextEditorElement), typeof(ImageElement) },
                        page.ResizableItems.Select(s => s.ChildControl.GetType()));
                    Assert.Single(((WaveformDisplay)page.ResizableItems[0].ChildControl).GetWaveforms());
                    Assert.Contains("<%page%>", ((TextEditorElement)page.ResizableItems[2].ChildControl).Text);
                    Assert.Equal(new Size(40, 30), ((ImageElement)page.ResizableItems[3].ChildControl).CurrentImage.Size);
                    Assert.Equal(page.ResizableItems[3].Position.Y, paper.Snapping.FitPixelToUnitGrid(380), 3);
                    Assert.True(paper.IsPageEmpty(1));
                }
            });
        }

        [Fact]
        public void Pages_PreviewPrintToThePdfQueueAndSnapshotToABitmap()
        {
            string file = WriteFile();
            string bmp = Path.Combine(TestPaths.NewTempDirectory(), "doc.bmp");
            string pdfDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            DateTime start = DateTime.Now;
            UiThread.Run(() =>
            {
                using (var app = AppWithElements(file))
                {
                    PaperView paper = app.Documentation.PaperView;
                    paper.AddPage(true);
                    // The text in two lines, 10 mm high: both lines print.
                    var text = paper.PaperControls[0].ContentPanel.ResizableItems[2];
                    text.Position.Height = 10;
                    ((TextEditorElement)text.ChildControl).Text = "Page <%page%>\nof <%pages%>";
                    // Beside them table B, with a text cell "Operator: Smith", and the harmonics table.
                    DesignPanel page = paper.PaperControls[0].ContentPanel;
                    ScalarFunctionTable_B tableB = page.AddScalarTableB(true);
                    CellData cell = CellData.GetDefaultCellData();
                    cell.Function = ScalarFunctionList.GetScalarFunction(SFuncID.Text);
                    cell.Function.Parameters[0].Value = "Operator";
                    cell.Function.Parameters[1].Value = "Smith";
                    tableB.TableCellData.Add(cell);
                    tableB.UpdateValues();
                    page.AddHarmonicTable(true);
                    foreach (var item in page.ResizableItems.Skip(4).Select((s, i) => new { s, i }))
                    {
                        item.s.SetPixelPosition(500, 20 + 240 * item.i);
                        item.s.Position.Width = 100;
                        item.s.Position.Height = 50;
                    }

                    // Print preview (toolbar): every page is rendered.
                    ToolStripItem previewButton = app.Documentation.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Text == "Print preview");
                    previewButton.PerformClick();
                    PrintPreviewDialog preview = Application.OpenForms.OfType<PrintPreviewDialog>().Single();
                    int pages = 0;
                    preview.Document.PrintPage += (s, e) => pages++;
                    Pump(1000);
                    preview.Close();
                    Assert.Equal(2, pages);

                    // Printing after it goes to the default queue, the PDF printer.
                    Assert.Equal("PDF", paper.Printer.PrintDocument.PrinterSettings.PrinterName);
                    app.Documentation.Print(false);

                    Assert.Equal(bmp, paper.Snapshot(bmp, 96, false));
                }
            });
            using (var image = Image.FromFile(bmp))
                Assert.True(image.Width > 100 && image.Height > 100);
            // The printed page holds the texts: axis numbers of the YT display, the tables' headers
            // whole, table B's text cell, the text element's lines with their page variables filled in.
            string pdf = null;
            for (int i = 0; i < 150 && pdf == null; i++)
            {
                System.Threading.Thread.Sleep(200);
                pdf = Directory.Exists(pdfDir) ? Directory.GetFiles(pdfDir, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start.AddSeconds(-1)
                    && Printed(PdfWords(f).Select(w => w.Key).ToArray())) : null;
            }
            Assert.NotNull(pdf);
            Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
            // The table's header lies in its cell: "Trace" right of the text's left edge, where the table starts too.
            var words = PdfWords(pdf);
            Assert.True(words.First(w => w.Key == "Trace").Value > words.First(w => w.Key == "Page").Value);
            // The harmonics table at its size: "Peak" lies two columns (over 30 mm) right of "Nr.".
            Assert.True(words.First(w => w.Key == "Peak").Value > words.First(w => w.Key == "Nr.").Value + 85);
        }

        /// <summary>The page's texts are all among the words of a PDF.</summary>
        static bool Printed(string[] words)
        {
            return new[] { "10", "20", "Trace", "A", "B", "B-A", "Operator", "Smith", "Nr.", "Peak" }.All(words.Contains) && string.Join(" ", words).Contains("Page 1 of 2");
        }

        /// <summary>The words of the PDF in their order, each with its left edge.</summary>
        static KeyValuePair<string, double>[] PdfWords(string pdf)
        {
            using (var p = Process.Start(new ProcessStartInfo("pdftotext", "-bbox \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string text = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(10000)) p.Kill();
                return Regex.Matches(text, "<word xMin=\"([0-9.]+)\"[^>]*>([^<]*)</word>").Cast<Match>()
                    .Select(m => new KeyValuePair<string, double>(m.Groups[2].Value, double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture))).ToArray();
            }
        }
    }
}
