using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Plots;
using Solrilor.Stubs.UpdateServer;
using Solrilor.SyroRen;
using Solrilor.Utils;
using Xunit;
using Button = System.Windows.Forms.Button;

namespace Solrilor.Tests
{
    /// <summary>
    /// The File Viewer (006) as its Program makes it: main window with ribbon, display and start page.
    /// </summary>
    public class ViewerTests
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Runs the test on the UI thread with the viewer's config and default settings, then
        /// closes what it opened and gives the UI thread its culture back.
        /// </summary>
        static void Run(Action<string> test) => UiThread.Run(() =>
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            ApplicationConfiguration.LoadConfig(Path.Combine(TestPaths.BinDirectory, "FileViewer.exe"));
            ApplicationSettings.Reset();
            try
            {
                test(TestPaths.NewTempDirectory());
            }
            finally
            {
                foreach (Form form in Application.OpenForms.OfType<WaveformViewer>().ToList())
                    form.Dispose();
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        });

        static WaveformViewer Start(params string[] files)
        {
            WaveformViewer viewer = Program.CreateViewer(files);
            viewer.Show();
            Pump();
            return viewer;
        }

        static void Pump(int ms = 600)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static T Find<T>(Control root, string text) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T && c.Visible && c.Text.Replace("&", "") == text)
                    return (T)c;
                T inner = Find<T>(c, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        static T Named<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

        /// <summary>Shows the ribbon tab by its header.</summary>
        static void Tab(WaveformViewer viewer, string text)
        {
            Find<Button>(viewer, text).PerformClick();
            Pump(300);
        }

        /// <summary>Presses and releases the mouse on the control that shows the ribbon item (a field of the viewer).</summary>
        static void ClickRibbon(WaveformViewer viewer, string field)
        {
            object item = typeof(WaveformViewer).GetField(field, Hidden).GetValue(viewer);
            var host = (Control)item.GetType().GetProperty("HostControl", Hidden).GetValue(item);
            var e = new MouseEventArgs(MouseButtons.Left, 1, host.Width / 2, host.Height / 4, 0);
            typeof(Control).GetMethod("OnMouseDown", Hidden).Invoke(host, new object[] { e });
            typeof(Control).GetMethod("OnMouseUp", Hidden).Invoke(host, new object[] { e });
        }

        /// <summary>Acts on the first shown form that matches (a modal dialog the next call opens).</summary>
        static void When(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Types the path into Mono's file dialog and presses Open/Save.</summary>
        internal static void AnswerFileDialog(string path) => When(f => f.GetType().Name == "DialogForm", f =>
        {
            object dialog = f.GetType().GetField("owner", Hidden).GetValue(f);
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Hidden).GetValue(dialog)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", Hidden).GetValue(dialog)).PerformClick();
        });

        static double[] Values(IChannel channel, int block) =>
            channel.Blocks[block].GetData(0, (int)channel.Blocks[block].BlockLength, DataType_File.PhysicalUnit);

        [Fact]
        public void FileOfTheCommandLineShowsItsTracesAndTheRibbonTogglesCursorsGridAndLegend() => Run(dir =>
        {
            WaveformViewer viewer = Start(HdfFilesTests.WriteTwoChannelFile(dir));
            Assert.False(viewer.ShowStartupPage);
            List<TpcWaveformBase> waveforms = viewer.Display.GetWaveforms();
            Assert.Equal(new[] { "A1", "B1" }, waveforms.Select(w => w.LegendText.Split(' ')[0]));
            // drawn, in the opaque trace colours of the settings
            Assert.All(waveforms, w => Assert.NotEmpty(w.DrawingParts));
            Assert.Equal(waveforms.Select((w, i) => ApplicationSettings.AppzSettings.TraceColors[i] | unchecked((int)0xFF000000)), waveforms.Select(w => w.Color.ToArgb()));

            foreach (var toggle in new (string Text, Func<bool> Shown)[]
            {
                ("Cursors", () => viewer.Display.MainDrawingBase.ShowCursors),
                ("Grid", () => viewer.Display.MainDrawingBase.ShowGrid),
                ("Legend", () => viewer.Display.MainDrawingBase.ShowLegend),
            })
            {
                CheckBox box = Find<CheckBox>(viewer, toggle.Text);
                bool before = toggle.Shown();
                Assert.Equal(before, box.Checked);
                box.Checked = !before;
                Assert.Equal(!before, toggle.Shown());
            }

            viewer.Display.MainDrawingBase.ShowCursors = true;
            viewer.Display.SetCursorA(0.01);
            viewer.Display.SetCursorB(0.05);
            Pump(200);
            Assert.NotNull(Find<Label>(viewer, "TB-TA: 40 ms"));
        });

        [Fact]
        public void DroppedAsciiAndWaveFilesAreImportedIntoTheViewsDataFolderAndShown() => Run(dir =>
        {
            WaveformViewer viewer = Start();
            string view = Path.Combine(dir, "drop.efv");
            viewer.SaveView(view, true);
            viewer.LoadView(view);
            Directory.CreateDirectory(Path.Combine(dir, "data"));

            string asd = Path.Combine(dir, "table.asd");
            File.WriteAllLines(asd, new[] { "Starttime\t01.03.2024 12:30:15", "Triggertime\t12:30:15.5", "Samplerate\t1000 Hz", "Blocklength\t6", "TriggerSample\t2", "Channel\tPressure", "\t", "s\tbar" }
                .Concat(Enumerable.Range(0, 6).Select(i => FormattableString.Invariant($"{i * 0.001:0.000}\t{i * 1.5:0.0}"))));
            string wav = Path.Combine(dir, "sound.wav");
            using (var writer = new WaveFileWriter(wav, new WaveFormat(8000, 16, 1)))
                writer.WriteSamples(Enumerable.Range(0, 100).Select(i => (short)(i * 256)).ToArray(), 0, 100);

            PictureBox target = viewer.Display.PictureBox;
            Func<string[], DragEventArgs> drag = files =>
            {
                System.Drawing.Point p = target.PointToScreen(new System.Drawing.Point(target.Width / 2, target.Height / 2));
                return new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.None);
            };
            // every dropped file needs an importer
            DragEventArgs refused = drag(new[] { asd, Path.Combine(dir, "notes.txt") });
            typeof(Control).GetMethod("OnDragOver", Hidden).Invoke(target, new object[] { refused });
            Assert.Equal(DragDropEffects.None, refused.Effect);
            DragEventArgs taken = drag(new[] { asd, wav });
            typeof(Control).GetMethod("OnDragOver", Hidden).Invoke(target, new object[] { taken });
            Assert.Equal(DragDropEffects.Copy, taken.Effect);

            typeof(Control).GetMethod("OnDragDrop", Hidden).Invoke(target, new object[] { taken });
            Pump(1500);

            // one file per importer, named after its first file, in the view's data folder
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(Path.Combine(dir, "data", "table.tpc5"), false))
                Assert.Equal(new[] { 0, 1.5, 3, 4.5, 6, 7.5 }, Values(handle.Tpc5File.Measurements.Single().Channels.Single(), 0));
            Assert.True(File.Exists(Path.Combine(dir, "data", "sound.tpc5")));
            Assert.Equal(new[] { "Front_Left", "Pressure" }, viewer.Display.GetWaveforms().Select(w => w.LegendText.Split(' ')[0]).OrderBy(n => n, StringComparer.Ordinal));
        });

        [Fact]
        public void SaveTpc5WritesTheCheckedTracesWithTheirDataReduction() => Run(dir =>
        {
            WaveformViewer viewer = Start(HdfFilesTests.WriteTwoChannelFile(dir));
            string target = TestPaths.NewTempDirectory();
            string title = null;
            When(f => f is FormSave, f =>
            {
                var traces = Named<CheckedListBox>(f, "checkedListBoxTraces");
                traces.SetItemChecked(traces.Items.Cast<object>().ToList().FindIndex(i => i.ToString().Contains("B1")), true);
                Named<ComboBox>(f, "comboBoxReduction").SelectedIndex = (int)DataReductionType.Average;
                Named<NumericUpDown>(f, "nudFactor").Value = 10;
                Named<TextBox>(f, "textBoxDirectory").Text = Path.Combine(target, "new");
                Named<TextBox>(f, "textBoxFilename").Text = "reduced";
                Pump(300);
                title = f.Text;
                Named<Button>(f, "buttonOK").PerformClick();
            });
            Tab(viewer, "Data");
            ClickRibbon(viewer, "rbSaveTpc5Item");

            // B1: 3 blocks of 200 samples, every 10 averaged
            Assert.Equal("Save TPC5 (60 Samples)", title);
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(Path.Combine(target, "new", "reduced.tpc5"), false))
            {
                Assert.True(handle.IsOpen, handle.ErrorString);
                IChannel channel = handle.Tpc5File.Measurements.Single().Channels.Single();
                Assert.Equal("B1", channel.Name);
                Assert.Equal(3, channel.Blocks.Count);
                double expected = Enumerable.Range(10, 10).Average(i => Math.Sin(i * 0.1) + 2);
                Assert.Equal(expected, Values(channel, 2)[1], 6);
                Assert.Equal(20, Values(channel, 2).Length);
            }
        });

        [Fact]
        public void ExportWritesTheChosenTracesAsAsciiFiles() => Run(dir =>
        {
            WaveformViewer viewer = Start(HdfFilesTests.WriteTwoChannelFile(dir));
            string target = TestPaths.NewTempDirectory();
            Dictionary<string, string> ascii = ApplicationSettings.AppzSettings.GetFileExportSettings("ascii");
            ascii["Directory"] = target;
            ascii["FilenamePrefix"] = "exp";
            string format = null;
            When(f => f.GetType().Name == "FormFileExport", f =>
            {
                format = Named<ComboBox>(f, "comboBoxFileFormat").Text;
                Named<Button>(f, "button2").PerformClick();
                Named<Button>(f, "buttonOK").PerformClick();
            });
            Tab(viewer, "Data");
            ClickRibbon(viewer, "rbExportItem");

            Assert.Equal("Ascii File (*.asd)", format);
            Assert.Equal(new[] { "exp_A1_001.asd", "exp_A1_002.asd", "exp_A1_003.asd", "exp_B1_001.asd", "exp_B1_002.asd", "exp_B1_003.asd" },
                Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal("Ascii File (*.asd)", ApplicationSettings.AppzSettings.LastFileExportType);
        });

        [Fact]
        public void NewViewKeepsItsFilesIsLoadedAgainAtTheNextStartAndListedAsRecent() => Run(dir =>
        {
            string file = HdfFilesTests.WriteTwoChannelFile(dir);
            WaveformViewer viewer = Start();
            Assert.True(viewer.ShowStartupPage);
            AnswerFileDialog(Path.Combine(dir, "v1.efv"));
            Find<Button>(viewer, "New view").PerformClick();
            string view = Path.Combine(dir, "v1", "v1.efv");
            Assert.True(File.Exists(view));
            Assert.True(Directory.Exists(Path.Combine(dir, "v1", "data")));
            Assert.Equal("FileViewer - v1.efv", viewer.Text);
            Assert.False(viewer.ShowStartupPage);

            Tab(viewer, "Data");
            AnswerFileDialog(file);
            ClickRibbon(viewer, "rbtLoadFile");
            Assert.Equal(2, viewer.Display.GetWaveforms().Count);
            viewer.Close();

            // the next start loads the last view, saved on closing, and lists it on the start page
            viewer = Start();
            Assert.Equal(view, viewer.CurrentViewFile);
            Assert.Equal(2, viewer.Display.GetWaveforms().Count);
            viewer.ShowStartupPage = true;
            Pump(300);
            Assert.Equal(view, Find<Button>(viewer, "v1.efv").Tag);
            // opened again, the view takes the place of the shown one
            AnswerFileDialog(view);
            Find<Button>(viewer, "Open view").PerformClick();
            Assert.False(viewer.ShowStartupPage);
            Assert.Equal(2, viewer.Display.GetWaveforms().Count);
        });

        [Fact]
        public void StartPageTellsOfANewerVersionOnTheUpdateServer() => Run(dir =>
        {
            File.WriteAllText(Path.Combine(dir, "FileViewer.json"), "{\"Version\":\"99.0.0.0\",\"Notes\":\"\",\"File\":\"Setup.exe\"}");
            using (var server = new UpdateServerHost(UpdateInstallerTests.FreePort(), dir))
            {
                server.Start();
                ApplicationConfiguration.Config.OnlineUpdate = true;
                ApplicationConfiguration.Config.UpdateServerUrl = server.BaseUrl;
                WaveformViewer viewer = Start();
                Assert.Equal("Version 99.0.0.0 is available", Named<Control>(viewer, "mlUpdateAvailable").Text);
            }
        });

        [Fact]
        public void LanguageChangeClosesTheViewerWhichProgramOpensAgainInTheNewLanguage() => Run(dir =>
        {
            WaveformViewer viewer = Start();
            ComboBox languages = Named<ComboBox>(viewer, "mcbLanguage");
            languages.Items.Add(new LanguageItem(new CultureInfo("de")));
            When(f => f.GetType().Name == "MessageBoxForm", f => Find<Button>(f, "Yes").PerformClick());
            languages.SelectedIndex = 1;
            Pump(300);

            Assert.True(Program.ChangeLangFlag);
            Assert.True(viewer.IsDisposed);
            Assert.Equal("de", ApplicationSettings.AppzSettings.Language);
            viewer = Start();
            Assert.False(Program.ChangeLangFlag);
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
        });
    }
}
