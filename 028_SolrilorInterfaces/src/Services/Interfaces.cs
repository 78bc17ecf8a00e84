/*
 * Defines the contracts and small types that a host application and its plug-ins share: service
 * lookup, experiment opening with a notification event, reference objects that raise
 * property-change events, ribbon and toolbar hooks for WinForms, XML layout persistence, and a GDI
 * drawing context. Most of it is interfaces only. The concrete code is ExperimentSetEventArgs, a
 * Panel-based dock-area base class, the dock-state struct, the dock-location flags and
 * GdiDrawingContext, which bundles a Graphics with zoom, print and DPI settings.
 */
namespace Solrilor.Interfaces.Services
{
    using System;

    public class ExperimentSetEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the path exactly as given, with no check, so a null or empty path reaches
        /// handlers unchanged.
        /// </summary>
        public ExperimentSetEventArgs(string filepath)
        {
            Filepath = filepath;
        }

        public string Filepath { get; }
    }
}

namespace Solrilor.Interfaces.Application
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IReferenceObject : INotifyPropertyChanged
    {
        string Name { get; set; }

        object Data { get; set; }

        int Index { get; set; }

        int Length { get; }

        object Tag { get; set; }

        bool CheckIndex(int index);

        void SuspendEvents();

        void ResumeEvents();

        IReferenceObject[] Children { get; }

        string PropertyName { get; }
  
        Dictionary<string, object> ValuesBefore { get; }
    }
}

namespace Solrilor.Interfaces.Services
{
    public interface IServiceLocator
    {
        T GetService<T>();
    }
}

namespace Solrilor.Interfaces.Services
{
    using System;

    public interface IExperimentService
    {
        string ExperimentPath { get; }

        string ExperimentSetFilepath { get; }
        
        event EventHandler<ExperimentSetEventArgs> ExperimentSetOpened;

        bool OpenExperimentSet(string filepath);

        bool OpenExperiment(string path);
    }
}

namespace Solrilor.Interfaces.WinForms.Ribbon
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public interface IRibbonTab
    {
        IRibbonPanel PluginPanel { get; }
    }

    public interface IRibbonPanel
    {
        IRibbonButton AddButton(string text, Image smallImage, Image image, EventHandler clickEvent);

        void RemoveButton(IRibbonButton button);
    }

    /// <summary>
    /// A button that a plug-in added to a ribbon panel; handed back to remove it again.
    /// </summary>
    public interface IRibbonButton
    {
    }
}

namespace Solrilor.Interfaces.WinForms.ToolBar
{
    using System;
    using System.Windows.Forms;

    public interface IToolBarManager
    {
        void AddStrip(IToolBarStrip strip);

        void RemoveStrip(IToolBarStrip strip);
    }
}

namespace Solrilor.Interfaces.WinForms.ToolBar
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Name and Controls are implemented explicitly and forward to the inherited Panel members. The
    /// abstract RecalculateLayout also satisfies the interface method of the same name, so
    /// subclasses only have to supply the layout logic.
    /// </summary>
    public abstract class AbstractToolBarDockArea : Panel, IToolBarDockArea
    {
        public abstract void RecalculateLayout();

        /// <summary>
        /// Going through the interface reads and renames the panel itself, because the accessors
        /// forward to Control.Name.
        /// </summary>
        string IToolBarDockArea.Name
        {
            get => Name;
            set => Name = value;
        }

        ControlCollection IToolBarDockArea.Controls => Controls;
    }

    public interface IToolBarDockArea
    {
        string Name { get; set; }

        Control.ControlCollection Controls { get; }

        void RecalculateLayout();
    }

    /// <summary>
    /// A struct is copied on assignment. Changing the fields of a value read from CurrentState does
    /// not affect the strip until the whole value is assigned back.
    /// </summary>
    public struct ToolBarDockState
    {
        public AbstractToolBarDockArea DockArea;

        public int DockLine;

        public int DockOffset;

        public bool IsFloating;

        public Point FloatLocation;

        public Size FloatSize;
    }

    /// <summary>
    /// Each location has its own bit, so locations combine with |. For example, Top | Bottom is
    /// 0x05, and All is 0x0F. Test membership with &amp; or HasFlag rather than ==.
    /// </summary>
    [Flags]
    public enum AllowedDockLocation
    {
        None = 0x00,

        Top = 0x01,

        Left = 0x02,

        Bottom = 0x04,

        Right = 0x08,

        All = Top | Left | Bottom | Right
    }

    public interface IToolBarFactory
    {
        IToolBarStrip CreateToolBarStrip(string uniqueName, string text);
    }

    public interface IToolBarStrip
    {
        ToolStripItemCollection Items { get; }

        int DockLine { get; set; }

        string Name { get; set; }

        bool AutoSize { get; set; }

        bool ClickThrough { get; set; }

        int DefaultPosition { get; set; }

        ToolStripLayoutStyle LayoutStyle { get; set; }

        DockStyle Dock { get; set; }

        event EventHandler StartDragging;

        event EventHandler CheckDragging;

        event EventHandler EndDragging;

        object Tag { get; set; }

        string Text { get; set; }

        ToolBarDockState CurrentState { get; set; }

        bool Visible { get; set; }

        Control Itself { get; }
    }
}

namespace Solrilor.Interfaces.Layout
{
    public interface ICustomerLayout
    {
        string GetXmlLayout(string filepath, bool saveAs);

        void SetXmlLayout(string filepath, string xmlLayout);
    }

    public interface ICustomLayoutIdentifier : ICustomerLayout
    {
        string CustomLayoutIdentifier { get; }
    }
}

namespace Solrilor.Interfaces.Gdi
{
    using System.Drawing;

    public interface IControlDrawing
    {
        void DrawOn(GdiDrawingContext context, RectangleF rect);

        SizeF CurrentSizeOnScreen { get; }
    }

    public class GdiDrawingContext
    {
        private Graphics _graphics;

        private float _screenDpi;

        private bool _isPrinting;

        /// <summary>
        /// Starts at 1, which means no zoom. Any constructor that takes no zoom factor keeps this
        /// value.
        /// </summary>
        private float _zoomFactor = 1;

        /// <summary>
        /// Every other constructor chains down to this one. The desktop DPI lookup therefore always
        /// runs first, and the later overloads only change fields afterwards.
        /// </summary>
        public GdiDrawingContext(Graphics graphics)
        {
            Graphics = graphics;
            // A zero window handle gives the Graphics of the desktop. It is disposed straight
            // away, and only its horizontal DPI is kept.
            using (var gr = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                _screenDpi = gr.DpiX;
            }
        }

        public GdiDrawingContext(Graphics graphics, float zoomFactor)
            : this(graphics)
        {
            ZoomFactor = zoomFactor;
        }

        public GdiDrawingContext(Graphics graphics, bool isPrinting)
            : this(graphics)
        {
            IsPrinting = isPrinting;
        }

        public GdiDrawingContext(Graphics graphics, bool isPrinting, bool isPreview)
            : this(graphics, isPrinting)
        {
            IsPreview = isPreview;
        }

        public GdiDrawingContext(Graphics graphics, float zoomFactor, bool isPrinting)
            : this(graphics)
        {
            ZoomFactor = zoomFactor;
            IsPrinting = isPrinting;
        }

        public GdiDrawingContext(Graphics graphics, float zoomFactor, bool isPrinting, bool isPreview)
            : this(graphics, zoomFactor, isPrinting)
        {
            IsPreview = isPreview;
        }

        public GdiDrawingContext(Graphics graphics, float zoomFactor, bool isPrinting, bool isPreview, float customDpi)
            : this(graphics, zoomFactor, isPrinting, isPreview)
        {
            // Overwrites the desktop DPI that the chained constructor measured, so ScreenDpi
            // reports customDpi. The screen query still runs beforehand.
            _screenDpi = customDpi;
        }

        public Graphics Graphics
        {
            get => _graphics;
            private set => _graphics = value;
        }

        public float ZoomFactor
        {
            get => _zoomFactor;
            set => _zoomFactor = value;
        }

        public bool IsPrinting
        {
            get => _isPrinting;
            set => _isPrinting = value;
        }

        public bool IsPreview { get; set; }

        /// <summary>
        /// True only when printing is set and preview is not. For example, printing true with
        /// preview true gives false.
        /// </summary>
        public bool IsPrintingToPrinter => IsPrinting && !IsPreview;

        /// <summary>
        /// True only when the factor is below 1. A factor of 1.5 or the default 1 gives false.
        /// </summary>
        public bool IsZooming => ZoomFactor < 1;

        public float ScreenDpi => _screenDpi;
    }
}
