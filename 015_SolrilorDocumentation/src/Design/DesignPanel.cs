/*
 * Hosts one printable report page as a Windows Forms panel. Each hosted control is wrapped in a
 * ResizableSelection when added, while lines and rectangles live as shapes in a DrawingController.
 * DrawOn renders everything: the cached grid, elements, waveforms split over pages, shapes,
 * templates from earlier pages and the border. Paint calls it for the screen, and a different
 * context reuses it elsewhere. Mouse and key handlers add, select, copy, paste, move and delete
 * elements, mostly through the command stack. Static fields (pending element type, shared template
 * menu and its target, page being rendered) are shared by every panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Services;

using Solrilor.AddIn.Layout;
using Solrilor.Documentation.Commands;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Experiment;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Documentation.Design
{
    public class DesignPanel : Panel, IControlDrawing, IUpdateControl
    {
        #region ChildClasses

        /// <summary>
        /// Root object written to and read from .tpl files by the template menu handlers. It holds
        /// one ResizableDescription per page-template element, whose X and Y are stored as
        /// fractions of the page size in units.
        /// </summary>
        public class TemplatePageDescription
        {
            public List<ResizableDescription> TemplateItems
            {
                get { return _resizableItems; }
                set { _resizableItems = value; }
            }
            /// <summary>
            /// Starts as an empty list, so the save handler can add items right away and a file
            /// with no template elements still serializes.
            /// </summary>
            private List<ResizableDescription> _resizableItems = new List<ResizableDescription>();
        }

        #endregion

        #region Members

        /// <summary>
        /// Owns this page's shapes; DrawOn asks it to paint them, Shapes exposes its list, and
        /// AddLine/AddRectangle delegate to it.
        /// </summary>
        private DrawingController _controller;
        private PaperControl _paperControl;
        private PaperView _paperView;
        private Snapping _snapping;
        /// <summary>
        /// One ResizableSelection per hosted child control, in the order children were added.
        /// DesignPanel_ControlAdded appends and DesignPanel_ControlRemoved removes; drawing, hit
        /// testing and description export all walk it in this order.
        /// </summary>
        private List<ResizingComponents.ResizableSelection> _list = new List<ResizingComponents.ResizableSelection>();
        private ElementInfoContainer _infoContainer;
        private ElementSelection _selection;
        private ServiceLocator _serviceLocator;
        /// <summary>
        /// Selection that receives forwarded mouse down, move and up events while a newly created
        /// element is sized by dragging; DesignPanel_MouseUp clears it.
        /// </summary>
        private ResizingComponents.ResizableSelection _currentSelection;
        private ScrollableControl _parentScrollableControl;
        private IContainer components;
        /// <summary>
        /// Set just before a child control moves to another parent (a popup holder or another
        /// panel). The next DesignPanel_ControlRemoved then keeps the child alive instead of
        /// disposing it, and resets the flag to false.
        /// </summary>
        private bool _dontDisposeChild;
        private bool _drawBorder;
        /// <summary>
        /// While true, DrawOn leaves _currentRenderPage alone. It is raised around drawing a
        /// template element taken from an earlier page, so the template's own nested DrawOn does
        /// not overwrite the number of the page actually being rendered.
        /// </summary>
        private static bool _doNotChangeRenderPage = false;
        /// <summary>
        /// One-based number of the page whose drawing is in progress, shared by all panels; it
        /// stays -1 until the first DrawOn.
        /// </summary>
        private static int _currentRenderPage = -1;
        /// <summary>
        /// A single context menu serves every panel. Its click handlers are static, so the panel
        /// they work on is passed through _currentPanel, which a right click sets before showing
        /// the menu.
        /// </summary>
        private static ContextMenuStrip _contextMenuStripTemplate = null;
        private static ToolStripItem _saveTemplateItem, _loadTemplateItem;
        /// <summary>
        /// Target of the template menu: the right-clicked page itself for loading, or the page
        /// hosting the right-clicked template element for saving.
        /// </summary>
        private static DesignPanel _currentPanel;

        #endregion

        #region ViewProperties

        /// <summary>
        /// Folder name appended to the experiment path, or to the executable's folder, for images
        /// pasted from the clipboard; see GlobalImagePath.
        /// </summary>
        private string _imageFolder = "images";

        /// <summary>
        /// Default size in screen pixels for a pasted image; PasteImageElement snaps both values to
        /// the grid.
        /// </summary>
        private int _imageWidthPixel = 200;

        private int _imageHeightPixel = 100;

        #endregion

        #region Rendering

        /// <summary>
        /// Settings seen by the last ClearCache: zoom, grid visibility, full-grid mode, client
        /// rectangle and grid width. A change in any one discards the cached grid bitmaps; the -1
        /// start values make the first comparison differ.
        /// </summary>
        private float _lastZoomFactor = -1.0f;

        /// <summary>
        /// Grid bitmaps keyed by page orientation, "landscape" or "portrait", so switching
        /// orientation back reuses a bitmap as long as nothing else changed.
        /// </summary>
        private Dictionary<string, Image> _cachedGrid = new Dictionary<string, Image>();

        private bool _lastShowGrid;

        private bool _drawFullGrid = true;

        private bool _lastDrawFullGrid;

        private float _lastGridWidth = -1.0f;

        private Rectangle _lastClientRect = Rectangle.Empty;

        #region Caching

        /// <summary>
        /// Cached page image; the NeedsUpdate setter and a switch into design mode dispose it
        /// through DisposeCachedView.
        /// </summary>
        private Image _cachedDesignView = null;

        private bool _needsUpdate = false;
        
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the shared template context menu and the add-element cursor once for all panels.
        /// DesignPanel_MouseDown toggles which of the two menu items is visible before each
        /// display.
        /// </summary>
        static DesignPanel()
        {
            _contextMenuStripTemplate = new ContextMenuStrip();
            _saveTemplateItem = new ToolStripMenuItem("Save Template", null, new EventHandler(saveTemplateToolStripMenuItem_Click));
            _loadTemplateItem = new ToolStripMenuItem("Load Template", null, new EventHandler(loadTemplateToolStripMenuItem_Click));
            _contextMenuStripTemplate.Items.Add(_saveTemplateItem);
            _contextMenuStripTemplate.Items.Add(_loadTemplateItem);

            _addCursor = CursorHelper.CreateCursorNoResize(ResDocPlugin.addCursor, 0, 0);
        }

        /// <summary>
        /// Subscribes to the panel's own mouse, paint and control add/remove events and creates the
        /// DrawingController for shapes. It takes the shared Snapping, ElementInfoContainer and
        /// ElementSelection services from the paper view's locator. Dispose undoes the same
        /// subscriptions, so any handler added here must be removed there too.
        /// </summary>
        public DesignPanel(PaperView paperView, PaperControl paperControl)
        {
            PaperView.UpdateControls.Add(this);

            _paperView = paperView;
            _paperView.DesignModeChanged += new EventHandler(_paperView_DesignModeChanged);

            _paperControl = paperControl;
            // DesignPanel
            this.ControlAdded += new ControlEventHandler(DesignPanel_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(DesignPanel_ControlRemoved);
            this.Paint += new PaintEventHandler(DesignPanel_Paint);
            this.MouseDown += new MouseEventHandler(DesignPanel_MouseDown);
            this.MouseMove += new MouseEventHandler(DesignPanel_MouseMove);
            this.MouseUp += new MouseEventHandler(DesignPanel_MouseUp);
            this.Click += new EventHandler(DesignPanel_Click);
            this.DoubleClick += new EventHandler(DesignPanel_DoubleClick);

            _controller = new DrawingController(PaperView, this, paperView.ServiceLocator);
            _controller.ElementRemoved += new EventHandler(_controller_ElementRemoved);
            _serviceLocator = paperView.ServiceLocator;
            _snapping = (Snapping)_serviceLocator.GetService(typeof(Snapping));
            _snapping.ShowGridChanged += new EventHandler(_snapping_ShowGridChanged);
            _infoContainer = (ElementInfoContainer)_serviceLocator.GetService(typeof(ElementInfoContainer));
            _selection = (ElementSelection)_serviceLocator.GetService(typeof(ElementSelection));

            // Going through the DrawBorder setter also sets NeedsUpdate, so the cached view is
            // dropped from the start.
            DrawBorder = PaperView.DrawPaperMargin;
        }

        #endregion

        #region IndependentProperties

        public bool IsDesign
        {
            get { return PaperView.IsDesign; }
        }

        public List<ResizingComponents.ResizableSelection> ResizableItems
        {
            get { return _list; }
        }

        public bool ContainElements
        {
            // True if the page holds at least one hosted control or one shape. OnKeyUpPressed uses
            // it to decide whether deleting the whole page needs a confirmation.
            get { return ResizableItems.Count != 0 || Shapes.Count != 0; }
        }

        public bool Landscape
        {
            get { return PaperControl.Landscape; }
        }

        public PrinterWrapper Printer
        {
            get { return PaperView.Printer; }
        }

        public IExternDisplayElements ExternDisplayElements
        {
            get { return PaperView.ExternDisplayElements; }
        }

        public IExternScalarTableElements ExternScalarElements
        {
            get { return PaperView.ExternScalarTableElements; }
        }

        #endregion

        #region ReferenceProperties

        public PaperView PaperView
        {
            get { return _paperView; }
        }

        public PaperControl PaperControl
        {
            get { return _paperControl; }
        }

        public Snapping Snapping
        {
            get { return _snapping; }
        }

        public ElementInfoContainer InfoContainer
        {
            get { return _infoContainer; }
        }

        public ElementSelection Selection
        {
            get { return _selection; }
        }

        public ServiceLocator ServiceLocator
        {
            get { return _serviceLocator; }
        }

        public Solrilor.Utils.Command.CommandStack CommandStack
        {
            get { return PaperView.CommandStack; }
        }

        /// <summary>
        /// Only a real change does anything: it stores the value and disposes the cached page
        /// image. Repeated assignments of the same value, as frequent data events produce, cost
        /// nothing further.
        /// </summary>
        public bool NeedsUpdate
        {
            get
            {
                return _needsUpdate;
            }
            set
            {
                if (_needsUpdate == value)
                {
                    return;
                }
                _needsUpdate = value;
                DisposeCachedView();
            }
        }

        public bool UpdateParent
        {
            get { return false; }
        }

        /// <summary>
        /// Uses the experiment folder when a path is set, otherwise the running executable's
        /// folder, then appends _imageFolder. It creates that folder when missing, so callers can
        /// write into it straight away. Example: with no experiment path the result is the
        /// executable's folder plus "images".
        /// </summary>
        private string GlobalImagePath
        {
            get
            {
                string imagePath = "";
                
                if (String.IsNullOrEmpty(ExperimentHandle.ExperimentPath))
                {
                    imagePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                }
                else
                {
                    imagePath = ExperimentHandle.ExperimentPath;
                }

                imagePath = Path.Combine(imagePath, _imageFolder);

                if (!Directory.Exists(imagePath))
                {
                    Directory.CreateDirectory(imagePath);
                }

                return imagePath;
            } 
        }

        /// <summary>
        /// List of all shapes
        /// </summary>
        public ListWithEvents<AbstractShape> Shapes
        {
            get { return _controller.Shapes; }
        }

        /// <summary>
        /// ParentScrollableControl of PagePanel
        /// </summary>
        public ScrollableControl ParentScrollableControl
        {
            get { return _parentScrollableControl; }
            // Pushes the new scroll container into every existing selection; selections created
            // later receive it in DesignPanel_ControlAdded.
            set
            {
                _parentScrollableControl = value;
                foreach (ResizingComponents.ResizableSelection item in _list)
                {
                    item.ParentScrollableControl = _parentScrollableControl;
                }
            }
        }

        #endregion

        #region Selected item
        
        /// <summary>
        /// Access to the selected element
        /// </summary>
        public object ActiveElement
        {
            get { return _selection.ActiveElement; }
        }

        #endregion

        #region IControlDrawing Member
		
        /// <summary>
        /// Reports the client size in device pixels, not divided by the zoom factor.
        /// </summary>
        public SizeF CurrentSizeOnScreen 
        {
            get { return ClientSize; }
        }

        /// <summary>
        /// A change is first pushed into every page-template child, so nested templates draw their
        /// grid the same way. The value is stored afterwards and the cached view dropped;
        /// ClearCache also sees the new value and discards grid bitmaps.
        /// </summary>
        public bool DrawFullGrid
        {
            get
            {
                return _drawFullGrid;
            }
            set
            {
                if (_drawFullGrid == value)
                {
                    return;
                }

                foreach (ResizingComponents.ResizableSelection item in ResizableItems)
                {
                    if (item.ChildControl is PageTemplateElement)
                    {
                        PageTemplateElement pte = (PageTemplateElement)item.ChildControl;
                        pte.DrawFullGrid = value;
                    }
                }

                _drawFullGrid = value;
                NeedsUpdate = true;
            }
        }

        /// <summary>
        /// One-based page number of the drawing in progress, readable while elements draw; see
        /// _doNotChangeRenderPage for how template elements keep it.
        /// </summary>
        public static int CurrentRenderPage
        {
            get { return _currentRenderPage; }
        }

        /// <summary>
        /// Renders the grid, all elements, the page template elements and the border into the given context
        /// </summary>
        public void DrawOn(GdiDrawingContext context, RectangleF boundsRect)
        {
            Graphics g = context.Graphics;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            // The state saved here is restored as the last step, undoing the clip set below and
            // any transform left over from the steps in between.
            GraphicsState state = g.Save();

            float zoomFactor = context.ZoomFactor;
            // boundsRect is in unzoomed units, while the Graphics works in zoomed device units, so
            // the clip is the bounds times the zoom. Example: Paint passes 0,0,500,400 at zoom 2,
            // giving a clip of 0,0,1000,800.
            RectangleF zoomedBounds = new RectangleF(boundsRect.X * zoomFactor, boundsRect.Y * zoomFactor, boundsRect.Width * zoomFactor, boundsRect.Height * zoomFactor);
            g.SetClip(zoomedBounds);

            // A Graphics using Pixel page units gives pixel conversions; any other page unit is
            // treated as millimetres for every later conversion in this method.
            Unit unit = g.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Millimeter;
            float dpi = _snapping.GridDPI;
            float screenDPI = 96.0f;
            float graphicsDpi = g.DpiX;

            // Screen DPI comes from a Graphics of this control even when the target Graphics is
            // not the screen. Positions converted with it therefore keep the on-screen layout on
            // every target.
            using (Graphics screenGraphics = this.CreateGraphics())
            {
                screenDPI = screenGraphics.DpiX;
            }

            float offsetX = boundsRect.X;
            float offsetY = boundsRect.Y;

            // Skipped while a template element from an earlier page is drawn inside another page's
            // DrawOn, so the hosting page's number survives. PageNumber is zero-based, so the
            // first page reports 1.
            if (!_doNotChangeRenderPage)
            {
                _currentRenderPage = PaperControl.PageNumber + 1;
            }

            //grid
            if (_snapping.ShowGrid && !context.IsPrinting)
            {
                // One bitmap per orientation is rendered on demand. It is kept until ClearCache,
                // run at the start of each Paint, sees a change in zoom, grid settings or client
                // size.
                string gridKey = Landscape ? "landscape" : "portrait";
                if (!_cachedGrid.ContainsKey(gridKey))
                {
                    UnitRectangle clientUnitRect = new UnitRectangle(ClientRectangle, Unit.Pixel);
                    // clientRect is the client area in the drawing unit and bounds the grid lines;
                    // bitmapRect sizes the bitmap in pixels at the target Graphics DPI.
                    Rectangle clientRect = clientUnitRect.Convert(screenDPI, unit);
                    Rectangle bitmapRect = clientUnitRect.Convert(graphicsDpi, Unit.Pixel);

                    Image gridImage = DrawingHelper.RenderToBitmap(bitmapRect, delegate(Graphics graphics)
                    {
                        float gridWidth;
                        if (context.IsPrinting)
                        {
                            gridWidth = _snapping.GridWidth.Convert(screenDPI, unit);
                        }
                        else
                        {
                            gridWidth = _snapping.GridWidth.Convert(dpi, unit);
                        }
                        // The bitmap Graphics uses the target's page unit, so the grid rectangle
                        // and width are read in the same unit they were converted to.
                        graphics.PageUnit = g.PageUnit;
                        RenderElements.DrawGrid(graphics, clientRect, gridWidth, DrawFullGrid);
                    }, graphicsDpi);

                    // When RenderToBitmap yields null nothing is cached, the draw below is
                    // skipped, and the next DrawOn tries again.
                    if (gridImage != null)
                    {
                        _cachedGrid.Add(gridKey, gridImage);
                    }
                }

                if (_cachedGrid.ContainsKey(gridKey))
                {
                    g.DrawImage(_cachedGrid[gridKey], 0, 0);
                }
            }

            bool isPixel = unit == Unit.Pixel;

            //resizable elements
            foreach (ResizingComponents.ResizableSelection selection in _list)
            {
                // Printing draws every element here. On screen, RenderElement decides, with its
                // first argument true when the unit is not Pixel. While zooming it selects scalar
                // and harmonics tables and elements that ask to be rendered on zoom, which
                // DesignPanel_ControlAdded hides. All others show as their live controls.
                if (context.IsPrinting || RenderElement(!isPixel, selection))
                {
                    IControlDrawing drawing = selection.ChildControl as IControlDrawing;
                    if (drawing != null)
                    {
                        UnitRectangle position = selection.Position;
                        // Stored positions are converted to grid units with a zoom of 1, because
                        // the context applies the zoom itself. The bounds origin is then added so
                        // elements follow the area being drawn.
                        float x = _snapping.ConvertUnitToGrid(position.X, position.Unit, screenDPI, 1.0f, isPixel);
                        float y = _snapping.ConvertUnitToGrid(position.Y, position.Unit, screenDPI, 1.0f, isPixel);
                        float width = _snapping.ConvertUnitToGrid(position.Width, position.Unit, screenDPI, 1.0f, isPixel);
                        float height = _snapping.ConvertUnitToGrid(position.Height, position.Unit, screenDPI, 1.0f, isPixel);
                        RectangleF bounds = new RectangleF(x + offsetX, y + offsetY, width, height);

                        drawing.DrawOn(context, bounds);
                        // The element border is drawn after its content so it lies on top.
                        DrawSelectionBorder(context, selection, unit, screenDPI, bounds);
                    }
                }
            }

            //displays split over several pages
            if (PaperControl.PageNumber > 0)
            {
                List<ResizingComponents.ResizableSelection> splittedDisplays = PaperView.GetSplittedDisplays(PaperControl.PageNumber);
                foreach (ResizingComponents.ResizableSelection selection in splittedDisplays)
                {
                    WaveformDisplay display = (WaveformDisplay)selection.ChildControl;
                    UnitRectangle position = selection.Position;
                    float x = _snapping.ConvertUnitToGrid(position.X, position.Unit, screenDPI, 1.0f, isPixel);
                    float y = _snapping.ConvertUnitToGrid(position.Y, position.Unit, screenDPI, 1.0f, isPixel);
                    float width = _snapping.ConvertUnitToGrid(position.Width, position.Unit, screenDPI, 1.0f, isPixel);
                    float height = _snapping.ConvertUnitToGrid(position.Height, position.Unit, screenDPI, 1.0f, isPixel);
                    RectangleF bounds = new RectangleF(x + offsetX, y + offsetY, width, height);

                    WaveformDisplayInfo displayInfo = _infoContainer.GetWaveformDisplayInfo(display);
                    // Each page shows the next interval of the same waveform. Example: StartTime
                    // 0, SplitInterval 10 and PageNumber 2 give a start of 20 and a domain from 20
                    // to 30.
                    double start = displayInfo.StartTime + displayInfo.SplitInterval * PaperControl.PageNumber;

                    Solrilor.Graph.DataDependency.AbstractValueHolder<Solrilor.Graph.Misc.Interval<double>> domainHolder = display.MainDrawingBase.XAxisDomainValueHolder;
                    Solrilor.Graph.Misc.Interval<double> oldDomain = domainHolder.Value;
                    // The X domain is replaced only for this draw and restored right after, so the
                    // original display keeps its own range.
                    domainHolder.Value = new Solrilor.Graph.Misc.Interval<double>(start, start + displayInfo.SplitInterval);
                    display.DrawOn(context, bounds);
                    domainHolder.Value = oldDomain;

                    DrawSelectionBorder(context, selection, unit, screenDPI, bounds);
                }
            }

            //shapes
            TranslateTransform(context, boundsRect.X, boundsRect.Y);
            // Shape points are relative to the page, so the origin is first shifted to the bounds
            // origin, scaled by zoom in TranslateTransform. ResetTransform clears that shift
            // before the template pass below.
            _controller.OnDraw(context, boundsRect);
            g.ResetTransform();

            //page template elements of the previous pages
            if (!(this is PageTemplateElement) && PaperControl.PageNumber > 0)
            {
                // Template elements placed on earlier pages, up to this page number, are repeated
                // here. The block is skipped when the panel being drawn is itself a template
                // element, so templates never draw other pages' templates inside themselves.
                List<ResizingComponents.ResizableSelection> footerElements = PaperView.GetFooterElementsUntil(PaperControl.PageNumber);
                foreach (ResizingComponents.ResizableSelection selection in footerElements)
                {
                    if (selection.ChildControl is PageTemplateElement)
                    {
                        PageTemplateElement templateElement = (PageTemplateElement)selection.ChildControl;

                        // A template flagged for same-layout printing is skipped when it has no
                        // parent, or when its hosting page's orientation differs from this page.
                        if (templateElement.PrintOnlyOnSamePageLayout)
                        {
                            DesignPanel templateParent = (DesignPanel)templateElement.Parent;
                            if (templateParent == null || templateParent.PaperControl.Landscape != PaperControl.Landscape)
                            {
                                continue;
                            }
                        }

                        // The page number is fixed before the template draws, and the flag then
                        // stops the template's own DrawOn from replacing it with the number of the
                        // page the template sits on. Example: a template from page 1 drawn on the
                        // third page leaves CurrentRenderPage at 3.
                        if (!_doNotChangeRenderPage)
                        {
                            _currentRenderPage = PaperControl.PageNumber + 1;
                        }
                        _doNotChangeRenderPage = true;

                        UnitRectangle position = selection.Position;
                        float x = _snapping.ConvertUnitToGrid(position.X, position.Unit, screenDPI, 1.0f, isPixel);
                        float y = _snapping.ConvertUnitToGrid(position.Y, position.Unit, screenDPI, 1.0f, isPixel);
                        float width = _snapping.ConvertUnitToGrid(position.Width, position.Unit, screenDPI, 1.0f, isPixel);
                        float height = _snapping.ConvertUnitToGrid(position.Height, position.Unit, screenDPI, 1.0f, isPixel);
                        RectangleF bounds = new RectangleF(x + offsetX, y + offsetY, width, height);

                        GdiDrawingContext templateContext = new GdiDrawingContext(g, context.ZoomFactor, true);
                        templateElement.DrawOn(templateContext, bounds);
                        // Reset right after each template so the next DrawOn, on any panel, sets
                        // the page number again.
                        _doNotChangeRenderPage = false;

                        // Selection borders of repeated templates are drawn with the outer
                        // context, like those of the page's own elements.
                        DrawSelectionBorder(context, selection, unit, screenDPI, bounds);
                    }
                }
            }

            //border
            if (DrawBorder || !context.IsPrinting)
            {
                UnitScalar borderWidth = new UnitScalar(1, Unit.Pixel);
                // One screen pixel expressed in the current unit, used as pen width.
                float width = borderWidth.Convert(screenDPI, unit);
                using (Pen pen = new Pen(DrawBorder ? Color.Black : Color.Blue, width))
                {
                    // Except when printing to a printer, the pen width is taken off the right and
                    // bottom, so those edges fall inside the clip set at the start.
                    width = !context.IsPrintingToPrinter ? width : 0.0f;
                    DrawingHelper.DrawRectangle(g, pen, new RectangleF(zoomedBounds.X, zoomedBounds.Y, zoomedBounds.Width - width, zoomedBounds.Height - width));
                }
            }

            g.Restore(state);
        }

		#endregion

        #region DrawBorder

        /// <summary>
        /// Starts from PaperView.DrawPaperMargin in the constructor. Each assignment, even of the
        /// same value, sets NeedsUpdate.
        /// </summary>
        public bool DrawBorder
        {
            get
            {
                return _drawBorder;
            }
            set
            {
                _drawBorder = value;
                NeedsUpdate = true;
            }
        }

        #endregion

        #region AddingElements

        /// <summary>
        /// True from CreateElement until StopAddingElement, or until the left click that places the
        /// element resets the type.
        /// </summary>
        public static bool IsAddingElement
        {
            get { return _elementType != ElementType.None; }
        }

        /// <summary>
        /// Cursor shown over any panel while an element type is pending.
        /// </summary>
        private static Cursor _addCursor = null;

        /// <summary>
        /// Location of the last press on any panel, in that panel's client coordinates.
        /// DesignPanel_ControlAdded uses it as the initial snapped position of every newly added
        /// child, so a new element starts where the user clicked.
        /// </summary>
        private static Point _currentMouseDown = Point.Empty;

        private static ElementType _elementType = ElementType.None;

        public static ElementType ElementType
        {
            get { return _elementType; }
        }

        /// <summary>
        /// Starts a new placement: a pending one is cancelled without raising AddingElementStopped,
        /// then the type is stored and AddingElement is raised with a null sender. The element
        /// itself is created by the next left press on any panel.
        /// </summary>
        public static void CreateElement(ElementType type)
        {
            StopAddingElement(false);

            _elementType = type;
            RaiseAddElementEvent();
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Raised with the removed object as sender, from DesignPanel_ControlRemoved and when the
        /// drawing controller reports a removed shape.
        /// </summary>
        public event EventHandler ElementRemoved;

        public static event EventHandler AddingElementStopped;

        public static event EventHandler AddingElement;

        /// <summary>
        /// Raises the AddingElement event
        /// </summary>
        private static void RaiseAddElementEvent()
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between check and call cannot lead to a null invocation.
            EventHandler h = AddingElement;

            if (h != null)
            {
                h(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the ElementRemoved event
        /// </summary>
        protected void RaiseElementRemoved(object element)
        {
            EventHandler h = ElementRemoved;

            if (h != null)
            {
                h(element, EventArgs.Empty);
            }
        }

        #endregion

        #region MouseEvents

        /// <summary>
        /// Returning true makes Delete count as ordinary input, so the key reaches KeyDown/KeyUp
        /// and OnKeyUpPressed can act on it.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Delete)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        private void DesignPanel_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteActiveElement(true);
            }
        }

        /// <summary>
        /// In run mode the panel listens for new device data and reference changes, both of which
        /// set NeedsUpdate. Entering design mode detaches both and drops the cached view. Removal
        /// uses new delegates, which compare equal to the ones added.
        /// </summary>
        private void _paperView_DesignModeChanged(object sender, EventArgs e)
        {
            if (!PaperView.IsDesign)
            {
                TpcSystemHolder.NewDataAvailable += new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_NewDataAvailable);
                Solrilor.DataSources.ReferenceManager.Instance.ReferenceChanged += new EventHandler<Solrilor.DataSources.ReferenceEventArgs>(Instance_ReferenceChanged);
            }
            else
            {
                TpcSystemHolder.NewDataAvailable -= new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_NewDataAvailable);
                Solrilor.DataSources.ReferenceManager.Instance.ReferenceChanged -= new EventHandler<Solrilor.DataSources.ReferenceEventArgs>(Instance_ReferenceChanged);
                DisposeCachedView();
            }
        }

        private void Instance_ReferenceChanged(object sender, Solrilor.DataSources.ReferenceEventArgs e)
        {
            NeedsUpdate = true;
        }

        private void TpcSystemHolder_NewDataAvailable(object sender, NewDataAvailableEventArgs e)
        {
            NeedsUpdate = true;
        }

        /// <summary>
        /// Opens a hosted control in a floating ControlPopupHolder at a usable size. Only scalar
        /// and harmonics tables, or elements whose ShowControlOnDoubleClick is true, qualify. The
        /// first qualifying control under the cursor in list order is used, and the method returns
        /// right after.
        /// </summary>
        private void DesignPanel_DoubleClick(object sender, EventArgs e)
        {
            Point pt = this.PointToClient(Cursor.Position);

            if (PaperView.IsDesign)
            {
                foreach (ResizingComponents.ResizableSelection item in ResizableItems)
                {
                    Control ctrl = item.ChildControl;
                    bool showControl = ctrl is ScalarFunctionTable_A 
                                       || ctrl is ScalarFunctionTable_B 
                                       || ctrl is HarmonicsTable;

                    // For an IResizableSelectionElement its own answer replaces the type test
                    // above.
                    if (item.ChildControl is IResizableSelectionElement)
                    {
                        IResizableSelectionElement resizableElement = (IResizableSelectionElement)item.ChildControl;
                        showControl = resizableElement.ShowControlOnDoubleClick;
                    }

                    if (showControl)
                    {
                        if (ctrl.Bounds.Contains(pt))
                        {
                            pt = ctrl.Location;
                            ControlPopupHolder holder = new ControlPopupHolder();
                            // The element's description is captured before it leaves the panel;
                            // holder_PopupHolderClosing uses it to restore position and size once
                            // the control returns.
                            ResizableInfo info = _infoContainer.GetResizableInfo(item);
                            ResizableDescription desc = GetChildDescription(item, info);
                            holder.SelectionDescription = desc;
                            holder.PopupHolderClosing += new EventHandler(holder_PopupHolderClosing);

                            // Adding the control to the holder removes it from this panel. The
                            // flag stops DesignPanel_ControlRemoved from disposing it, although
                            // that handler still removes and disposes its wrapper selection.
                            _dontDisposeChild = true;
                            holder.Controls.Add(ctrl);

                            ctrl.Location = new Point(0, 0);

                            RectangleF ctrlSize = item.Position.ConvertF(Solrilor.Utils.GDI.DIP.ScreenDpi, Unit.Pixel);
                            // The popup is at least 300 pixels on each side. Example: an element
                            // of 120 by 450 pixels opens as 300 by 450.
                            ctrl.Size = new Size(ctrlSize.Width > 300 ? (int)ctrlSize.Width : 300, ctrlSize.Height > 300 ? (int)ctrlSize.Height : 300);
                            
                            ctrl.Visible = true;

                            // The holder is shown first; its rectangle is then computed from the
                            // control's former screen position and fitted into the virtual screen.
                            holder.Show();

                            Rectangle loc;
                            Point currentCtrlLocation = PointToScreen(pt);
                            Rectangle ctrlSizeR = new Rectangle(currentCtrlLocation.X, currentCtrlLocation.Y, ctrl.Width, ctrl.Height);
                            SetControlIntoWorkingArea(ctrlSizeR, out loc);

                            holder.Location = new Point(loc.X, loc.Y);
                            holder.Width = loc.Width;
                            holder.Height = loc.Height;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per popup, since the handler detaches itself. Adding the control back fires
        /// DesignPanel_ControlAdded, which wraps it in a new selection placed at the last press
        /// point. The saved description then restores the original position and size, and the new
        /// selection becomes active and focused.
        /// </summary>
        private void holder_PopupHolderClosing(object sender, EventArgs e)
        {
            ControlPopupHolder holder = (ControlPopupHolder)sender;
            holder.PopupHolderClosing -= new EventHandler(holder_PopupHolderClosing);

            Control childControl = holder.Controls[0];
            Controls.Add(childControl);

            ResizingComponents.ResizableSelection s = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
            {
                return item.ChildControl.Equals(childControl);
            });

            SetResizablePosition(s, holder.SelectionDescription);

            _selection.ActiveElement = s;
            if (s != null)
            {
                s.ChildControl.Focus();
            }
        }

        private void _snapping_ShowGridChanged(object sender, EventArgs e)
        {
            NeedsUpdate = true;
        }

        private void _snapping_GridWidthChanged(object sender, EventArgs e)
        {
            NeedsUpdate = true;
        }

        private void DesignPanel_Click(object sender, EventArgs e)
        {
            // Set by DesignPanel_MouseDown after creating an element, so the Click following that
            // press does not change the active element.
            if (_selection.PreventChangingActiveElement)
            {
                return;
            }

            //set focus to make deletion of elements works
            Focus();
            // This panel and its paper become the active ones. The cursor position is hit-tested,
            // except when this panel is itself a template element.
            _selection.ActiveDesignPanel = this;

            if (!(sender is PageTemplateElement))
            {
                CheckHitResizableSelection(this, null);
            }

            _selection.ActivePaper = PaperControl;
        }

        /// <summary>
        /// Forwards shape removal reported by the controller as this panel's ElementRemoved.
        /// </summary>
        private void _controller_ElementRemoved(object sender, EventArgs e)
        {
            RaiseElementRemoved(sender);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Key handling is shared with hosted child controls, whose KeyDown reaches
            // OnKeyDownPressed through control_KeyDown.
            OnKeyDownPressed(this, e);
            base.OnKeyDown(e);
        }

        internal void OnKeyDownPressed(object source, KeyEventArgs e)
        {
            // ModifierKeys must equal Control exactly, so combinations such as Ctrl+Shift+C or
            // Ctrl+Alt+V do nothing here.
            if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.C)
            {
                CopyElement();
            }
            else if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.V)
            {
                // A clipboard image takes priority: it is stored under GlobalImagePath and pasted
                // as an image element. Otherwise the clipboard is read as a copied element
                // description.
                if (ImageHelper.ClipboardContainsImage)
                {
                    Image img = ImageHelper.GetImageFromClipboard(GlobalImagePath);
                    PasteImageElement(img);
                }
                else
                {
                    PasteElement();
                }
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            OnKeyUpPressed(this, e);
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Delete removes the active element when the key came from a selection or a panel. With
        /// nothing active it removes the whole page, first asking for confirmation if the page
        /// holds elements or shapes. The message shows the one-based page number.
        /// </summary>
        internal void OnKeyUpPressed(object source, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (this.ActiveElement != null)
                {
                    // Delete pressed in other sources, such as hosted child controls reached
                    // through control_KeyUp, does not remove the active element.
                    if ((source is ResizingComponents.ResizableSelection) || (source is DesignPanel))
                    {
                        DeleteActiveElement(true);
                    }
                }
                else if (PaperControl != null)
                {
                    if (PaperControl.ContentPanel.ContainElements)
                    {
                        DialogResult result = Solrilor.Utils.Win32.Dialog.MsgBox.Show(String.Format(ResDocPlugin.RemovePage, PaperControl.PageNumber + 1), ResDocPlugin.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                        {
                            return;
                        }
                    }
                    PaperView.RemovePage(PaperControl, true, true);
                }
            }
        }

        #region AddDisplay

        /// <summary>
        /// Adds a waveform display through the command stack, finds its wrapper and starts
        /// interactive sizing, so the following mouse moves size it.
        /// </summary>
        private void AddDisplay(WaveformDisplay.WfmSlaveMode mode)
        {
            WaveformDisplay display = AddDisplay(mode, true);

            _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
            {
                return item.ChildControl.Equals(display);
            });
            if (_currentSelection != null)
            {
                _currentSelection.EnableSizing();
            }
        }

        #endregion

        #region ContextMenuDesign

        /// <summary>
        /// Loads a template file into _currentPanel. Each stored item becomes a new page-template
        /// element whose content is deserialized from its XmlLayout. Stored X and Y fractions are
        /// scaled to this page's size; width and height are used as stored. Any exception ends the
        /// load, and the papers are refreshed in every case.
        /// </summary>
        private static void loadTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentPanel != null)
            {
                DesignPanel panel = _currentPanel;

                using (var openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "Template File (*.tpl)|*.tpl";
                    openFileDialog.InitialDirectory = ExperimentHandle.ExperimentPath;
                    DialogResult result = openFileDialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        Snapping tempSnap = (Snapping)panel.ServiceLocator.GetService(typeof(Snapping));

                        int width = _currentPanel.Width;
                        // Page width and height in units, used to scale the stored fractions.
                        // Example: a stored X of 0.25 on a page 280 units wide places the template
                        // at 70.
                        float tempWidth = tempSnap.FitPixelToUnit(width);

                        int height = _currentPanel.Height;
                        float tempHeight = tempSnap.FitPixelToUnit(height);

                        try
                        {
                            // The reader refuses DTDs and has no resolver, so the file is parsed
                            // without DTD processing or external lookups.
                            var readerSettings = new XmlReaderSettings();
                            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                            readerSettings.XmlResolver = null;

                            using (Stream stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                            using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                            {
                                System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(TemplatePageDescription));

                                TemplatePageDescription pageDesc = (TemplatePageDescription)s.Deserialize(reader);

                                foreach (ResizableDescription item in pageDesc.TemplateItems)
                                {
                                    // Each item must carry a CustomControlDescription; any other
                                    // type makes the cast throw, which ends the load.
                                    CustomControlDescription custom = (CustomControlDescription)item.ViewInfo.Description;

                                    PageTemplateElement templateElement = panel.AddPageTemplateElement(true);
                                    // AddPageTemplateElement returns null when the target is
                                    // itself a template element; the whole load stops there.
                                    if (templateElement == null)
                                    {
                                        return;
                                    }

                                    ElementInfoContainer element = (ElementInfoContainer)panel.ServiceLocator.GetService(typeof(ElementInfoContainer));
                                    ResizingComponents.ResizableSelection selection = element.GetResizableSelection(templateElement);
                                    ResizableInfo info = element.GetResizableInfo(selection);
                                    info.EnableBorder = item.EnableBorder;
                                    info.Identifier = item.Identifier;

                                    DesignPageDescription desc = ObjectHelper.DeserializeObject<DesignPageDescription>(custom.XmlLayout);

                                    templateElement.SetPageDescription(desc);

                                    // The call is made on the template element, but the position
                                    // it sets belongs to the selection wrapping that element on
                                    // this page.
                                    templateElement.SetResizablePosition(selection, item.XPos * tempWidth, item.YPos * tempHeight, item.Width, item.Height);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            _currentPanel.PaperView.RefreshPapers();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the page-template elements hosted on _currentPanel (the page holding the
        /// right-clicked template) to a template file. Positions are saved as fractions of the page
        /// size so they can be rescaled on load; sizes are saved in absolute units. Errors are
        /// shown in a message box.
        /// </summary>
        private static void saveTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentPanel != null)
            {
                using (var saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Template File (*.tpl)|*.tpl";
                    saveFileDialog.InitialDirectory = ExperimentHandle.ExperimentPath;
                    DialogResult result = saveFileDialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        Snapping tempSnap = (Snapping)_currentPanel.ServiceLocator.GetService(typeof(Snapping));

                        int width = _currentPanel.Width;
                        float tempWidth = tempSnap.FitPixelToUnit(width);

                        int height = _currentPanel.Height;
                        float tempHeight = tempSnap.FitPixelToUnit(height);

                        try
                        {

                            List<PageTemplateElement> elements = _currentPanel.GetPageTemplateElements();

                            TemplatePageDescription pageDesc = new TemplatePageDescription();

                            foreach (PageTemplateElement item in elements)
                            {
                                DesignPageDescription desc = item.GetPageDescription();

                                ElementInfoContainer info = (ElementInfoContainer)_currentPanel.ServiceLocator.GetService(typeof(ElementInfoContainer));
                                ResizingComponents.ResizableSelection selection = info.GetResizableSelection(item);

                                // Example: X of 50 on a page 200 units wide is saved as 0.25;
                                // width and height are copied unchanged.
                                ResizableDescription resizableDesc = new ResizableDescription(selection.Position.X / tempWidth, selection.Position.Y / tempHeight, selection.Position.Width, selection.Position.Height);
                                ResizableInfo resInfo = info.GetResizableInfo(selection);
                                if (resInfo != null)
                                {
                                    resizableDesc.EnableBorder = resInfo.EnableBorder;
                                    resizableDesc.Identifier = resInfo.Identifier;
                                }

                                resizableDesc.ViewInfo = new ElementViewInfo();
                                string ctrlDesc = ObjectHelper.SerializeObject<DesignPageDescription>(desc);

                                CustomControlDescription descriptionCustom = new CustomControlDescription(typeof(DesignPageDescription).FullName);
                                descriptionCustom.XmlLayout = ctrlDesc;
                                resizableDesc.ViewInfo.Description = descriptionCustom;
                                pageDesc.TemplateItems.Add(resizableDesc);
                            }

                            var settings = new System.Xml.XmlWriterSettings();
                            // Line breaks inside values are written as character entities so they
                            // survive reading back; the output is indented.
                            settings.NewLineHandling = NewLineHandling.Entitize;
                            settings.Indent = true;
                            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TemplatePageDescription));
                            using (var writer = System.Xml.XmlWriter.Create(saveFileDialog.FileName, settings))
                            {
                                serializer.Serialize(writer, pageDesc);
                            }
                        }
                        catch (Exception ex)
                        {
                            Solrilor.Utils.Win32.Dialog.MsgBox.Show(ex.Message, ResDocPlugin.Warning, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Method checks whether the drawn control is inside the working area (on all screens)
        /// if it isn't it sets it on the auto generated location 
        /// </summary>
        /// <param name="control"></param>
        private void SetControlIntoWorkingArea(Rectangle control, out Rectangle location)
        {
            // Fits a screen rectangle into the virtual screen on the right and bottom. When the
            // rectangle starts before the screen centre on an axis it is shrunk to end at the
            // edge; otherwise it is moved back by its overflow with its size kept.
            Rectangle ctrl = control;
            Rectangle workingAreaOneScreen = SystemInformation.VirtualScreen;
            PointF center = DrawingHelper.GetCenterPoint(workingAreaOneScreen);
            bool isBottomInCenter = (center.Y >= ctrl.Y);
            bool isRightInCenter = (center.X >= ctrl.X);

            int newHeight = ctrl.Height;
            int newY = ctrl.Y;
            // Example: a screen of height 1080 (centre 540), Y 400 and height 800 ends at 1200.
            // Since 400 is before the centre, the height becomes 680. With Y 700 and height 500, Y
            // becomes 580 instead.
            if (ctrl.Bottom > workingAreaOneScreen.Bottom)
            {
                if (isBottomInCenter)
                {
                    newHeight = Math.Abs(ctrl.Y - workingAreaOneScreen.Bottom);
                }
                else
                {
                    newY = workingAreaOneScreen.Bottom - ctrl.Height;
                }
            }

            int newWidth = ctrl.Width;
            int newX = ctrl.X;
            if (ctrl.Right > workingAreaOneScreen.Right)
            {
                if (isRightInCenter)
                {
                    newWidth = Math.Abs(ctrl.X - workingAreaOneScreen.Right);
                }
                else
                {
                    newX = workingAreaOneScreen.Right - ctrl.Width;
                }
            }

            location = new Rectangle(newX, newY, newWidth, newHeight);
        }

        /// <summary>
        /// Collects the page-template elements hosted directly on this panel, in ResizableItems
        /// order; template saving uses it.
        /// </summary>
        public List<PageTemplateElement> GetPageTemplateElements()
        {
            List<PageTemplateElement> result = new List<PageTemplateElement>();
            foreach (ResizingComponents.ResizableSelection item in ResizableItems)
            {
                if (item.ChildControl is PageTemplateElement)
                {
                    result.Add((PageTemplateElement)item.ChildControl);
                }
            }
            return result;
        }

        /// <summary>
        /// Only hosted controls are copied, as XML of their ResizableDescription. An active shape,
        /// or nothing active, leaves the clipboard unchanged.
        /// </summary>
        public void CopyElement()
        {
            try
            {
                if (_selection.ActiveElement is ResizingComponents.ResizableSelection)
                {
                    ResizingComponents.ResizableSelection selection = (ResizingComponents.ResizableSelection)_selection.ActiveElement;
                    ResizableInfo info = _infoContainer.GetResizableInfo(selection);

                    ResizableDescription desc = GetChildDescription(selection, info);

                    XmlClipboardObject<ResizableDescription> obj = new XmlClipboardObject<ResizableDescription>(desc);
                    obj.CopyToClipboard();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pastes only while the cursor is over this panel; a null image is ignored. The image
        /// element is added through the command stack, given the image and placed at the cursor. It
        /// is sized to the default image size snapped to the grid.
        /// </summary>
        public void PasteImageElement(Image image)
        {
            if (image == null)
            {
                return;
            }

            try
            {
                Point pt = this.PointToClient(Cursor.Position);

                if (this.ClientRectangle.Contains(pt))
                {
                    ImageElement element = AddImageElement(true);
                    element.CurrentImage = image;
                    ResizingComponents.ResizableSelection selection = _infoContainer.GetResizableSelection(element);
                    if (selection != null)
                    {
						// Takes the cursor point in client pixels; width and height are then set
						// in units directly on the position.
						selection.SetPixelPosition(pt.X, pt.Y);
                        selection.Position.Width = _snapping.FitPixelToUnitGrid(_imageWidthPixel);
                        selection.Position.Height = _snapping.FitPixelToUnitGrid(_imageHeightPixel);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads a copied element description. Over the panel, the new element goes to the snapped
        /// cursor point with the copied size; elsewhere it keeps its copied position. The element
        /// is created directly rather than through the command stack.
        /// </summary>
        public void PasteElement()
        {
            try
            {
                ResizableDescription childDesc = ClipboardHelper.Get<ResizableDescription>();

                if (childDesc != null)
                {
                    Point pt = this.PointToClient(Cursor.Position);

                    if (this.ClientRectangle.Contains(pt))
                    {
                        ResizingComponents.ResizableSelection r = SetChildDescription(childDesc, false);
                        SetResizablePosition(r, _snapping.FitPixelToUnitGrid(pt.X), _snapping.FitPixelToUnitGrid(pt.Y), childDesc.Width, childDesc.Height);
                    }
                    else
                    {
                        SetChildDescription(childDesc, true);
                    }
                    _infoContainer.FinishUpdating();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes whatever is active after asking the user; isCommand chooses the command stack
        /// over direct removal.
        /// </summary>
        public bool DeleteActiveElement(bool isCommand)
        {
            object element = this.ActiveElement;

            return DeleteElement(element, true, isCommand);
        }

        /// <summary>
        /// Asks the user first and removes directly, never through the command stack.
        /// </summary>
        public bool DeleteElement(object element)
        {
            return DeleteElement(element, true, false);
        }

        /// <summary>
        /// Only AbstractShape instances are handled; any other object returns false without asking.
        /// Direct removal takes the shape from the panel marked active in the selection, which may
        /// differ from this panel.
        /// </summary>
        private bool DeleteShapeElement(object shapeElement, bool askToRemove, bool isCommand)
        {
            if (shapeElement is AbstractShape)
            {
                if (!askToRemove || AskToRemoveElement())
                {
                    if (isCommand)
                    {
                        DeleteElementCommand command = new DeleteElementCommand(PaperView, this, shapeElement);
                        CommandStack.BreakMerging();
                        CommandStack.ExecuteCommand(command);
                        CommandStack.BreakMerging();
                    }
                    else
                    {
                        AbstractShape shape = (AbstractShape)shapeElement;
                        _selection.ActiveDesignPanel.Shapes.Remove(shape);
                        _selection.ActiveElement = null;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A ResizableSelection is removed after confirmation, by command or by taking its child
        /// from its parent, which fires DesignPanel_ControlRemoved and disposes both. Shapes go to
        /// DeleteShapeElement. Other objects are looked up as hosted children and deleted through
        /// their wrapper; with no match the result is still true. Null returns false without a
        /// dialog.
        /// </summary>
        public bool DeleteElement(object element, bool askToRemove, bool isCommand)
        {
            bool isSuccessful = false;

            if (null != element)
            {
                if (element is ResizingComponents.ResizableSelection)
                {
                    if (!askToRemove || AskToRemoveElement())
                    {
                        ResizingComponents.ResizableSelection selection = (ResizingComponents.ResizableSelection)element;

                        if (isCommand)
                        {
                            DeleteElementCommand command = new DeleteElementCommand(PaperView, this, selection.ChildControl);
                            CommandStack.BreakMerging();
                            CommandStack.ExecuteCommand(command);
                            CommandStack.BreakMerging();
                        }
                        else
                        {
                            Control parent = selection.ChildControl.Parent;
                            parent.Controls.Remove(selection.ChildControl);
                            _selection.ActiveElement = null;
                        }
                        isSuccessful = true;
                    }
                }
                else if (element is IShape)
                {
                    isSuccessful = DeleteShapeElement(element, askToRemove, isCommand);
                }
                else
                {
                    ResizingComponents.ResizableSelection r = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                    {
                        return item.ChildControl.Equals(element);
                    });
                    if (r != null)
                    {
                        // Returns the recursive result directly; the paper refresh happens inside
                        // that call.
                        return DeleteElement(r, askToRemove, isCommand);
                    }
                    isSuccessful = true;
                }
                //redraw page
                PaperView.RefreshPapers();
            }
            return isSuccessful;
        }

        private bool AskToRemoveElement()
        {
            DialogResult result = Solrilor.Utils.Win32.Dialog.MsgBox.Show(ResDocPlugin.RemoveElement, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return result == DialogResult.Yes;
        }

        /// <summary>
        /// Hooks key and mouse-down handlers on the control and, recursively, on each of its
        /// current children. Keys and presses anywhere inside a hosted control thus reach this
        /// panel.
        /// </summary>
        private void RegisterControlEvents(Control control)
        {
            control.KeyDown += new KeyEventHandler(control_KeyDown);
            control.KeyUp += new KeyEventHandler(control_KeyUp);
            control.MouseDown += new MouseEventHandler(control_MouseDown);
            foreach (Control item in control.Controls)
            {
                RegisterControlEvents(item);
            }
        }

        /// <summary>
        /// Mirror of RegisterControlEvents, called from DesignPanel_ControlRemoved before the
        /// wrapper is discarded.
        /// </summary>
        private void UnregisterControlEvents(Control control)
        {
            control.KeyDown -= new KeyEventHandler(control_KeyDown);
            control.KeyUp -= new KeyEventHandler(control_KeyUp);
            control.MouseDown -= new MouseEventHandler(control_MouseDown);
            foreach (Control item in control.Controls)
            {
                UnregisterControlEvents(item);
            }
        }

		#endregion

        /// <summary>
        /// Updates the entire DesignPanel
        /// </summary>
        public void UpdateDesignPanel()
        {
            // Realigns each selection window to its control and repaints it.
            foreach (ResizingComponents.ResizableSelection item in _list)
            {
                item.SetResizableWindowLocation();
                item.Refresh();
            }
        }

        #region ProtectedFunctions

        /// <summary>
        /// The offset is in unzoomed units but the Graphics transform works in device units, so it
        /// is scaled by the zoom first. Example: an offset of 10 at zoom 2 shifts the origin by 20.
        /// </summary>
        private void TranslateTransform(GdiDrawingContext context, float dx, float dy)
        {
            Graphics graphics = context.Graphics;

            dx *= context.ZoomFactor;
            dy *= context.ZoomFactor;

            graphics.TranslateTransform(dx, dy);
        }

        /// <summary>
        /// Draws a one-pixel black frame around an element whose info has EnableBorder set. Bounds
        /// are in unzoomed units, so the Graphics is scaled by the zoom only for this call and
        /// restored afterwards.
        /// </summary>
        private void DrawSelectionBorder(GdiDrawingContext context, ResizingComponents.ResizableSelection selection, Unit unit, float screenDPI, RectangleF bounds)
        {
            Graphics g = context.Graphics;
            GraphicsState state = g.Save();
            g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);

            ResizableInfo info = _infoContainer.GetResizableInfo(selection);
            if (info.EnableBorder)
            {
                UnitScalar unitWidth = new UnitScalar(1, Unit.Pixel);
                float width = unitWidth.Convert(screenDPI, unit);
                using (Pen pen = new Pen(Color.Black, width))
                {
                    g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }
            g.Restore(state);
        }

        /// <summary>
        /// Gets whether on or more elements needs to be rendered
        /// </summary>
        private bool RenderElement(bool isPrinting, ResizingComponents.ResizableSelection selection)
        {
            if (!isPrinting && _snapping.IsZooming)
            {
                if (selection.ChildControl is IResizableSelectionElement)
                {
                    IResizableSelectionElement element = (IResizableSelectionElement)selection.ChildControl;
                    return element.RenderElementOnZooming;
                }
                else
                {
                    if (selection.ChildControl is ScalarFunctionTable_A 
                        || selection.ChildControl is ScalarFunctionTable_B 
                        || selection.ChildControl is HarmonicsTable)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region Caching

        /// <summary>
        /// Clear all cached images
        /// </summary>
        private void ClearCache()
        {
            // Compares current settings with those of the last call. Any difference disposes every
            // grid bitmap, empties the cache and records the new values, so the next DrawOn
            // renders fresh grids.
            float zoomFactor = _snapping.ZoomFactor;
            float gridWidth = _snapping.GridWidth.Value;
            bool showGrid = _snapping.ShowGrid;

            //clear them
            if (zoomFactor != _lastZoomFactor
                || showGrid != _lastShowGrid
                || DrawFullGrid != _lastDrawFullGrid
                || !ClientRectangle.Equals(_lastClientRect)
                || gridWidth != _lastGridWidth)
            {
                // Disposing releases each bitmap's GDI resources. Only values are touched inside
                // the loop, so enumerating Keys stays valid until Clear.
                foreach (string key in _cachedGrid.Keys)
                {
                    _cachedGrid[key].Dispose();
                }
                _cachedGrid.Clear();

                _lastZoomFactor = zoomFactor;
                _lastShowGrid = showGrid;
                _lastDrawFullGrid = DrawFullGrid;
                _lastClientRect = ClientRectangle;
                _lastGridWidth = gridWidth;
            }
        }

        /// <summary>
        /// Dispose the cached image of the PagePanel
        /// </summary>
        private void DisposeCachedView()
        {
            // The field is nulled after disposing, so later calls, and NeedsUpdate changes, do
            // nothing more.
            if (_cachedDesignView != null)
            {
                _cachedDesignView.Dispose();
                _cachedDesignView = null;
            } 
        }

        #endregion

        /// <summary>
        /// Ends any pending placement: the element type and the controller's line and rectangle
        /// flags are cleared and the arrow cursor is set. AddingElementStopped is raised only on
        /// request, so CreateElement can reset without it.
        /// </summary>
        public static void StopAddingElement(bool raiseEvent)
        {
            _elementType = ElementType.None;
            DrawingController.CreateLine = false;
            DrawingController.CreateRectangle = false;
            Cursor.Current = Cursors.Arrow;

            if (raiseEvent)
            {
                EventHandler h = AddingElementStopped;

                if (h != null)
                {
                    h(null, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region DesignMode-Events

        private void DesignPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Taking focus lets Delete and the copy and paste keys reach this panel.
            Focus();
            _currentMouseDown = e.Location;
            // The menu target is cleared on every press and set again only by a right click.
            _currentPanel = null;
            if (e.Button == MouseButtons.Left)
            {
                // A pending element type is consumed by the first left press. Hosted controls are
                // added through the command stack, found in ResizableItems and put into sizing
                // mode. Line and Rectangle only set static controller flags and leave the drawing
                // to DrawingController.
                if (IsAddingElement)
                {
                    switch (_elementType)
                    {
                        case ElementType.Attribute:
                            {
                                AttributesElement attributeElement = AddAttributeElement(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(attributeElement);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.FFT:
                            {
                                AddDisplay(WaveformDisplay.WfmSlaveMode.FFT);
                            }
                            break;
                        case ElementType.Harmonics:
                            {
                                HarmonicsTable harmonicTable = AddHarmonicTable(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(harmonicTable);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.Image:
                            {
                                ImageElement imageElement = AddImageElement(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(imageElement);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.Line:
                            {
                                DrawingController.CreateLine = true;
                            }
                            break;
                        case ElementType.Marker:
                            {
                                AddDisplay(WaveformDisplay.WfmSlaveMode.Marker);
                            }
                            break;
                        case ElementType.YT:
                            {
                                AddDisplay(WaveformDisplay.WfmSlaveMode.Normal);
                            }
                            break;
                        case ElementType.RecLog:
                            {
                                RecordingLogsElement recLogElement = AddRecLogElement(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(recLogElement);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }    
                            }
                            break;
                        case ElementType.Rectangle:
                            {
                                DrawingController.CreateRectangle = true;
                            }
                            break;
                        case ElementType.ScalarA:
                            {
                                ScalarFunctionTable_A tableA = AddScalarTableA(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(tableA);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.ScalarB:
                            {
                                ScalarFunctionTable_B tableB = AddScalarTableB(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(tableB);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.Template:
                            {
                                PageTemplateElement pageTemplateElement = AddPageTemplateElement(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(pageTemplateElement);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.TextEditor:
                            {
                                TextEditorElement textElement = AddTextEditorElement(true);
                                _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(textElement);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                        case ElementType.XY:
                            {
                                AddDisplay(WaveformDisplay.WfmSlaveMode.XY);
                            }
                            break;
                        case ElementType.Zoom:
                            {
                                AddDisplay(WaveformDisplay.WfmSlaveMode.Zoom);
                            }
                            break;
                        case ElementType.VideoPlayer:
                            {
                                VideoPlayerElement videoPlayer = AddVideoPlayer(true);
                                _currentSelection = ResizableItems.Find(delegate (ResizingComponents.ResizableSelection item)
                                {
                                    return item.ChildControl.Equals(videoPlayer);
                                });
                                if (_currentSelection != null)
                                {
                                    _currentSelection.EnableSizing();
                                }
                            }
                            break;
                    }
                    // Cleared whether or not an element was created, so one press places at most
                    // one element.
                    _elementType = ElementType.None;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Right-clicking a template element offers saving, aimed at its hosting page.
                // Right-clicking an ordinary page offers loading into that page.
                Point pt = this.PointToScreen(e.Location);
                _currentPanel = null;
                if (this is PageTemplateElement)
                {
                    _loadTemplateItem.Visible = false;
                    _saveTemplateItem.Visible = true;
                    _currentSelection = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                    {
                        return item.ChildControl.Equals(this);
                    });
                    _currentPanel = (DesignPanel)this.Parent;
                }
                else
                {
                    _loadTemplateItem.Visible = true;
                    _saveTemplateItem.Visible = false;
                    _currentPanel = this;
                }
                _contextMenuStripTemplate.Show(pt);
            }

            // Forwards this press to the new element's selection in that selection's client
            // coordinates, so the same drag sizes the element. Blocking changes of the active
            // element keeps the following Click from reselecting; AddingElementStopped is then
            // raised.
            if (_currentSelection != null)
            {
                Point loc = this.PointToScreen(e.Location);
                Point newLoc = _currentSelection.PointToClient(loc);
                MouseEventArgs args = new MouseEventArgs(e.Button, e.Clicks, newLoc.X, newLoc.Y, e.Delta);
                _currentSelection.ResizableSelection_MouseDown(sender, args);
                _selection.PreventChangingActiveElement = true;

                StopAddingElement(true);
            }

            // Selects the element under the press, or clears the selection when nothing is hit.
            CheckHitResizableSelection(this, e);
        }

        /// <summary>
        /// Keeps the add cursor shown while an element is pending and forwards moves to the element
        /// being sized.
        /// </summary>
        private void DesignPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsAddingElement)
            {
                Cursor.Current = _addCursor;
            }

            if (_currentSelection != null)
            {
                _currentSelection.ResizableSelection_MouseMove(sender, e);
            }
        }

        /// <summary>
        /// Finishes sizing and stops forwarding. Inside a template element, all papers are
        /// refreshed, since DrawOn repeats template content on other pages.
        /// </summary>
        private void DesignPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (_currentSelection != null)
            {
                _currentSelection.ResizableSelection_MouseUp(sender, e);
            }
            if (this is PageTemplateElement)
            {
                PaperView.RefreshPapers();
            }
            _currentSelection = null;
        }

        /// <summary>
        /// Handles dropping a dragged element onto another page. The first panel under the release
        /// point that is not the element's current parent takes the control. A template element
        /// cannot move into another template element. Release over the same panel or over no panel
        /// leaves the element where it is.
        /// </summary>
        private void selectionGlobal_MouseUp(object sender, MouseEventArgs e)
        {
            ResizingComponents.ResizableSelection selection = (ResizingComponents.ResizableSelection)sender;

            // The selection may already be disposed when its MouseUp arrives; nothing is done
            // then.
            if (selection.IsDisposed)
            {
                return;
            }
            Point pt = selection.PointToScreen(e.Location);

            DesignPanel panelParent = selection.ChildControl.Parent as DesignPanel;
            if (panelParent != null)
            {
                List<DesignPanel> designPanels = PaperView.GetDesignPanels();
                foreach (DesignPanel item in designPanels)
                {
                    Point ptPaper = item.PointToClient(pt);
                    if (item.ClientRectangle.Contains(ptPaper))
                    {
                        if (!(item is PageTemplateElement) || !(selection.ChildControl is PageTemplateElement))
                        {
                            if (item.Equals(panelParent))
                            {
                                return;
                            }
							
							Control ctrl = selection.ChildControl;
                            Point pt2 = this.PointToScreen(ctrl.Location);
                            Point pt3 = item.PointToClient(pt2);

                            // Set on this panel, whose DesignPanel_ControlRemoved runs when the
                            // target's Controls.Add takes the control away, so the control
                            // survives the move.
                            _dontDisposeChild = true;
                            // The target's ControlAdded wraps the control in a new selection,
                            // found next and placed at the cursor in the target's coordinates.
                            item.Controls.Add(ctrl);

                            ResizingComponents.ResizableSelection rezSel = item.ResizableItems.Find(delegate(ResizingComponents.ResizableSelection r)
                            {
                                return r.ChildControl.Equals(ctrl);
                            });

                            Point pos = item.PointToClient(Cursor.Position);
                            rezSel.SetPixelPosition(pos.X, pos.Y);

                            // Notifies listeners of a property change with no specific element.
                            _selection.RaiseElementPropertyChanged(null);
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        #region ControlEvents

        /// <summary>
        /// Wraps each newly added child in a ResizableSelection. Adding the selection to Controls
        /// fires this handler again, and the first check ignores it; without it every wrapper would
        /// be wrapped again.
        /// </summary>
        private void DesignPanel_ControlAdded(object sender, ControlEventArgs e)
        {
            if (e.Control is ResizingComponents.ResizableSelection)
            {
                return;
            }

            // While zooming, waveform displays take the current zoom, and tables and elements
            // rendered on zoom are hidden, leaving DrawOn to paint their picture.
            if (_snapping.IsZooming)
            {
                if (e.Control is WaveformDisplay)
                {
                    WaveformDisplay w = (WaveformDisplay)e.Control;
                    w.ZoomFactor = _snapping.ZoomFactor;
                }
                else if (e.Control is ScalarFunctionTable_A)
                {
                    ScalarFunctionTable_A table = (ScalarFunctionTable_A)e.Control;
                    table.Visible = false;
                }
                else if (e.Control is ScalarFunctionTable_B)
                {
                    ScalarFunctionTable_B table = (ScalarFunctionTable_B)e.Control;
                    table.Visible = false;
                }
                else if (e.Control is HarmonicsTable)
                {
                    HarmonicsTable table = (HarmonicsTable)e.Control;
                    table.Visible = false;
                }
                else if (e.Control is IResizableSelectionElement) 
                {
                    IResizableSelectionElement element = (IResizableSelectionElement)e.Control;
                    if (element.RenderElementOnZooming)
                    {
                        element.Visible = false;
                    }
                }
            }

            // Children that take data updates are registered with the paper view;
            // DesignPanel_ControlRemoved unregisters them when it disposes the child.
            if (e.Control is IUpdateControl)
            {
                PaperView.UpdateControls.Add((IUpdateControl)e.Control);
            }

            ResizingComponents.ResizableSelection selection = new ResizingComponents.ResizableSelection(_serviceLocator, this);
            selection.Closing += new EventHandler(selection_Closing);
            this.Controls.Add(selection);
            // The info carries border and identifier and is attached before the child is assigned
            // to the selection.
            ResizableInfo info = new ResizableInfo(selection, _serviceLocator);
            _infoContainer.AttachResizableInfo(selection, info);
            selection.ChildControl = e.Control;
            RegisterControlEvents(selection.ChildControl);
            // Selections are shown only in design mode.
            selection.Visible = _paperView.IsDesign;
            selection.ParentScrollableControl = ParentScrollableControl;
            selection.KeyDown += new KeyEventHandler(control_KeyDown);
            selection.KeyUp += new KeyEventHandler(control_KeyUp);
            selection.MouseUp += new MouseEventHandler(selectionGlobal_MouseUp);
            selection.MouseDown += new MouseEventHandler(control_MouseDown);
            _list.Add(selection);
            selection.SetResizableWindowLocation();

            // The start position is the last press point snapped to the grid at screen DPI and
            // current zoom. Callers that know a better position, such as paste, popup return,
            // template load and drag between pages, overwrite it afterwards.
            int x = _currentMouseDown.X;
            int y = _currentMouseDown.Y;
            float zoomFactor = _snapping.ZoomFactor;

            PointF p = new PointF(_snapping.FitPixelToUnitGrid(x, DIP.ScreenDpi, zoomFactor), _snapping.FitPixelToUnitGrid(y, DIP.ScreenDpi, zoomFactor));

            selection.Position.X = p.X;
            selection.Position.Y = p.Y;

            // Default identifier by control type. The first match wins, so concrete types are
            // tested before the IResizableSelectionElement fallback; any other control gets
            // "Misc".
            if (e.Control is WaveformDisplay)
            {
                info.Identifier = "Waveform";
            }
            else if (e.Control is ScalarFunctionTable_A)
            {
                info.Identifier = "Scalar A";
            }
            else if (e.Control is ScalarFunctionTable_B)
            {
                info.Identifier = "Scalar B";
            }
            else if (e.Control is HarmonicsTable)
            {
                info.Identifier = "Harmonics";
            }
            else if (e.Control is PageTemplateElement)
            {
                info.Identifier = "Template";
            }
            else if (e.Control is TextEditorElement)
            {
                info.Identifier = "Text";
            }
            else if (e.Control is AttributesElement)
            {
                info.Identifier = "Attributes";
            }
            else if (e.Control is RecordingLogsElement)
            {
                info.Identifier = "RecLogs";
            }
            else if (e.Control is ImageElement)
            {
                info.Identifier = "Image";
            }
            else if (e.Control is IResizableSelectionElement)
            {
                IResizableSelectionElement element = (IResizableSelectionElement)e.Control;
                info.Identifier = element.DefaultIdentifierName;
            }
            else
            {
                info.Identifier = "Misc";
            }
            PaperView.ShowOrHideControl(selection, PaperView.IsDesign, PaperView.IsDesign);

            // Inside a template element, every selection also refreshes all papers on mouse up,
            // because template content is drawn on other pages.
            if (this is PageTemplateElement)
            {
                selection.MouseUp += new MouseEventHandler(selection_MouseUp);
                PaperView.RefreshPapers();
            }
        }

        /// <summary>
        /// A close request from a selection deletes the active element through the command stack
        /// after confirmation; the handler is detached only when the deletion went ahead.
        /// </summary>
        private void selection_Closing(object sender, EventArgs e)
        {
            ResizingComponents.ResizableSelection r = (ResizingComponents.ResizableSelection)sender;
            bool success = DeleteActiveElement(true);
            if (success)
            {
                r.Closing -= new EventHandler(selection_Closing);
            }
        }

        private void control_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDownPressed(sender, e);
        }

        private void control_KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUpPressed(sender, e);
        }

        /// <summary>
        /// A text editor becomes the active element itself, not through its wrapper, and no hit
        /// test follows. Presses on other controls are hit-tested from their location.
        /// </summary>
        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;
            if (c is ResizingComponents.ResizableSelection)
            {
                ResizingComponents.ResizableSelection s = (ResizingComponents.ResizableSelection)c;
            }
            else if (c is TextEditorElement)
            {
                _selection.ActiveElement = c;
                return;
            }

            CheckHitResizableSelection(c, e);
        }

        /// <summary>
        /// Finds the element under a point (the cursor when no mouse arguments are given) and makes
        /// it active. Items are tested in ResizableItems order. For a template element, its own
        /// children are tested before the template itself, so a nested element wins over the
        /// template around it. No hit clears the active element.
        /// </summary>
        private void CheckHitResizableSelection(Control control, MouseEventArgs e)
        {
            Point pt;
            if (e == null)
            {
                pt = this.PointToClient(Cursor.Position);
            }
            else
            {
                pt = this.PointToClient(control.PointToScreen(e.Location));
            }

            foreach (ResizingComponents.ResizableSelection item in ResizableItems)
            {
                if (item.ChildControl is PageTemplateElement)
                {
                    PageTemplateElement footer = (PageTemplateElement)item.ChildControl;
                    Point footerPt = footer.PointToClient(pt);
                    ResizingComponents.ResizableSelection resizableSelection = footer.ResizableItems.Find(delegate(ResizingComponents.ResizableSelection resizableItem)
                    {
                        return resizableItem.ChildControl.Bounds.Contains(footerPt);
                    });
                    if (resizableSelection != null)
                    {
                        _selection.ActiveElement = resizableSelection;
                        return;
                    }
                }

                Rectangle bounds = item.ChildControl.Bounds;
                if (bounds.Contains(pt))
                {
                    _selection.ActiveElement = item;
                    return;
                }
            }
            _selection.ActiveElement = null;
        }

        /// <summary>
        /// Undoes DesignPanel_ControlAdded when a hosted child leaves. Removing the wrapper below
        /// fires this handler again, which the first check ignores. Unless _dontDisposeChild marks
        /// a move, the child is disposed along with its waveform info and update registration. The
        /// wrapper's info and handlers are removed and the wrapper disposed either way.
        /// </summary>
        private void DesignPanel_ControlRemoved(object sender, ControlEventArgs e)
        {
            if (e.Control is ResizingComponents.ResizableSelection)
            {
                return;
            }

            ResizingComponents.ResizableSelection r = _list.Find(delegate(ResizingComponents.ResizableSelection item)
                {
                    return (item.ChildControl != null && item.ChildControl.Equals(e.Control));
                });

            if (r != null)
            {
                UnregisterControlEvents(r.ChildControl);

                if (!_dontDisposeChild)
                {
                    if (this is PageTemplateElement)
                    {
                        r.MouseUp -= new MouseEventHandler(selection_MouseUp);
                    }

                    if (r.ChildControl is WaveformDisplay)
                    {
                        WaveformDisplay w = (WaveformDisplay)r.ChildControl;
                        _infoContainer.RemoveWaveformDisplayInfo(w);
                    }

                    Control c = r.ChildControl;

                    if (e.Control is IUpdateControl)
                    {
                        PaperView.UpdateControls.Remove((IUpdateControl)e.Control);
                    }
					
                    // The selection's reference is cleared before the child is disposed.
                    r.ChildControl = null;
                    c.Dispose();
                }
                else
                {
                    _dontDisposeChild = false;
                }
                _infoContainer.RemoveResizableInfo(r);
                r.KeyDown -= new KeyEventHandler(control_KeyDown);
                r.KeyUp -= new KeyEventHandler(control_KeyUp);
                r.MouseUp -= new MouseEventHandler(selectionGlobal_MouseUp);
                r.MouseDown -= new MouseEventHandler(control_MouseDown);
                _list.Remove(r);
                this.Controls.Remove(r);
                r.Dispose();
            }
            if (this is PageTemplateElement)
            {
                PaperView.RefreshPapers();
            }

            // Raised whether or not a wrapper matched; with no match the sender is null.
            RaiseElementRemoved(r);
        }

        #endregion

        #region Mouse and Paint events

        /// <summary>
        /// Clears stale grid caches, then draws the whole page through DrawOn in pixel units, with
        /// both context flags set to !IsDesign. Bounds are the client size divided by zoom.
        /// Example: 1000 by 800 pixels at zoom 2 give bounds of 500 by 400, which DrawOn scales
        /// back for its clip.
        /// </summary>
        private void DesignPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.PageUnit = GraphicsUnit.Pixel;
            bool isZooming = _snapping.IsZooming;
            float zoomFactor = _snapping.ZoomFactor;

            //Caching part
            ClearCache();


            GdiDrawingContext context = new GdiDrawingContext(g, zoomFactor, !IsDesign, !IsDesign);
            DrawOn(context, new RectangleF(0, 0, Width / zoomFactor, Height / zoomFactor));
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Leaves the paper view's update list, clears hosted controls while the ControlRemoved
            // handler is still attached, and detaches every event subscribed in the constructor.
            // It also disposes the shape controller and removes the data and reference handlers
            // that run mode may have added.
            if (disposing)
            {
                PaperView.UpdateControls.Remove(this);
                List<Control> ctrls = new List<Control>();

                foreach (Control item in this.Controls)
                {
                    ctrls.Add(item);
                }
                this.Controls.Clear();

                _paperView.DesignModeChanged -= new EventHandler(_paperView_DesignModeChanged);
                this.ControlAdded -= new ControlEventHandler(DesignPanel_ControlAdded);
                this.ControlRemoved -= new ControlEventHandler(DesignPanel_ControlRemoved);
                this.Paint -= new PaintEventHandler(DesignPanel_Paint);
                this.MouseDown -= new MouseEventHandler(DesignPanel_MouseDown);
                this.MouseMove -= new MouseEventHandler(DesignPanel_MouseMove);
                this.MouseUp -= new MouseEventHandler(DesignPanel_MouseUp);
                this.Click -= new EventHandler(DesignPanel_Click);
                this.DoubleClick -= new EventHandler(DesignPanel_DoubleClick);
                _controller.ElementRemoved -= new EventHandler(_controller_ElementRemoved);
                _controller.Dispose();

                // Snapping is fetched again from the locator before its handler is removed.
                _snapping = (Snapping)_serviceLocator.GetService(typeof(Snapping));
                _snapping.ShowGridChanged -= new EventHandler(_snapping_ShowGridChanged);

                TpcSystemHolder.NewDataAvailable -= new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_NewDataAvailable);
                Solrilor.DataSources.ReferenceManager.Instance.ReferenceChanged -= new EventHandler<Solrilor.DataSources.ReferenceEventArgs>(Instance_ReferenceChanged);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

		#region Design Mode
		
        /// <summary>
        /// Access all resizable selections
        /// </summary>
        /// <returns>List of all resizable selections</returns>
        public List<ResizingComponents.ResizableSelection> GetResizableSelections()
        {
            // Returns the live list, not a copy; changes to it affect the panel.
            return ResizableItems;
        }

        /// <summary>
        /// With isCommand, the display is added through an AddElementCommand whose element type
        /// follows the mode, and the resulting display takes the paper view's curve-detail setting.
        /// Without it, the display is built here with fresh split info, default colours, white
        /// background and zero size. Controls.Add then wraps it.
        /// </summary>
        public WaveformDisplay AddDisplay(WaveformDisplay.WfmSlaveMode mode, bool isCommand)
        {
            if (isCommand)
            {
                ElementType type = ElementType.None;

                switch (mode)
                {
                    case WaveformDisplay.WfmSlaveMode.Normal:
                        type = ElementType.YT;
                        break;
                    case WaveformDisplay.WfmSlaveMode.FFT:
                        type = ElementType.FFT;
                        break;
                    case WaveformDisplay.WfmSlaveMode.Zoom:
                        type = ElementType.Zoom;
                        break;
                    case WaveformDisplay.WfmSlaveMode.Marker:
                        type = ElementType.Marker;
                        break;
                    case WaveformDisplay.WfmSlaveMode.XY:
                        type = ElementType.XY;
                        break;
                    // A mode not listed leaves the type at ElementType.None.
                    default:
                        break;
                }
                
                AddElementCommand command = new AddElementCommand(PaperView, this, type);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();

                WaveformDisplay w = command.ConvertElement<WaveformDisplay>();
				
                w.MainDrawingBase.MoreCurveDetails = this.PaperView.MoreCurveDetails;
                return w;
            }
            else
            {
                WaveformDisplay w = new WaveformDisplay(mode, ExternDisplayElements);
                
                _infoContainer.AttachWaveformDisplayInfo(w, new WaveformDisplayInfo());

                // Colors must be initialized before dimensions are set
                w.MainDrawingBase.SetDefaultColorValues();
                w.MainDrawingBase.WhiteBackground = true;
                w.MainDrawingBase.MoreCurveDetails = this.PaperView.MoreCurveDetails;
                w.Width = 0;
                w.Height = 0;
                Controls.Add(w);
                return w;
            }
        }

        /// <summary>
        /// Same pattern as the other Add methods: the command path returns the element the command
        /// created; the direct path builds the table at zero size and lets Controls.Add wrap it.
        /// </summary>
        public ScalarFunctionTable_A AddScalarTableA(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.ScalarA);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<ScalarFunctionTable_A>();
            }
            else
            {
                ScalarFunctionTable_A table = new ScalarFunctionTable_A(ExternDisplayElements, ExternScalarElements);
                table.Width = 0;
                table.Height = 0;
                Controls.Add(table);
                return table;
            }
        }

        public ScalarFunctionTable_B AddScalarTableB(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.ScalarB);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<ScalarFunctionTable_B>();
            }
            else
            {
                ScalarFunctionTable_B table = new ScalarFunctionTable_B(true, ExternDisplayElements, ExternScalarElements);
                table.Width = 0;
                table.Height = 0;
                Controls.Add(table);
                return table;
            }
        }

        public HarmonicsTable AddHarmonicTable(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.Harmonics);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<HarmonicsTable>();
            }
            else
            {
                HarmonicsTable table = new HarmonicsTable(ExternDisplayElements);
                table.Width = 0;
                table.Height = 0;
                Controls.Add(table);
                return table;
            }
        }

        /// <summary>
        /// Like the tables, except the player receives the extern display elements through
        /// SetExternElements rather than its constructor.
        /// </summary>
        public VideoPlayerElement AddVideoPlayer(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.VideoPlayer);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<VideoPlayerElement>();
            }
            else
            {
                VideoPlayerElement player = new VideoPlayerElement();
                player.SetExternElements(ExternDisplayElements);
                player.Width = 0;
                player.Height = 0;
                Controls.Add(player);
                return player;
            }
        }

        public TextEditorElement AddTextEditorElement(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.TextEditor);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<TextEditorElement>();
            }
            else
            {
                // The text editor is built with this panel, snapping and selection, unlike the
                // other elements.
                TextEditorElement textEditor = new TextEditorElement(this, _snapping, _selection);
                textEditor.Width = 0;
                textEditor.Height = 0;
                Controls.Add(textEditor);
                return textEditor;
            }
        }

        /// <summary>
        /// Image, log and attribute elements are added without setting a size.
        /// </summary>
        public ImageElement AddImageElement(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.Image);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<ImageElement>();
            }
            else
            {
                ImageElement imageElement = new ImageElement(_snapping);
                Controls.Add(imageElement);
                return imageElement;
            }
        }

        /// <summary>
        /// Returns null when called on a template element, so templates never contain templates.
        /// The direct path copies the full-grid setting and hooks the wrapper's MouseUp, so moving
        /// a template refreshes all papers.
        /// </summary>
        public PageTemplateElement AddPageTemplateElement(bool isCommand)
        {
            if (this is PageTemplateElement)
            {
                //not allowed
                return null;
            }

            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.Template);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<PageTemplateElement>();
            }
            else
            {
                PageTemplateElement element = new PageTemplateElement(this.PaperView, this.PaperControl);
                element.DrawFullGrid = this.DrawFullGrid;

                Controls.Add(element);

                ResizingComponents.ResizableSelection s = ResizableItems.Find(delegate(ResizingComponents.ResizableSelection item)
                {
                    return item.ChildControl.Equals(element);
                });
                if (s != null)
                {
                    s.MouseUp += new MouseEventHandler(selection_MouseUp);
                }

                return element;
            }
        }

        public RecordingLogsElement AddRecLogElement(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.RecLog);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<RecordingLogsElement>();
            }
            else
            {
                RecordingLogsElement element = new RecordingLogsElement(_snapping);
                Controls.Add(element);
                return element;
            }
        }

        public AttributesElement AddAttributeElement(bool isCommand)
        {
            if (isCommand)
            {
                AddElementCommand command = new AddElementCommand(PaperView, this, ElementType.Attribute);
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(command);
                CommandStack.BreakMerging();
                return command.ConvertElement<AttributesElement>();
            }
            else
            {
                AttributesElement element = new AttributesElement(_snapping);
                Controls.Add(element);
                return element;
            }
        }

        /// <summary>
        /// Lines and rectangles go to the DrawingController, which keeps them in Shapes.
        /// </summary>
        public IShape AddLine(UnitPoint start, bool isCommand)
        {
            return _controller.AddLine(start, isCommand);
        }

        public IShape AddRectangle(UnitPoint start, bool isCommand)
        {
            return _controller.AddRectangle(start, isCommand);
        }

        /// <summary>
        /// Refreshes every page, so template changes appear on all pages that repeat them.
        /// </summary>
        public void selection_MouseUp(object sender, MouseEventArgs e)
        {
            PaperView.RefreshPapers();
        }

        #region DesignPageDescription

        /// <summary>
        /// Builds a ResizableDescription from the selection's position and info plus a content
        /// description chosen by control type. Waveform displays also store their split and start
        /// settings as XML in AdditionalInfo. Text, image and template contents become XML inside a
        /// CustomControlDescription whose identifier is the description type's full name. Attribute
        /// and log elements store an empty description, so only their type and position are kept.
        /// </summary>
        public ResizableDescription GetChildDescription(ResizingComponents.ResizableSelection selection, ResizableInfo info)
        {
            Control ctrl = selection.ChildControl;
            ResizableDescription desc = new ResizableDescription(selection.Position.X, selection.Position.Y, selection.Position.Width, selection.Position.Height);
            desc.ViewInfo = new ElementViewInfo();
            if (info != null)
            {
                desc.EnableBorder = info.EnableBorder;
                desc.Identifier = info.Identifier;
            }

            if (ctrl is WaveformDisplay)
            {
                WaveformDisplay display = (WaveformDisplay)ctrl;
                desc.ViewInfo.Description = display.GetPageDescription();

                WaveformDisplayInfo displayInfo = _infoContainer.GetWaveformDisplayInfo(display);
                string displayInfoXml = ObjectHelper.SerializeObject<WaveformDisplayInfo>(displayInfo);
                desc.AdditionalInfo = displayInfoXml;
            }
            else if (ctrl is ScalarFunctionTable_A)
            {
                ScalarFunctionTable_A table = (ScalarFunctionTable_A)ctrl;
                desc.ViewInfo.Description = table.GetPageDescription();
            }
            else if (ctrl is ScalarFunctionTable_B)
            {
                ScalarFunctionTable_B table = (ScalarFunctionTable_B)ctrl;
                desc.ViewInfo.Description = table.GetPageDescription();
            }
            else if (ctrl is HarmonicsTable)
            {
                HarmonicsTable table = (HarmonicsTable)ctrl;
                desc.ViewInfo.Description = table.GetPageDescription();
            }
            else if (ctrl is TextEditorElement)
            {
                TextEditorElement textElement = (TextEditorElement)ctrl;
                TextEditorElementDescription textDesc = textElement.GetPageDescription();
                string xmlLayout = ObjectHelper.SerializeObject<TextEditorElementDescription>(textDesc);

                CustomControlDescription descriptionCustom = new CustomControlDescription(typeof(TextEditorElementDescription).FullName);
                descriptionCustom.XmlLayout = xmlLayout;
                desc.ViewInfo.Description = descriptionCustom;
            }
            else if (ctrl is ImageElement)
            {
                ImageElement element = (ImageElement)ctrl;
                ImageElementDescription elementDesc = element.GetPageDescription();
                string xmlLayout = ObjectHelper.SerializeObject<ImageElementDescription>(elementDesc);

                CustomControlDescription descriptionCustom = new CustomControlDescription(typeof(ImageElementDescription).FullName);
                descriptionCustom.XmlLayout = xmlLayout;
                desc.ViewInfo.Description = descriptionCustom;
            }
            else if (ctrl is PageTemplateElement)
            {
                PageTemplateElement element = (PageTemplateElement)ctrl;
                DesignPageDescription elementDesc = element.GetPageDescription();
                string xmlLayout = ObjectHelper.SerializeObject<DesignPageDescription>(elementDesc);

                CustomControlDescription descriptionCustom = new CustomControlDescription(typeof(DesignPageDescription).FullName);
                descriptionCustom.XmlLayout = xmlLayout;
                desc.ViewInfo.Description = descriptionCustom;
            }
            else if (ctrl is AttributesElement)
            {
                AttributesElement element = (AttributesElement)ctrl;
                AttributeDescription elementDesc = new AttributeDescription();
                string xmlLayout = ObjectHelper.SerializeObject<AttributeDescription>(elementDesc);

                CustomControlDescription descriptionCustom = new CustomControlDescription(typeof(AttributeDescription).FullName);
                descriptionCustom.XmlLayout = xmlLayout;
                desc.ViewInfo.Description = descriptionCustom;
            }
            else if (ctrl is RecordingLogsElement)
            {
                RecordingLogsElement element = (RecordingLogsElement)ctrl;
                RecordingLogDescription elementDesc = new RecordingLogDescription();
                string xmlLayout = ObjectHelper.SerializeObject<RecordingLogDescription>(elementDesc);

                CustomControlDescription descriptionCustom = new CustomControlDescription(typeof(RecordingLogDescription).FullName);
                descriptionCustom.XmlLayout = xmlLayout;
                desc.ViewInfo.Description = descriptionCustom;
            }
            else if (ctrl is IResizableSelectionElement)
            {
                IResizableSelectionElement element = (IResizableSelectionElement)ctrl;
                object elementDesc = element.GetPageDescription();
                desc.ViewInfo.Description = elementDesc;
            }

            return desc;
        }

        /// <summary>
        /// converts all DesignPanel-elements to a serializable DesignPageDescription
        /// </summary>
        /// <returns></returns>
        public DesignPageDescription GetPageDescription()
        {
            DesignPageDescription desc = new DesignPageDescription();

            desc.Landscape = PaperControl.Landscape;

            if (this is PageTemplateElement)
            {
                PageTemplateElement templateElement = (PageTemplateElement)this;
                desc.PrintOnlyOnSameLayout = templateElement.PrintOnlyOnSamePageLayout;
            }

            //resizable stuff
            foreach (ResizingComponents.ResizableSelection selection in _list)
            {
                ResizableInfo info = _infoContainer.GetResizableInfo(selection);
                ResizableDescription resizableItemDesc = GetChildDescription(selection, info);
                desc.ResizableItems.Add(resizableItemDesc);
            }

            //shapes
            foreach (IShape shape in Shapes)
            {
                ShapeDescription shapeDesc = GetShapeDescription(shape);
                desc.ShapeItems.Add(shapeDesc);
            }

            return desc;
        }

        /// <summary>
        /// Stores the type's full name, colour as ARGB, thickness value and the entries of the
        /// points list.
        /// </summary>
        public ShapeDescription GetShapeDescription(IShape shape)
        {
            ShapeDescription shapeDesc = new ShapeDescription();

            shapeDesc.FullName = shape.GetType().FullName;
            shapeDesc.Color = shape.Color.ToArgb();
            shapeDesc.LineThickness = shape.LineThickness.Value;
            shapeDesc.Points.AddRange(shape.Points);

            return shapeDesc;
        }

        /// <summary>
        /// Recreates an element from its description and returns its wrapper. Attributes on
        /// ElementViewInfo.Description map description types to creator method names. A match is
        /// invoked by reflection with false, so that method must be a public instance method taking
        /// one bool. Other descriptions fall back to explicit type checks. Position is applied only
        /// when setLocationAndSize is true.
        /// </summary>
        public ResizingComponents.ResizableSelection SetChildDescription(ResizableDescription rezDesc, bool setLocationAndSize)
        {
            System.Reflection.FieldInfo field = typeof(ElementViewInfo).GetField("Description");
            XmlElementWithInstanceType[] xmlElements = (XmlElementWithInstanceType[])field.GetCustomAttributes(typeof(XmlElementWithInstanceType), false);

            object controlDesc = rezDesc.ViewInfo.Description;
            Control ctrl = null;

            //use attributes to reduce the size of this method
            List<XmlElementWithInstanceType> list = new List<XmlElementWithInstanceType>(xmlElements);
            XmlElementWithInstanceType xmlElement = list.Find(delegate(XmlElementWithInstanceType item)
            {
                return item.Type.Equals(controlDesc.GetType());
            });

            if (xmlElement != null)
            {
                // GetMethod(string) searches public members only and throws when the name is
                // overloaded.
                System.Reflection.MethodInfo methodInfo = GetType().GetMethod(xmlElement.DesignPanelCreatorFunctionName);

                object[] parameters = new object[] { false };
                ctrl = (Control)methodInfo.Invoke(this, parameters);

                if (ctrl is IResizableSelectionElement)
                {
                    IResizableSelectionElement element = (IResizableSelectionElement)ctrl;
                    element.SetPageDescription(controlDesc);
                }
            }
            else if (controlDesc is WaveformViewDescription)
            {
                WaveformViewDescription displayDesc = (WaveformViewDescription)controlDesc;
                WaveformDisplay display = AddDisplay((WaveformDisplay.WfmSlaveMode)displayDesc.DisplayMode, false);

                display.SetPageDescription(displayDesc, true, true);
                ctrl = display;

                // Restores start time, split interval and split time into the info attached when
                // the display was created.
                if (rezDesc.AdditionalInfo != null)
                {
                    WaveformDisplayInfo displayInfo = ObjectHelper.DeserializeObject<WaveformDisplayInfo>(rezDesc.AdditionalInfo);
                    if (displayInfo != null)
                    {
                        WaveformDisplayInfo currentDisplayInfo = _infoContainer.GetWaveformDisplayInfo(display);
                        currentDisplayInfo.StartTime = displayInfo.StartTime;
                        currentDisplayInfo.SplitInterval = displayInfo.SplitInterval;
                        currentDisplayInfo.SplitTime = displayInfo.SplitTime;
                    }
                }
            }
            else if (controlDesc is ScalarFunctionViewDescription)
            {
                ScalarFunctionViewDescription tableDesc = (ScalarFunctionViewDescription)controlDesc;
                ScalarFunctionTable_A table = AddScalarTableA(false);
                table.SetPageDescription(tableDesc);
                ctrl = table;
            }
            else if (controlDesc is SFTBPageDescription)
            {
                SFTBPageDescription tableDesc = (SFTBPageDescription)controlDesc;
                ScalarFunctionTable_B table = AddScalarTableB(false);
                table.SetPageDescription(tableDesc);
                ctrl = table;
            }
            else if (controlDesc is HarmonicsPageDescription)
            {
                HarmonicsPageDescription tableDesc = (HarmonicsPageDescription)controlDesc;
                HarmonicsTable table = AddHarmonicTable(false);
                table.SetPageDescription(tableDesc);
                ctrl = table;
            }
            else if (controlDesc is CustomControlDescription)
            {
                CustomControlDescription descriptionCustom = (CustomControlDescription)controlDesc;

                // Custom descriptions are told apart by identifier, which GetChildDescription sets
                // to the full name of the type serialized in XmlLayout.
                string textId = typeof(TextEditorElementDescription).FullName;
                string footerId = typeof(DesignPageDescription).FullName;
                string imageId = typeof(ImageElementDescription).FullName;
                string attributeId = typeof(AttributeDescription).FullName;
                string logsId = typeof(RecordingLogDescription).FullName;

                if (descriptionCustom.Identifier.Equals(textId))
                {
                    TextEditorElement textElement = AddTextEditorElement(false);
                    TextEditorElementDescription textDesc = ObjectHelper.DeserializeObject<TextEditorElementDescription>(descriptionCustom.XmlLayout);
                    textElement.SetPageDescription(textDesc);
                    ctrl = textElement;
                }
                else if (descriptionCustom.Identifier.Equals(imageId))
                {
                    ImageElement imageElement = AddImageElement(false);
                    if (imageElement == null)
                    {
                        return null;
                    }
                    ImageElementDescription imageDesc = ObjectHelper.DeserializeObject<ImageElementDescription>(descriptionCustom.XmlLayout);
                    imageElement.SetPageDescription(imageDesc);
                    ctrl = imageElement;
                }
                else if (descriptionCustom.Identifier.Equals(footerId))
                {
                    PageTemplateElement footerElement = AddPageTemplateElement(false);
                    if (footerElement == null)
                    {
                        return null;
                    }
                    DesignPageDescription footerDesc = ObjectHelper.DeserializeObject<DesignPageDescription>(descriptionCustom.XmlLayout);
                    footerElement.SetPageDescription(footerDesc);
                    ctrl = footerElement;
                }
                else if (descriptionCustom.Identifier.Equals(attributeId))
                {
                    AttributesElement attributeElement = AddAttributeElement(false);
                    if (attributeElement == null)
                    {
                        return null;
                    }
                    ctrl = attributeElement;
                }
                else if (descriptionCustom.Identifier.Equals(logsId))
                {
                    RecordingLogsElement recLogElement = AddRecLogElement(false);
                    if (recLogElement == null)
                    {
                        return null;
                    }
                    ctrl = recLogElement;
                }
            }

            // When no control was created, FindSelection matches no wrapper.
            ResizingComponents.ResizableSelection selection = FindSelection(ctrl);
            ResizableInfo info = _infoContainer.GetResizableInfo(selection);
            if (info != null)
            {
                info.EnableBorder = rezDesc.EnableBorder;
                info.Identifier = rezDesc.Identifier;
            }

            if (setLocationAndSize)
            {
                SetResizablePosition(selection, rezDesc);
            }
            return selection;
        }

        /// <summary>
        /// Orientation applies only to real pages, while template elements take the same-layout
        /// flag instead. Elements and shapes are added to those already present, each at its stored
        /// position.
        /// </summary>
        public void SetPageDescription(DesignPageDescription desc)
        {
            if (!(this is PageTemplateElement))
            {
                PaperControl.Landscape = desc.Landscape;
            }

            if (this is PageTemplateElement)
            {
                PageTemplateElement footerElement = (PageTemplateElement)this;
                footerElement.PrintOnlyOnSamePageLayout = desc.PrintOnlyOnSameLayout;
            }

            foreach (ResizableDescription rezDesc in desc.ResizableItems)
            {
                SetChildDescription(rezDesc, true);
            }

            foreach (ShapeDescription shapeDesc in desc.ShapeItems)
            {
                SetShapeDescription(shapeDesc);
            }
        }

        /// <summary>
        /// Only LineShape and RectangleShape names are recognised; any other name adds nothing and
        /// returns null. The 0.25 thickness passed to the constructor is replaced by the stored
        /// one.
        /// </summary>
        public IShape SetShapeDescription(ShapeDescription shapeDesc)
        {
            string shapeName = shapeDesc.FullName;
            IShape shape = null;

            if (shapeName.Equals(typeof(LineShape).FullName))
            {
                LineShape line = new LineShape(this, 0.25f, _snapping);
                shape = line;
                Shapes.Add(line);
            }
            else if (shapeName.Equals(typeof(RectangleShape).FullName))
            {
                RectangleShape rect = new RectangleShape(this, 0.25f, _snapping);
                shape = rect;
                Shapes.Add(rect);
            }

            if (shape != null)
            {
                shape.Points = shapeDesc.Points;
                shape.Color = Color.FromArgb(shapeDesc.Color);
                shape.LineThickness.Value = shapeDesc.LineThickness;
            }

            return shape;
        }

        #endregion

        #region Resizable-Stuff

        private void SetResizablePosition(ResizingComponents.ResizableSelection selection, ResizableDescription desc)
        {
            if (selection == null)
            {
                return;
            }
            SetResizablePosition(selection, desc.XPos, desc.YPos, desc.Width, desc.Height);
        }

        /// <summary>
        /// Values are in units as stored in ResizableDescription; a null selection is ignored.
        /// </summary>
        private void SetResizablePosition(ResizingComponents.ResizableSelection selection, float xPosUnit, float yPosUnit, float widthUnit, float heightUnit)
        {
            if (selection == null)
            {
                return;
            }
            selection.Position.X = xPosUnit;
            selection.Position.Y = yPosUnit;
            selection.Position.Width = widthUnit;
            selection.Position.Height = heightUnit;
        }

        /// <summary>
        /// Find the resizable selection parent of the given control
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private ResizingComponents.ResizableSelection FindSelection(Control control)
        {
            // First wrapper whose child equals the control, or null when none does.
            return _list.Find(delegate(ResizingComponents.ResizableSelection item)
            {
                return item.ChildControl.Equals(control);
            });
        }
        #endregion
		#endregion
    }
}
