using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.AddIn;
using Solrilor.Experiment;
using Solrilor.TranAX;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// The main program (TranAX): its window as Program.Main makes it, with the recorder system in
    /// TpcSystemHolder and a simulated recorder connected by URL, as from the device finder.
    /// </summary>
    public class MainProgramTests
    {
        /// <summary>
        /// The program lays out its workspace class before anything asks for the formula editor,
        /// which Mono cannot load (WPF): once it has failed, classes with a field of its type fail
        /// too. Other tests' function scans ask for it, so the workspace class is laid out first.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void LoadWorkspaceClass() =>
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Solrilor.Skeletons.TabbedSkeleton).TypeHandle);

        private class DesignTime : LicenseContext
        {
            public override LicenseUsageMode UsageMode => LicenseUsageMode.Designtime;
        }

        internal static void WithMainWindow(string url, Action<MainWindow> test)
        {
            UiThread.Run(() =>
            {
                TransPCSystem system = new TransPCSystem();
                TpcSystemHolder.TheTpcSystem = system;
                // The workspace starts MefCore's plug-in scan unless at design time; the scan reads
                // the entry assembly, which the test domain lacks, and Mono raises Application.Idle,
                // where the workspace takes the scan's result, on every thread with a message loop.
                // The add-in test composes the program's catalogs itself.
                LicenseContext context = LicenseManager.CurrentContext;
                LicenseManager.CurrentContext = new DesignTime();
                MainWindow created;
                try { created = new MainWindow(); }
                finally { LicenseManager.CurrentContext = context; }
                using (MainWindow window = created)
                {
                    IntPtr handle = window.Handle;
                    system.SynchronizingObject = window;
                    try
                    {
                        window.Show();
                        system.Urls.Add(url);
                        DateTime end = DateTime.Now.AddSeconds(20);
                        while (system.Devices.Count == 0 && DateTime.Now < end)
                        {
                            Application.DoEvents();
                            Thread.Sleep(20);
                        }
                        test(window);
                    }
                    finally
                    {
                        // The system posts its status through the window until it is disposed.
                        system.Dispose();
                        TpcSystemHolder.TheTpcSystem = null;
                    }
                }
                // What the window's experiment handling put into the experiment's statics.
                ExperimentSet.CreateDefaultContent = null;
                ExperimentHandle.OpenCustomExperimentDialog = null;
            });
        }

        [Fact]
        public void Start_WorkspaceUnderTheRibbon_ControlPanelDockedWithTheRecorder()
        {
            WithMainWindow("127.0.0.1:10070", window =>
            {
                Assert.Equal(new[] { "Home", "Plug-ins" }, window.Ribbon.Tabs.Select(t => t.Text));
                Assert.Equal(new[] { "Experiment", "Pages" }, window.Ribbon.Tabs[0].Panels.Select(p => p.Text));
                Assert.True(window.Skeleton.Visible);
                var content = window.Skeleton.DockingManager.Contents.FindUniqueName("ControlPanel");
                Assert.Same(window.ControlPanel, content.Control);
                Assert.True(content.Visible);
                Assert.True(window.Skeleton.DockingManager.Contents.FindUniqueName("MFCControl").Visible);
                Assert.Equal("127.0.0.1:10070", TpcSystemHolder.TheTpcSystem.Devices.Single().Url);
            });
        }

        /// <summary>Imports the add-ins the way 042's MefCore does.</summary>
        private class Importer
        {
            [ImportMany]
            public List<Lazy<IAddIn, IAddInMetaData>> ControlList = null;
        }

        [Fact]
        public void AddIn_SGA2FromThePluginFolder_ButtonInThePluginTab()
        {
            WithMainWindow("127.0.0.1:10071", window =>
            {
                // MefCore's catalogs: the program's own (its IHost export) and bin/Plugins/TranAX.
                var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(MainWindow).Assembly),
                    new DirectoryCatalog(Path.Combine(TestPaths.BinDirectory, "Plugins", "TranAX"), "*.exe"));
                using (var container = new CompositionContainer(catalog))
                {
                    var importer = new Importer();
                    container.ComposeParts(importer);
                    var sga2 = importer.ControlList.Single();
                    Assert.Contains("TranAX", sga2.Metadata.ProductName.Split(',').Select(p => p.Trim()));
                    sga2.Value.LoadAddIn();

                    var panel = window.PluginTab.Panels.Single();
                    Assert.Equal("SGA2 Configuration", panel.Items.Single().Text);
                }
            });
        }
    }
}
