using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Solrilor.AddIn;
using Solrilor.AddIn.Host;
using Solrilor.AddIn.Layout;
using Xunit;

namespace Solrilor.Tests
{
    public class AddInTests
    {
        /// <summary>An add-in as SGA2's is written: a ribbon button that opens its control.</summary>
        [Guid("3B0E5C7A-5E54-4C3F-9A44-1F7E3C0D2A11")]
        [Export(typeof(IAddIn))]
        [ExportMetadata("Name", "Test")]
        [ExportMetadata("ProductName", "Solrilor")]
        public class TestAddIn : IAddIn
        {
            private readonly Label _control = new Label { Text = "add-in" };

            [Import(typeof(IHost))]
            public IHost Host { get; set; }

            public void LoadAddIn()
            {
                var button = new RibbonButton("Test");
                button.Click += (s, e) => Host.CreateSingleDockableWindow("Test", _control, Host.GetCustomDescription(typeof(TestAddIn), typeof(Label)));
                Host.PluginPanel.Items.Add(button);
            }

            public void RemoveAddIn() { }

            public Control CreateControl(string uid, out string title)
            {
                title = "Test";
                return uid == typeof(Label).GUID.ToString() ? _control : null;
            }

            public Control CreateControl(string uid, out string title, string xmlLayout) => CreateControl(uid, out title);

            public void Dispose() => _control.Dispose();
        }

        /// <summary>
        /// The main program's side: exported as IHost only by implementing it ([InheritedExport]).
        /// </summary>
        public class TestHost : IHost
        {
            public readonly List<string> Windows = new List<string>();
            private readonly RibbonTab _tab = new RibbonTab();
            private readonly RibbonPanel _panel = new RibbonPanel();

            public T GetService<T>() => default(T);
            public Ribbon Ribbon => null;
            public RibbonTab PluginTab => _tab;
            public RibbonPanel PluginPanel => _panel;
            public CustomControlDescription GetCustomDescription(Type addIn, Type control) =>
                new CustomControlDescription(addIn.GUID.ToString(), control.GUID.ToString(), addIn.Assembly.Location);
            public void CreateTabPage(string title, Control control, CustomControlDescription desc) { }
            public Form CreateWindow(string title, Control control, bool modal, CustomControlDescription desc) => null;
            public void CreateDockableWindow(string title, Control control, CustomControlDescription desc) { }
            public IDockableWindow CreateDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation) => null;
            public void CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc) =>
                Windows.Add(title + "|" + desc.UniqueNameAddIn + "|" + desc.UniqueNameControl);
            public IDockableWindow CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation) => null;
            public void SetArgument(string argument) { }
            public string Language => "en";
        }

        /// <summary>Imports the add-ins the way 042's MefCore does.</summary>
        class Importer
        {
            [ImportMany]
            public List<Lazy<IAddIn, IAddInMetaData>> ControlList = null;
        }

        [Fact]
        public void AddInInBin_FoundByMef_LoadedIntoTheHost() => ControlsTests.Ui(() =>
        {
            // The catalog MefCore adds for a plug-in folder, limited to the add-in's file: bin/ also
            // holds assemblies bound to WPF, whose types do not load under Mono.
            using (var container = new CompositionContainer(new DirectoryCatalog(TestPaths.BinDirectory, "Solrilor.Tests.dll")))
            {
                var importer = new Importer();
                container.ComposeParts(importer);

                // MefCore.FindPlugin: the add-in whose type GUID is the uid stored in a layout.
                string uid = typeof(TestAddIn).GUID.ToString();
                Lazy<IAddIn, IAddInMetaData> found = importer.ControlList.Single(item => item.Value.GetType().GUID.ToString().Equals(uid));
                Assert.Equal("Test", found.Metadata.Name);
                Assert.Equal("4.0.0.0", found.Metadata.MinVersion);
                Assert.Null(found.Metadata.MaxVersion);

                found.Value.LoadAddIn();
                var host = (TestHost)((TestAddIn)found.Value).Host;
                var button = (RibbonButton)host.PluginPanel.Items.Single();
                // The click a user makes on the button in the host's ribbon.
                typeof(RibbonItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });

                Assert.Equal(new[] { "Test|" + uid + "|" + typeof(Label).GUID }, host.Windows);
                Assert.NotNull(found.Value.CreateControl(typeof(Label).GUID.ToString(), out string title, "<layout />"));
            }
        });
    }
}
