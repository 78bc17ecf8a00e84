using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Solrilor.Experiment;
using Xunit;

namespace Solrilor.Tests
{
    public class ExperimentTests
    {
        /// <summary>
        /// Handlers as the program (042's ExperimentHandleSaveLoad) joins them: default content for
        /// new entries, the layout written on Save, read on Load.
        /// </summary>
        class Host : IDisposable
        {
            public readonly List<string> Log = new List<string>();
            public string LayoutToSave = "<layout />";

            public Host()
            {
                ExperimentSet.CreateDefaultContent = OnCreateDefaultContent;
                ExperimentHandle.Save += OnSave;
                ExperimentHandle.Load += OnLoad;
            }

            void OnCreateDefaultContent(DefaultContentConfiguration configuration)
            {
                Log.Add("default " + configuration.TemplateType + " " + configuration.ContentFile.Fullname);
                configuration.ContentFile.Content = "<empty />";
            }

            void OnSave(object sender, SaveEventArgs e)
            {
                ExperimentSet target = e.ExperimentSetAs ?? e.ExperimentSet;
                Log.Add("save " + e.Options + " " + e.SaveAs + " " + Path.GetFileName(target.Filepath));
                target.Layout = LayoutToSave;
                target.Save();
            }

            void OnLoad(object sender, LoadEventArgs e)
            {
                Log.Add("load " + e.Options + " " + e.ExperimentSet.Layout);
            }

            public void Dispose()
            {
                ExperimentHandle.Save -= OnSave;
                ExperimentHandle.Load -= OnLoad;
                ExperimentSet.CreateDefaultContent = null;
                ExperimentHandle.Reset();
            }
        }

        [Fact]
        public void SaveWithExternals_TakesTheFileTracesOfAWaveformPage_ReopenedFromThePackage()
        {
            string dir = TestPaths.NewTempDirectory();
            string trace = HdfFilesTests.WriteTwoChannelFile(dir), package = Path.Combine(dir, "Package.zip");
            MainProgramTests.WithMainWindow("127.0.0.1:10078", window =>
            {
                string exp = Path.Combine(dir, "Run.exp", "Run.exp");
                ExperimentHandle.CreateNewExperiment(exp, Path.ChangeExtension(exp, "zip"), null);
                ExperimentHandle.LoadExperiment(exp, true, true, false);
                MainProgramTests.Click(window, "Waveform");
                // The file dropped on the display.
                window.Skeleton.GetAllWaveformDisplays(false).Single().AddFile(trace);
                ViewerTests.AnswerFileDialog(package);
                MainProgramTests.Click(window, "Save with externals");
                File.Delete(trace);

                ViewerTests.AnswerFileDialog(package);
                MainProgramTests.Click(window, "Open experiment set");
                var files = window.Skeleton.GetAllWaveformDisplays(true).Single().GetWaveforms().Select(w => w.GetDescription().FilePath).ToList();
                Assert.Equal(2, files.Count);
                Assert.All(files, f => Assert.True(f.EndsWith("two.tpc5") && File.Exists(f)));
                ExperimentHandle.Reset();
            });
            using (var archive = System.IO.Compression.ZipFile.OpenRead(package))
                Assert.Contains("data/two.tpc5", archive.Entries.Select(e => e.FullName));
        }

        [Fact]
        public void SetWithAnEmptyLayout_OpensInTheProgram()
        {
            string dir = TestPaths.NewTempDirectory();
            string setFile = Path.Combine(dir, "NoLayout.zip");
            MainProgramTests.WithMainWindow("127.0.0.1:10081", window =>
            {
                using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
                {
                    set.CreateValidEmptyConfiguration();
                    set.Layout = "";
                    set.Save();
                }
                Assert.True(ExperimentHandle.LoadExperimentSet(setFile, false));
                Assert.Equal(Path.Combine(dir, "NoLayout.exp", "NoLayout.zip"), ExperimentHandle.ExperimentSetFilepath);
                ExperimentHandle.Reset();
            });
        }

        [Fact]
        public void NewExperiment_SavedAsSet_OpenedAgain()
        {
            string folder = Path.Combine(TestPaths.NewTempDirectory(), "Run1.exp");
            string experimentFile = Path.Combine(folder, "Run1.exp");
            string setFile = Path.Combine(folder, "Run1.zip");
            using (var host = new Host())
            {
                ExperimentHandle.CreateNewExperiment(experimentFile, setFile, null);

                Assert.True(ExperimentUtils.IsExperiment(folder));
                Assert.True(Directory.Exists(Path.Combine(folder, "data")) && Directory.Exists(Path.Combine(folder, "expr")));
                Assert.Contains("<ExperimentSetFile>Run1.zip</ExperimentSetFile>", File.ReadAllText(experimentFile));
                Assert.Equal(new[]
                {
                    "default SaveLayout Run1.lay", "default SaveAutosequence Run1.mfc", "default SaveHardwareSettings Run1.tps.xml",
                    "default SaveColorSettings Run1.ctf", "save 0 True Run1.zip",
                }, host.Log);

                host.Log.Clear();
                Assert.True(ExperimentHandle.LoadExperimentSet(setFile, false));
                Assert.Equal(folder, ExperimentHandle.ExperimentPath);
                host.LayoutToSave = "<layout page='2' />";
                ExperimentHandle.SaveExperimentSet();
                ExperimentHandle.Reset();
                Assert.True(ExperimentHandle.LoadExperimentSet(setFile, false));

                Assert.Equal(new[]
                {
                    "load SaveExperimentSetFile <layout />", "save SaveExperimentSetFile False Run1.zip",
                    "load SaveExperimentSetFile <layout page='2' />",
                }, host.Log);
            }
        }

        [Fact]
        public void OlderExperimentFileWithoutSetPath_OpensTheDefaultArchive()
        {
            string folder = Path.Combine(TestPaths.NewTempDirectory(), "Old.exp");
            string experimentFile = Path.Combine(folder, "Old.exp"), setFile = Path.Combine(folder, "Old.zip");
            using (var host = new Host())
            {
                ExperimentHandle.CreateNewExperiment(experimentFile, setFile, null);
                ExperimentHandle.Reset();
                File.WriteAllText(experimentFile, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(experimentFile), "<ExperimentSetFile>.*</ExperimentSetFile>", ""));
                bool errorShown = false;
                UiThread.Run(() =>
                {
                    // A failed load shows its error in a message box, closed here.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        var box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                        if (box != null)
                        {
                            errorShown = true;
                            box.Close();
                        }
                    };
                    timer.Start();
                    ExperimentHandle.LoadExperiment(experimentFile, true, true, false);
                    timer.Dispose();
                });
                Assert.False(errorShown);
                Assert.Equal(setFile, ExperimentHandle.ExperimentSetFilepath);
                ExperimentHandle.Reset();
            }
        }

        [Fact]
        public void ProtectedSet_KeepsItsContents_UnlessProtectionIsIgnored()
        {
            string setFile = Path.Combine(TestPaths.NewTempDirectory(), "Protected.zip");
            using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
            {
                set.Layout = "<original />";
                set.Settings.IsProtected = true;
                set.Save();
            }
            using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
            {
                Assert.True(set.Settings.IsProtected);
                set.Layout = "<changed />";
                set.Save();
            }
            using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
            {
                Assert.Equal("<original />", set.Layout);
                set.IgnoreProtection = true;
                set.Layout = "<changed />";
                set.Settings.IsProtected = false;
                set.Save();
            }
            using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
            {
                Assert.Equal("<changed />", set.Layout);
            }
        }

        [Fact]
        public void CheckSavingHandler_ForbidsWritingTheLoadedSet()
        {
            string setFile = Path.Combine(TestPaths.NewTempDirectory(), "Viewer.zip");
            using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
            {
                set.Layout = "<original />";
                set.Save();
            }
            EventHandler<CheckSavingEventArgs> viewerMode = (s, e) => e.Cancel = true;
            ExperimentHandle.CheckSaving += viewerMode;
            try
            {
                Assert.True(ExperimentHandle.LoadExperimentSet(setFile, false));
                ExperimentHandle.ExperimentSet.Layout = "<changed />";
                ExperimentHandle.ExperimentSet.Save();
            }
            finally
            {
                ExperimentHandle.CheckSaving -= viewerMode;
                ExperimentHandle.Reset();
            }
            using (ExperimentSet set = ExperimentSet.OpenExperimentSet(setFile))
            {
                Assert.Equal("<original />", set.Layout);
            }
        }

        [Fact]
        public void Description_ForTheCultureItsLanguageOrTheFirst()
        {
            var settings = new ExperimentSetSettings();
            settings.LocalizableDescriptions.Add(new LocalizableDescription { Culture = "de-DE", Description = "Versuch" });
            settings.LocalizableDescriptions.Add(new LocalizableDescription { Culture = "en-US", Description = "Test" });

            Assert.Equal("Test", settings.GetDescription(new CultureInfo("en-US")));
            Assert.Equal("Versuch", settings.GetDescription(new CultureInfo("de-AT")));
            Assert.Equal("Versuch", settings.GetDescription(new CultureInfo("fr-FR")));
            Assert.Equal("", new ExperimentSetSettings().GetDescription(new CultureInfo("fr-FR")));
        }
    }
}
