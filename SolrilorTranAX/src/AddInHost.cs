using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Docking;
using Solrilor.AddIn.Host;
using Solrilor.AddIn.Layout;
using Solrilor.Skeletons;

namespace Solrilor.TranAX
{
    /// <summary>
    /// What add-ins import as their host (IHost is exported by implementing it): the main window's
    /// ribbon and workspace.
    /// </summary>
    public class AddInHost : IHost
    {
        private RibbonPanel _pluginPanel;

        private TabbedSkeleton Skeleton
        {
            get { return MainWindow.Current.Skeleton; }
        }

        public T GetService<T>()
        {
            object service;
            return MainWindow.Current.Services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }

        public Ribbon Ribbon
        {
            get { return MainWindow.Current.Ribbon; }
        }

        public RibbonTab PluginTab
        {
            get { return MainWindow.Current.PluginTab; }
        }

        public RibbonPanel PluginPanel
        {
            get
            {
                if (_pluginPanel == null)
                {
                    _pluginPanel = new RibbonPanel { Text = "Plug-ins" };
                    PluginTab.Panels.Add(_pluginPanel);
                }
                return _pluginPanel;
            }
        }

        public CustomControlDescription GetCustomDescription(Type addIn, Type control)
        {
            return new CustomControlDescription(addIn.GUID.ToString(), control.GUID.ToString(), addIn.Assembly.Location);
        }

        public void CreateTabPage(string title, Control control, CustomControlDescription desc)
        {
            Skeleton.CreateTabPage(title, control, desc);
        }

        public Form CreateWindow(string title, Control control, bool modal, CustomControlDescription desc)
        {
            return Skeleton.CreateWindow(title, control, modal, desc);
        }

        public void CreateDockableWindow(string title, Control control, CustomControlDescription desc)
        {
            CreateDockableWindow(title, control, desc, DockLocation.Right);
        }

        public IDockableWindow CreateDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation)
        {
            return new DockableWindow(Skeleton, Skeleton.CreateDockableWindow(title, control, desc, dockLocation));
        }

        public void CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc)
        {
            CreateSingleDockableWindow(title, control, desc, DockLocation.Right);
        }

        public IDockableWindow CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation)
        {
            return new DockableWindow(Skeleton, Skeleton.CreateSingleDockableWindow(title, control, desc, dockLocation));
        }

        public void SetArgument(string argument)
        {
        }

        public string Language
        {
            get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// A docked window of the workspace, found by its unique name.
        /// </summary>
        private class DockableWindow : IDockableWindow
        {
            private readonly TabbedSkeleton _skeleton;

            public DockableWindow(TabbedSkeleton skeleton, string uniqueName)
            {
                _skeleton = skeleton;
                UniqueName = uniqueName;
            }

            private Content Content
            {
                get { return _skeleton.DockingManager.Contents.FindUniqueName(UniqueName); }
            }

            public string UniqueName { get; private set; }

            public string Title
            {
                get { return Content.Title; }
                set { Content.Title = value; }
            }

            public DockLocation DockLocation
            {
                set
                {
                    State[] states = { State.DockLeft, State.DockRight, State.DockTop, State.DockBottom, State.Floating };
                    _skeleton.DockingManager.SetHiddenState(Content, states[(int)value]);
                }
            }

            public Size DisplaySize
            {
                get { return Content.DisplaySize; }
                set { Content.DisplaySize = value; }
            }

            public Size FloatingSize
            {
                get { return Content.FloatingSize; }
                set { Content.FloatingSize = value; }
            }

            public Size AutoHideSize
            {
                get { return Content.AutoHideSize; }
                set { Content.AutoHideSize = value; }
            }
        }
    }
}
