/*
 * Hosts a scrollable row of printable pages (PaperControl), each with a DesignPanel of resizable
 * elements such as waveform displays and scalar or harmonics tables. Page add and remove calls
 * either change the page list directly or, when isCommand is true, wrap the change in a command
 * run on the CommandStack and return. Snapping, ElementSelection and ElementInfoContainer are
 * registered in a ServiceLocator that every page receives, so pages and view share that state. All
 * live views share one static update list drained on Application.Idle, so setting NeedsUpdate
 * defers a Refresh until the message loop is idle. Zoom changes flow from Snapping back into this
 * view, which then shows or hides controls, rescales waveforms, repositions elements and refreshes
 * scrolling.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Services;
using Solrilor.Documentation.Commands;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Documentation.PropertyWrappers;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Graph.MainDrawings;
using System.IO;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing;
using Gdi = Solrilor.Interfaces.Gdi;
using System.Collections.ObjectModel;
using Solrilor.Documentation.Layout;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;

namespace Solrilor.Documentation.Design
{
	public class PaperView : ExtendedScrollableControl, IUpdateControl, ISnapshot
	{
		/// <summary>
		/// Created in the constructor and disposed and set to null in Dispose, so command-based
		/// page methods must not run after disposal.
		/// </summary>
		private CommandStack _commandStack;
		private List<PaperControl> _paperControls = new List<PaperControl>();
		/// <summary>
		/// Zoom increment used by the wheel and the zoom buttons; the zoom methods also round to a
		/// multiple of this value.
		/// </summary>
		private int _zoomStep = 10;
		/// <summary>
		/// Static and shared by every PaperView instance, so the single idle handler refreshes all
		/// registered views.
		/// </summary>
		private static List<IUpdateControl> _updateControls = new List<IUpdateControl>();
		/// <summary>
		/// Subscribed by the first constructed view and removed when the last view is disposed;
		/// null means no subscription is active.
		/// </summary>
		private static EventHandler _idleHandler;
		/// <summary>
		/// Static, so setting SpaceBetweenPages on one view changes the gap for every view.
		/// </summary>
		static DIP _spaceBetweenPages = (DIP)3;
		private IExternDisplayElements _externDisplayElements;
		private IExternScalarTableElements _externScalarTableElements;
		private Snapping _snapping;
		private ElementSelection _elementSection;
		private ElementInfoContainer _infoContainer;
		private ServiceLocator _serviceLocator;
		private DocumentationViewModel _viewModel;
		private bool _drawPaperMargin;
		private bool _moreCurveDetails;

		#region constructors

		public PaperView()
		{
			_viewModel = new DocumentationViewModel(this);
			_commandStack = new CommandStack();
			// Only the first view hooks Application.Idle, which keeps the shared CheckUpdate from
			// running more than once per idle event.
			if (UpdateControls.Count == 0 && _idleHandler == null)
			{
				_idleHandler = new EventHandler(Application_Idle);
				Application.Idle += _idleHandler;
			}
			UpdateControls.Add(this);

			// Services are registered before AddPage below because each new PaperControl is built
			// with this locator.
			_serviceLocator = new ServiceLocator();
			_snapping = new Snapping(this);
			_snapping.EnableGrid = true;
			_snapping.ZoomLevelChanged += new EventHandler(_snapping_ZoomLevelChanged);
			_serviceLocator.RegisterService(typeof(Snapping), _snapping);
			_elementSection = new ElementSelection();
			_serviceLocator.RegisterService(typeof(ElementSelection), _elementSection);
			_infoContainer = new ElementInfoContainer();
			_serviceLocator.RegisterService(typeof(ElementInfoContainer), _infoContainer);

			// Every view starts with one page, created directly rather than through the command
			// stack, so it is not an undoable step.
			AddPage(false);
			// Margins are in hundredths of an inch, so 50 on each side is half an inch; reading
			// Printer here also creates the printer wrapper.
			Printer.PrintDocument.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
			this.MouseWheel += new MouseEventHandler(PaperView_MouseWheel);
			this.Click += new EventHandler(PaperView_Click);
		}
		#endregion
	
		#region control configuration

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				// WS_EX_COMPOSITED makes Windows paint this control and all its descendants
				// together off-screen, which reduces flicker when many page and element controls
				// repaint.
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x02000000;   // WS_EX_COMPOSITED
				return cp;
			}
		}

		#endregion

		#region properties

		public IExternDisplayElements ExternDisplayElements
		{
			get { return _externDisplayElements; }
            private set { _externDisplayElements = value; }
		}

        public IExternScalarTableElements ExternScalarTableElements
        {
            get { return _externScalarTableElements; }
            private set { _externScalarTableElements = value; }
        }

		/// <summary>
		/// Wraps the live list in a new read-only view on each call; the wrapper reflects later
		/// additions and removals.
		/// </summary>
		public ReadOnlyCollection<PaperControl> PaperControls
		{
			get { return new ReadOnlyCollection<PaperControl>(_paperControls); }
		}

		public Snapping Snapping
		{
			get { return _snapping; }
		}

		public ServiceLocator ServiceLocator
		{
			get { return _serviceLocator; }
		}

		public ElementSelection ElementSelection
		{
			get { return _elementSection; }
		}

		public static List<IUpdateControl> UpdateControls
		{
			get { return _updateControls; }
		}

		public CommandStack CommandStack
		{
			get { return _commandStack; }
		}

		public DocumentationViewModel ViewModel
		{
			get { return _viewModel; }
		}
		/// <summary>
		/// Pushes the new value to every existing page's content panel; the early return skips
		/// redundant loops when the value is unchanged.
		/// </summary>
		public bool DrawPaperMargin
		{
			get { return _drawPaperMargin; }
			set
			{
				if (_drawPaperMargin == value)
				{
					return;
				}

				_drawPaperMargin = value;
				foreach (PaperControl paperControls in PaperControls)
				{
					paperControls.ContentPanel.DrawBorder = value;
				}
			}
		}

        /// <summary>
        /// Applies the flag to every WaveformDisplay found in GetDesignPanels, which also covers
        /// displays inside nested design panels, not only top-level page content.
        /// </summary>
        public bool MoreCurveDetails
        {
            get { return _moreCurveDetails; }
            set
            {
                if (_moreCurveDetails == value)
                {
                    return;
                }

                _moreCurveDetails = value;
                foreach (DesignPanel designPanel in GetDesignPanels())
                {
                    List<ResizableSelection> sections = designPanel.ResizableItems;
                    foreach (ResizableSelection section in sections)
                    {
                        if (section.ChildControl is WaveformDisplay)
                        {
                            WaveformDisplay waveform = (WaveformDisplay)section.ChildControl;
                            waveform.MainDrawingBase.MoreCurveDetails = _moreCurveDetails;
                        }
                    }
                }
            }
        }

        public int ZoomStep
        {
            get { return _zoomStep; }
            set { _zoomStep = value; }
        }

        /// <summary>
        /// Builds a new list on each read, gathering from every page the items whose child is a
        /// PageTemplateElement.
        /// </summary>
        public List<ResizableSelection> AllFooterElements
		{
			get
			{
				List<ResizableSelection> footerSelections = new List<ResizableSelection>();
				foreach (PaperControl paperControl in _paperControls)
				{
					footerSelections.AddRange(paperControl.ContentPanel.ResizableItems.FindAll(item => item.ChildControl is PageTemplateElement));
				}
				return footerSelections;
			}
		}

		public bool ShowGrid
		{
			get { return _snapping.ShowGrid; }
			set
			{
				_snapping.ShowGrid = value;
			}
		}

		private bool _drawFullGrid = true;
		/// <summary>
		/// The first page's panel is taken as the source of truth; the field only answers when
		/// there are no pages, and new pages copy this value in CreatePaperControl.
		/// </summary>
		public bool DrawFullGrid
		{
			get
			{
				if (PaperControls.Count == 0)
					return _drawFullGrid;
				PaperControl paper = PaperControls[0];
				return paper.ContentPanel.DrawFullGrid;
			}
			set
			{
				_drawFullGrid = value;
				foreach (PaperControl paper in PaperControls)
				{
					paper.ContentPanel.DrawFullGrid = value;
				}
				// Raised after every page is updated, even if the value did not change.
				this.RaiseDrawFullGridEvent();
			}
		}

		/// <summary>
		/// The setter changes pages directly (isCommand false), so page removal is not recorded as
		/// an undo step.
		/// </summary>
		public int NrOfPages
		{
			get { return _paperControls.Count; }
			set { SetNrOfPages(value, false); }
		}
		

		#region update interface

		private bool _needsUpdate;
		/// <summary>
		/// Set by this view when it needs a repaint; CheckUpdate reads it on idle, calls Refresh
		/// and resets it to false.
		/// </summary>
		public bool NeedsUpdate
		{
			get { return _needsUpdate; }
			set
			{
				if (_needsUpdate == value)
				{
					return;
				}
				_needsUpdate = value;
			}
		}

		/// <summary>
		/// Returning false makes CheckUpdate refresh this control itself rather than its parent.
		/// </summary>
		public bool UpdateParent
		{
			get { return false; }
		}

		#endregion
		
		private bool _isDesign = true;
		/// <summary>
		/// Switching mode first resets the split-time state of every waveform that has SplitTime on
		/// across all pages, then shows resize frames and children in design mode and hides them
		/// otherwise.
		/// </summary>
		public bool IsDesign
		{
			get { return _isDesign; }
			set 
			{
				if (_isDesign == value)
					return;
				_isDesign = value;
				List<ResizableSelection> resizableList = GetSplittedDisplays(this.NrOfPages);
				// The casts assume every split display's child is a WaveformDisplay with
				// registered info, which GetSplittedDisplays guarantees by filtering on both.
				ElementInfoContainer container = (ElementInfoContainer)_serviceLocator.GetService(typeof(ElementInfoContainer));
				foreach (ResizableSelection resizable in resizableList)
				{
					WaveformDisplay waveform = (WaveformDisplay)resizable.ChildControl;
					WaveformDisplayInfo info = container.GetWaveformDisplayInfo(waveform);
					info.SetSplitTime(waveform);
				}

				ShowControls(_isDesign, _isDesign);
				// The repaint is deferred to the shared idle handler rather than done
				// synchronously.
				NeedsUpdate = true;
				this.RaiseDesignModeChanged();
			}
		}

		private PrinterWrapper _helper;
		[System.ComponentModel.Browsable(false)]
		public PrinterWrapper Printer
		{
			get
			{
				if (_helper == null)
				{
					_helper = new PrinterWrapper(this);
					_helper.PrinterSettingsChanged += new EventHandler(_helper_PrinterSettingsChanged);
				}
				return _helper;
			}
		}

		private PaperSize _paperSize;
		/// <summary>
		/// Caches the printer's default paper size on first read; ClearPaperSize sets it back to
		/// null so the next read fetches it afresh.
		/// </summary>
		public PaperSize CachedPaperSize
		{
			get
			{
				if (_paperSize == null)
					_paperSize = this.Printer.PrintDocument.DefaultPageSettings.PaperSize;
				return _paperSize;
			}
		}


		public bool Landscape
		{
			get { return this.Printer.PrintDocument.DefaultPageSettings.Landscape; }
			// Changing orientation invalidates each page so it is redrawn with the new page
			// dimensions.
			set
			{
				this.Printer.PrintDocument.DefaultPageSettings.Landscape = value;
				foreach (PaperControl pc in this.PaperControls)
					pc.InvalidatePaper();
			}
		}

		/// <summary>
		/// Value is held as a DIP and exposed in whole pixels; it sets the gap used by the page
		/// layout and by CalculateScrollPos.
		/// </summary>
		public int SpaceBetweenPages
		{
			get { return _spaceBetweenPages.PixelValueInt; }
			set { _spaceBetweenPages.PixelValue = value; }
		}

		/// <summary>
		/// True only when the clipboard currently holds a DesignPageDescription, the same object
		/// PastePaperAt reads.
		/// </summary>
		public bool CanPastePaper
		{
			get
			{
				DesignPageDescription pageDescription = ClipboardHelper.Get<DesignPageDescription>();
				if (pageDescription != null)
					return true;
				return false;
			}
		}

		#endregion

		#region info container getter

		public ElementInfoContainer InfoContainer
		{
			get
			{
				return _infoContainer;
			}
		}

		#endregion

		#region events

		public event EventHandler DrawFullGridChanged;
		public event EventHandler NumberOfPagesChanged;
		public event EventHandler DesignModeChanged;
		public event EventHandler ElementRemoved;

		protected void RaiseNumberOfPagesChangedEvent()
		{
			EventHandler handler = NumberOfPagesChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected void RaiseDesignModeChanged()
		{
			EventHandler handler = DesignModeChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The removed element, not this view, is passed as the event sender.
		/// </summary>
		protected void RaiseElementRemoved(object control)
		{
			EventHandler handler = ElementRemoved;
			if (handler != null)
			{
				handler(control, EventArgs.Empty);
			}
		}

		protected void RaiseDrawFullGridEvent()
		{
			EventHandler handler = DrawFullGridChanged;
			if (handler != null)
			{
				DrawFullGridChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region events functions

		/// <summary>
		/// Static because one handler serves every registered view; any exception from a refresh is
		/// swallowed so idle processing keeps going.
		/// </summary>
		private static void Application_Idle(object sender, EventArgs e)
		{
            try
            {
                CheckUpdate();
            }
            catch (Exception)
            {
                // Do nothing
            }	
		}
		
		/// <summary>
		/// Zooms only when Control is the sole modifier, so Ctrl+Shift+wheel does nothing; a
		/// negative delta zooms out and zero or positive zooms in.
		/// </summary>
		private void PaperView_MouseWheel(object sender, MouseEventArgs e)
		{
			int zoomState = e.Delta;
			if (Control.ModifierKeys == Keys.Control)
			{
				if (zoomState < 0)
				{
					this.DecreaseZoomLevel();
				}
				else
				{
					this.IncreaseZoomLevel();
				}
			}
		}

		/// <summary>
		/// A click on the view background takes focus and clears the active element in the shared
		/// selection.
		/// </summary>
		void PaperView_Click(object sender, EventArgs e)
		{
			this.Focus();
			ElementSelection selection = (ElementSelection)_serviceLocator.GetService(typeof(ElementSelection));
			selection.ActiveElement = null;
		}

		/// <summary>
		/// Order matters: visibility is set first using the zooming state, then waveforms get the
		/// new zoom factor, elements are repositioned to the pixel grid, pages repaint and scroll
		/// extents are recalculated.
		/// </summary>
		private void _snapping_ZoomLevelChanged(object sender, EventArgs e)
		{
			ShowControls(this.IsDesign, this.IsDesign);
			SetScaleFactor();
			ScaleResizableElements();
			InvalidatePapers();
			UpdateScrolling();
		}

		private void _helper_PrinterSettingsChanged(object sender, EventArgs e)
		{
			ClearPaperSize();
		}

		private void paperControl_ElementRemoved(object sender, EventArgs e)
		{
			RaiseElementRemoved(sender);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing with a new delegate works because delegates compare equal when they
				// share target and method.
				_snapping.ZoomLevelChanged -= new EventHandler(_snapping_ZoomLevelChanged);
				this.Click -= new EventHandler(PaperView_Click);
				this.MouseWheel -= new MouseEventHandler(PaperView_MouseWheel);
				UpdateControls.Remove(this);
				// The idle handler is removed only when no registered views remain, mirroring the
				// constructor's subscription check.
				if (UpdateControls.Count == 0 && _idleHandler != null)
				{
					Application.Idle -= _idleHandler;
					_idleHandler = null;
				}
				_commandStack.Dispose();
				_commandStack = null;
			}
			base.Dispose(disposing);
		}

		public void ClearPaperSize()
		{
			_paperSize = null;
		}

		/// <summary>
		/// Walks every registered view; one with UpdateParent true refreshes its parent instead of
		/// itself, and every handled view's flag is cleared afterwards.
		/// </summary>
		public static void CheckUpdate()
		{
			foreach (IUpdateControl control in UpdateControls)
			{
				if (control.NeedsUpdate == true)
				{
					if (control.UpdateParent == true && control is Control)
					{
						Control c = (Control)control;
                        c.Parent.Refresh();
                    }
					else
					{
                        control.Refresh();
					}

                    control.NeedsUpdate = false;
				}
			}
		}

		#endregion
	
		#region functions

		/// <summary>
		/// Wraps the supplied sources with this view and also stores the scalar wrapper in static
		/// properties on both table types, so every table of those types uses the most recent
		/// call's sources.
		/// </summary>
		public void SetExternElements(IExternDisplayElements externDisplayElements, IExternScalarTableElements externScalarTableElements)
		{
			this._externDisplayElements = new ExternDisplayElements(this, externDisplayElements);
            this._externScalarTableElements = new ExternScalarElements(this, externScalarTableElements);
            ScalarFunctionTable_A.ExternScalarTableElements = _externScalarTableElements;
            ScalarFunctionTable_B.ExternScalarTableElements = _externScalarTableElements;
        }
        
		/// <summary>
		/// Steps down by ZoomStep and rounds the quotient, so the result is a multiple of ZoomStep;
		/// with 100 and a step of 10 the new level is 90.
		/// </summary>
		public void DecreaseZoomLevel()
		{
			this.Snapping.ZoomLevel = ((float)Math.Round((double)((this.Snapping.ZoomLevel - ZoomStep)/ZoomStep)) * ZoomStep);
		}

		/// <summary>
		/// Steps up by ZoomStep and rounds to a multiple of it; with 100 and a step of 10 the new
		/// level is 110.
		/// </summary>
		public void IncreaseZoomLevel()
		{
			this.Snapping.ZoomLevel = ((float)Math.Round((double)((this.Snapping.ZoomLevel + ZoomStep)/ZoomStep)) * ZoomStep);
		}

		/// <summary>
		/// Copies the current zoom factor from Snapping onto every registered WaveformDisplay in
		/// the info container.
		/// </summary>
		public void SetScaleFactor()
		{
			IList<ResizableSelection> workareaElements = _infoContainer.ResizableItems;
			foreach (ResizableSelection resizableElement in workareaElements)
			{
				if (resizableElement.ChildControl is WaveformDisplay)
				{
					WaveformDisplay waveform = (WaveformDisplay)resizableElement.ChildControl;
					waveform.ZoomFactor = _snapping.ZoomFactor;
				}
			}
		}

		/// <summary>
		/// Repositions every registered element by converting its stored unit rectangle to screen
		/// pixels snapped to the grid, so positions follow the current zoom.
		/// </summary>
		private void ScaleResizableElements()
		{
			IList<ResizableSelection> workareaElements = _infoContainer.ResizableItems;
			foreach (ResizableSelection resizableElement in workareaElements)
			{
				Control control = resizableElement.ChildControl;
				// The vertical screen DPI from DIP is used for X, width and height as well as Y.
				float dpiY = DIP.ScreenDpi;
				UnitRectangle position = resizableElement.Position;
				int newX = _snapping.FitUnitToPixelGrid(position.X, position.Unit, dpiY);
				int newY = _snapping.FitUnitToPixelGrid(position.Y, position.Unit, dpiY);
				int newWidth = _snapping.FitUnitToPixelGrid(position.Width, position.Unit, dpiY);
				int newHeight = _snapping.FitUnitToPixelGrid(position.Height, position.Unit, dpiY);
				control.Location = new Point(newX, newY);
				control.Width = newWidth;
				control.Height = newHeight;
			}
		}

		/// <summary>
		/// Nested DesignPanels found inside page-template elements come first in the result,
		/// followed by each page's content panel in page order.
		/// </summary>
		public List<DesignPanel> GetDesignPanels()
		{
			List<DesignPanel> panels = new List<DesignPanel>();
            List<ResizableSelection> resizableItems = this.AllFooterElements;
            foreach(ResizableSelection section in resizableItems)
            {
                if(section.ChildControl is DesignPanel)
                {
                    panels.Add((DesignPanel)section.ChildControl);
                }
            }

            foreach(PaperControl paperControl in PaperControls)
            {
                panels.Add(paperControl.ContentPanel);
            }
			return panels;
		}

		/// <summary>
		/// Only direct items of each design panel are checked; this holds for each of the three
		/// typed collectors below.
		/// </summary>
		public List<ScalarFunctionTable_A> GetAllScalarFunctionTableA()
		{
			List<ScalarFunctionTable_A> list = new List<ScalarFunctionTable_A>();
			foreach (DesignPanel panel in this.GetDesignPanels())
			{
				List<ResizableSelection> sections = panel.ResizableItems;
				foreach (ResizableSelection section in sections)
				{
					if (section.ChildControl is ScalarFunctionTable_A)
					{
						list.Add((ScalarFunctionTable_A)section.ChildControl);
					}
				}
			}
			return list;
		}

		public List<ScalarFunctionTable_B> GetAllScalarFunctionTableB()
		{
			List<ScalarFunctionTable_B> list = new List<ScalarFunctionTable_B>();
			foreach (DesignPanel panel in this.GetDesignPanels())
			{
				List<ResizableSelection> sections = panel.ResizableItems;
				foreach (ResizableSelection section in sections)
				{
					if (section.ChildControl is ScalarFunctionTable_B)
					{
						list.Add((ScalarFunctionTable_B)section.ChildControl);
					}
				}
			}
			return list;
		}

		public List<HarmonicsTable> GetAllHarmonicTables()
		{
			List<HarmonicsTable> list = new List<HarmonicsTable>();
			foreach (DesignPanel panel in this.GetDesignPanels())
			{
				List<ResizableSelection> sections = panel.ResizableItems;
				foreach (ResizableSelection section in sections)
				{
					if (section.ChildControl is HarmonicsTable)
					{
						list.Add((HarmonicsTable)section.ChildControl);
					}
				}
			}
			return list;
		}

		public List<IGenericScalarTable> GetAllScalarTables()
		{
			List<IGenericScalarTable> tables = new List<IGenericScalarTable>();
			foreach (DesignPanel panel in this.GetDesignPanels())
			{
				List<ResizableSelection> sections = panel.ResizableItems;
				foreach (ResizableSelection section in sections)
				{
					if (section.ChildControl is IGenericScalarTable)
					{
						tables.Add((IGenericScalarTable)section.ChildControl);
					}
				}
			}
			return tables;
		}

		/// <summary>
		/// The lowered title is compared with name as given, so a name containing capitals never
		/// matches; the first match in panel order is returned, or null when none matches.
		/// </summary>
		public IGenericScalarTable GetScalarTableByName(string name)
		{
			foreach (DesignPanel panel in this.GetDesignPanels())
			{
				List<ResizableSelection> sections = panel.ResizableItems;
				foreach (ResizableSelection section in sections)
				{
					if (section.ChildControl is IGenericScalarTable)
					{
						// A property wrapper is built for each candidate just to read its title.
						SelectionPropertyWrapper wrapper = new SelectionPropertyWrapper(this, section);
						if (wrapper.Title.ToLower().Equals(name))
						{
							return (IGenericScalarTable)section.ChildControl;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets all footer elements up to a specific page <paramref name="toPageNr"/>.
		/// </summary>
		/// <param name="toPageNr">The page nr untill the footer elements shoud be found.</param>
		public List<ResizableSelection> GetFooterElementsUntil(int toPageNr)
		{
			// toPageNr is clamped to the page count and pages are scanned from index 0 up to
			// toPageNr minus one; with 5 pages and toPageNr 3, pages 0, 1 and 2 are searched.
			List<ResizableSelection> footerSelections = new List<ResizableSelection>();
			int maxLoop = Math.Min(toPageNr, this.PaperControls.Count);
			for (int i = 0; i < maxLoop; i++)
			{
				PaperControl paperControl = _paperControls[i];
				footerSelections.AddRange(paperControl.ContentPanel.ResizableItems.FindAll(item => item.ChildControl is PageTemplateElement));
			}
			return footerSelections;
		}

		/// <summary>
		/// Returns the resizables on pages before toPageNr whose WaveformDisplay has info with
		/// SplitTime true; displays without info are skipped.
		/// </summary>
		public List<ResizableSelection> GetSplittedDisplays(int toPageNr)
		{
			List<ResizableSelection> resizablesWithWaveforms = new List<ResizableSelection>();
			ElementInfoContainer container = (ElementInfoContainer)_serviceLocator.GetService(typeof(ElementInfoContainer));
			int maxLoop = Math.Min(toPageNr, this.PaperControls.Count);
			for (int i = 0; i < maxLoop; i++)
			{
				PaperControl paperControl = _paperControls[i];
				foreach (ResizableSelection resizable in paperControl.ContentPanel.ResizableItems)
				{
					if (resizable.ChildControl is WaveformDisplay)
					{
						WaveformDisplay waveform = (WaveformDisplay)resizable.ChildControl;
						WaveformDisplayInfo info = container.GetWaveformDisplayInfo(waveform);
						if (info != null)
						{
							if (info.SplitTime == true)
							{
								resizablesWithWaveforms.Add(resizable);
							}
						}
					}
				}
			}
			return resizablesWithWaveforms;
		}

		/// <summary>
		/// With isCommand false, pages at or beyond nrOfPages are removed directly, but any missing
		/// pages are added by AddPageRange with isCommand true, which runs an AddPageCommand. With
		/// isCommand true and a smaller count, removal runs as a DeletePageCommand and the add step
		/// is direct and returns at once once the count matches.
		/// </summary>
		public void SetNrOfPages(int nrOfPages, bool isCommand)
		{
			if (_paperControls.Count == nrOfPages)
			{
				return;
			}
		
			bool remove = false;
			if (isCommand == true)
			{
				// Only a shrink is treated as a removal; growing leaves remove false, so
				// RemovePageFrom runs directly and finds nothing to delete.
				remove = nrOfPages < this.NrOfPages;
			}
			
			RemovePageFrom(nrOfPages, remove);
			AddPageRange(nrOfPages, !remove);

			UpdateScrolling();
		}

		
		public void InvalidatePapers()
		{
			foreach (PaperControl paperControl in PaperControls)
			{
				paperControl.InvalidatePaper();
			}
		}

		/// <summary>
		/// Marks this view for the next idle refresh; the loop body does not use the page variable.
		/// </summary>
		public void RefreshPapers()
		{
			foreach (PaperControl paperControl in PaperControls)
			{
				this.NeedsUpdate = true;
			}
		}

		/// <summary>
		/// Covers top-level items on each page plus items and shapes of nested DesignPanels; shapes
		/// become selectable only when resize frames are shown.
		/// </summary>
		private void ShowControls(bool showResizableControl, bool showChildControl)
		{
			foreach (PaperControl paperControl in PaperControls)
			{
				List<ResizableSelection> resizableList = paperControl.ContentPanel.ResizableItems;
				foreach (ResizableSelection selection in resizableList)
				{
					ShowOrHideControl(selection, showResizableControl, showChildControl);
					if (selection.ChildControl != null && selection.ChildControl is DesignPanel)
					{
						DesignPanel panel = (DesignPanel)selection.ChildControl;
						List<ResizableSelection> currentSelectionList = panel.ResizableItems;
						foreach (ResizableSelection currentSelection in currentSelectionList)
						{
							ShowOrHideControl(currentSelection, showResizableControl, showChildControl);
						}

						foreach(IShape shape in panel.Shapes)
						{
							shape.IsSelectable = showResizableControl;
						}
					}
				}

				foreach (IShape shape in paperControl.ContentPanel.Shapes)
				{
					shape.IsSelectable = showResizableControl;
				}
			}
		}

		/// <summary>
		/// Tables are always hidden while zooming; other elements that implement
		/// IResizableSelectionElement are hidden while zooming only if RenderElementOnZooming is
		/// set; any other child simply follows showChildControl.
		/// </summary>
		internal void ShowOrHideControl(ResizableSelection selection, bool showResizableControl, bool showChildControl)
		{
			if(selection.ChildControl is ScalarFunctionTable_A || selection.ChildControl is ScalarFunctionTable_B || selection.ChildControl is HarmonicsTable)
			{
				selection.Visible = showResizableControl;
				if (_snapping.IsZooming)
				{
					selection.ChildControl.Visible = false;
				}
				else
				{
					selection.ChildControl.Visible = showChildControl;
				}
			}
			else if (selection.ChildControl is IResizableSelectionElement)
			{
				IResizableSelectionElement selectionElement = (IResizableSelectionElement)selection.ChildControl;
				selection.Visible = showResizableControl;
				if (_snapping.IsZooming && selectionElement.RenderElementOnZooming)
				{
					selectionElement.Visible = false;
				}
				else
				{
					selectionElement.Visible = showChildControl;
				}
			}
			else
			{
				selection.Visible = showResizableControl;
				selection.ChildControl.Visible = showChildControl;
			}
		}

		/// <summary>
		/// The command branch returns right after executing the command, so the direct path below
		/// does not also run.
		/// </summary>
		public void AddPage(bool isCommand)
		{
			if (isCommand == true)
			{
				AddPageCommand command = new AddPageCommand(this, AddPageType.Single, -1);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}

			// A direct add appends the page, lays pages out again and raises NumberOfPagesChanged.
			PaperControl control = this.CreatePaperControl();
			_paperControls.Add(control);
			AddControl(control);
			UpdateControlLayout();
			RaiseNumberOfPagesChangedEvent();
		}

		/// <summary>
		/// Every page is built through here, except in InsertPageRange, so each new page gets the
		/// removal handler and the current full-grid setting.
		/// </summary>
		private PaperControl CreatePaperControl()
		{
			PaperControl control = new PaperControl(this, _serviceLocator);
			control.ElementRemoved += new EventHandler(paperControl_ElementRemoved);
			control.ContentPanel.DrawFullGrid = DrawFullGrid;
			return control;
		} 

		/// <summary>
		/// nrOfPages is the target total count, not how many to add: with 2 pages,
		/// InsertPageRange(2, 5) creates pages at indices 2, 3 and 4, and returns nothing when
		/// fromPageNr is not below nrOfPages.
		/// </summary>
		public List<PaperControl> InsertPageRange(int fromPageNr, int nrOfPages)
		{
			List<PaperControl> createdPages = new List<PaperControl>();
			SuspendLayout();
            int maxLoop = nrOfPages;
            for (int id = fromPageNr; id < maxLoop; ++id)
			{
				PaperControl control = new PaperControl(this, _serviceLocator);
				control.ElementRemoved += new EventHandler(paperControl_ElementRemoved);
				control.ContentPanel.DrawFullGrid = DrawFullGrid;
				// The page is inserted into the list before InsertAt, which removes and reinserts
				// it, so the list still holds it once.
				_paperControls.Insert(id, control);
				InsertAt(control, id);
				createdPages.Add(control);
			}
			// Layout is suspended during the loop so the pages are laid out once instead of after
			// each insert.
			ResumeLayout();

			RaiseNumberOfPagesChangedEvent();
			InvalidatePapers();
			return createdPages;
		}

		/// <summary>
		/// Also takes a target total count; it returns at once when the count already matches and
		/// appends pages from the current count up to nrOfPages.
		/// </summary>
		public void AddPageRange(int nrOfPages, bool isCommand)
		{
			int paperCount = PaperControls.Count;
			if (paperCount == nrOfPages)
				return;
			if (isCommand == true)
			{
				AddPageCommand command = new AddPageCommand(this, AddPageType.NrOfPages, nrOfPages);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}
			InsertPageRange(paperCount, nrOfPages);
		}

		/// <summary>
		/// An index outside the page list counts as not empty, so callers cannot treat a missing
		/// page as free to delete.
		/// </summary>
		public bool IsPageEmpty(int pageNr)
		{
			if (pageNr < 0 || pageNr >= _paperControls.Count)
			{
				return false;
			}
			PaperControl paper = _paperControls[pageNr];
			return !paper.ContentPanel.ContainElements;
		}

		public void RemovePage()
		{
			RemovePage(false);
		}
		
		/// <summary>
		/// Always targets the last page; the command path passes its index, and nothing happens
		/// when there are no pages.
		/// </summary>
		public void RemovePage(bool isCommand)
		{
			if (_paperControls.Count == 0)
			{
				return;
			}

			if (isCommand == true)
			{
				DeletePageCommand command = new DeletePageCommand(this, DeletionType.Single, _paperControls.Count-1);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}

			PaperControl control = _paperControls[_paperControls.Count-1];
			RemovePage(control);
		}
		
		public void RemovePage(PaperControl paperControl)
		{
			RemovePage(paperControl, true);
		}

		public void RemovePage(PaperControl paperControl, bool update)
		{
			RemovePage(paperControl, update, false);
		}
		
		/// <summary>
		/// With isCommand true the page's index is looked up, which is -1 if it is not in the list;
		/// the direct path removes the control and, if update is set, renumbers labels and
		/// relayouts.
		/// </summary>
		public void RemovePage(PaperControl paperControl, bool update, bool isCommand)
		{
			if (isCommand == true)
			{
				int index = _paperControls.FindIndex(item => item.Equals(paperControl));
				DeletePageCommand command = new DeletePageCommand(this, DeletionType.Single, index);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}

			RemoveControl(paperControl);
			_paperControls.Remove(paperControl);
			if (update == true)
			{
				UpdatePageLabel();
				UpdateControlLayout();
				RaiseNumberOfPagesChangedEvent();
			}
		}

		/// <summary>
		/// Each page is removed without per-page updates, and labels, layout and the page-count
		/// event are refreshed once at the end.
		/// </summary>
		public void RemovePages(List<PaperControl> paperControls)
		{
			foreach (PaperControl paperControl in paperControls)
			{
				RemoveControl(paperControl);
				_paperControls.Remove(paperControl);
			}
			UpdatePageLabel();
			UpdateControlLayout();
			RaiseNumberOfPagesChangedEvent();
		}

		public void RemovePageAt(int index, bool isCommand)
		{
			if (_paperControls.Count == 0)
			{
				return;
			}

			if (isCommand == true)
			{
				DeletePageCommand command = new DeletePageCommand(this, DeletionType.Single, index);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}

			if (index >= 0 && index < _paperControls.Count)
			{
				PaperControl control = _paperControls[index];
				RemovePage(control);
			}
		}

		/// <summary>
		/// Removes every page with index at or above removeFromIndex, so a value of 0 or less
		/// removes all pages.
		/// </summary>
		public void RemovePageFrom(int removeFromIndex, bool isCommand)
		{
			if (_paperControls.Count == 0)
			{
				return;
			}

			if (isCommand == true)
			{
				DeletePageCommand command = new DeletePageCommand(this, DeletionType.RangeFrom, removeFromIndex);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}
			
			// Iterating from the end keeps lower indices valid while pages are removed, and update
			// false defers layout to one call after the loop.
			for (int id = _paperControls.Count - 1; id >= removeFromIndex; id--)
			{
				PaperControl control = _paperControls[id];
				RemovePage(control, false);
			}

			UpdateControlLayout();
			RaiseNumberOfPagesChangedEvent();
		}

		public void RemoveAllPages(bool isCommand)
		{
			if (isCommand == true)
			{
				DeletePageCommand command = new DeletePageCommand(this, DeletionType.All, -1);
				this.CommandStack.BreakMerging();
				this.CommandStack.ExecuteCommand(command);
				this.CommandStack.BreakMerging();
				return;
			}
			
			// A copy is enumerated because RemovePage changes _paperControls during the loop.
			foreach (PaperControl paperControl in _paperControls.ToArray())
			{
				RemovePage(paperControl, false);
			}

			_paperControls.Clear();
			ElementSelection selection = (ElementSelection)_serviceLocator.GetService(typeof(ElementSelection));
			// Selections are cleared because every element they could refer to has been removed.
			selection.ClearAllSelections();
			UpdateControlLayout();
			RaiseNumberOfPagesChangedEvent();
		}

		/// <summary>
		/// One vector metafile per page, each on a white background, in page order.
		/// </summary>
		public List<Image> PrintToImages()
		{
			List<Image> images = new List<Image>();
			foreach (PaperControl paperControl in this.PaperControls)
			{
				Image image = CreateVectorImage(paperControl, Color.White);
				images.Add(image);
			}
			return images;
		}

		/// <summary>
		/// Renders a page at a fixed 300 DPI; the pixel size comes from the page's margin size
		/// converted at that DPI, and the casts to int drop fractional pixels.
		/// </summary>
		public Bitmap CreateBitmap(PaperControl paperControl, Color ClearBackColor)
		{
			float dpi = 300;
			UnitRectangle size = paperControl.GetPaperMarginSize();
			var drawingSize = size.ConvertF(dpi);
			Bitmap memoryImage = new Bitmap((int)drawingSize.Width, (int)drawingSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			memoryImage.SetResolution(dpi, dpi);
			using (Graphics gr = Graphics.FromImage(memoryImage))
			{
				// Drawing uses millimetres as the page unit, and the target rectangle is the page
				// size as returned by GetPaperMarginSize.
				gr.PageUnit = GraphicsUnit.Millimeter;
				gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				gr.Clear(ClearBackColor);
				Gdi.GdiDrawingContext gdiContext = new Gdi.GdiDrawingContext(gr, true);
				paperControl.ContentPanel.DrawOn(gdiContext, new RectangleF(0, 0, size.Width, size.Height));
			}
			return memoryImage;
		}

		/// <summary>
		/// Records a page as an EMF+ metafile with GDI fallback records (EmfPlusDual), sized in
		/// pixels at screen DPI and backed by a memory stream; the screen device context serves
		/// only as the reference device.
		/// </summary>
		public Metafile CreateVectorImage(PaperControl paperControl, Color ClearBackColor)
		{
			Metafile vectorImage = null;
			MemoryStream ms = new MemoryStream();
			UnitRectangle size = paperControl.GetPaperMarginSize();
			var drawingSize = size.ConvertF(DIP.ScreenDpi);
			using (Graphics gr = Graphics.FromHwnd(IntPtr.Zero))
			{
				RectangleF drawingRect = new RectangleF(0.0f, 0.0f, drawingSize.Width, drawingSize.Height);
				Metafile metafile = null;
				metafile = new Metafile(ms, gr.GetHdc(), drawingRect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
				Graphics g = Graphics.FromImage(metafile);
				g.Clear(ClearBackColor);
				Gdi.GdiDrawingContext gdiContext = new Gdi.GdiDrawingContext(g, true);
				paperControl.ContentPanel.DrawOn(gdiContext, drawingRect);
				g.Dispose();
				if (ms == null)
				{
					metafile.Dispose();
				}
				else
				{
					vectorImage = metafile;
				}
				// The screen DC is released after drawing has finished, since the metafile was
				// created from it.
				gr.ReleaseHdc();
				gr.Dispose();
			}
			return vectorImage;
		}

		public void JumpToFirstPage()
		{
			if (PaperControls.Count == 0)
				return;
			ScrollPosition = new Point(CalculateScrollPos(0), 0);
		}

		/// <summary>
		/// Estimates the current page index by assuming equal page widths: page count divided by
		/// the scroll range less total gaps, times the scroll value. With 3 pages, a gap of 3, a
		/// range of 2418 and a value of 806, the gaps total 15, giving 3/2403 × 806 ≈ 1.01, so page
		/// 1, and this method moves to page 0.
		/// </summary>
		public void JumpToPreviousPage()
		{
			int width = ClientRectangle.Width;
			int spaceWidth = this.SpaceBetweenPages + (this.PaperControls.Count - 1) * 2 * this.SpaceBetweenPages;
			int tempIndex = (int)Math.Round(((float)this.PaperControls.Count / (this.HorizontalScroll.Maximum - this.HorizontalScroll.Minimum - spaceWidth)) * this.HorizontalScroll.Value);
			tempIndex--;
			if (tempIndex >= 0 && tempIndex < PaperControls.Count)
			{
				PaperControl control = PaperControls[tempIndex];
				ScrollPosition = new Point(CalculateScrollPos(tempIndex), 0);
			}
		}

		/// <summary>
		/// Uses the same page estimate as JumpToPreviousPage, then moves one page forward if that
		/// index exists.
		/// </summary>
		public void JumpToNextPage()
		{
			int spaceWidth = this.SpaceBetweenPages + (this.PaperControls.Count - 1) * 2 * this.SpaceBetweenPages;
			int tempIndex = (int)Math.Round(((float)this.PaperControls.Count / (this.HorizontalScroll.Maximum - this.HorizontalScroll.Minimum - spaceWidth)) * this.HorizontalScroll.Value);
			tempIndex++;
			if (tempIndex >= 0 && tempIndex < PaperControls.Count)
			{
				PaperControl control = PaperControls[tempIndex];
				ScrollPosition = new Point(CalculateScrollPos(tempIndex), 0);
			}
		}

		/// <summary>
		/// Sums a leading gap plus each earlier page's width and two gaps; with a gap of 3 and
		/// pages 800 wide, index 2 gives 3 + 2 × 806 = 1615.
		/// </summary>
		private int CalculateScrollPos(int paperIndex)
		{
			int totalWidth = this.SpaceBetweenPages;
			for (int i = 0; i < paperIndex; i++)
			{
				totalWidth += this.PaperControls[i].Width + (2 * this.SpaceBetweenPages);
			}
			return totalWidth;
		}

		public void JumpToLastPage()
		{
			if (PaperControls.Count == 0)
				return;
			ScrollPosition = new Point(CalculateScrollPos(PaperControls.Count - 1), 0);
		}

		public int ResizeScalarToPixelGrid(float scalar, Unit unit)
		{
			return _snapping.FitUnitToPixelGrid(scalar, unit, DIP.ScreenDpi);
		}

		/// <summary>
		/// The new page is not yet in _paperControls; InsertAt adds it there and to the control
		/// collection.
		/// </summary>
		public PaperControl InsertEmptyPaperAt(int index)
		{
			PaperControl paperControl = this.CreatePaperControl();
			InsertAt(paperControl, index);
			return paperControl;
		}

		/// <summary>
		/// Removing first makes this a move when the page is already listed, so both new and
		/// existing pages end up exactly once at index; labels are renumbered afterwards.
		/// </summary>
		public override void InsertAt(PaperControl paperControl, int index)
		{
			if (paperControl != null)
			{
				_paperControls.Remove(paperControl);
				_paperControls.Insert(index, paperControl);
				base.InsertAt(paperControl, index);
				UpdatePageLabel();
				RaiseNumberOfPagesChangedEvent();
			}
		}

		private void UpdatePageLabel()
		{
			foreach (PaperControl paperControl in _paperControls)
				paperControl.UpdatePageLabel();
		}

		/// <summary>
		/// Does nothing when the clipboard holds no page description, and swallows any exception
		/// raised while reading or applying it.
		/// </summary>
		public void PastePaperAt(int index)
		{
			try
			{
				DesignPageDescription pageDescription = ClipboardHelper.Get<DesignPageDescription>();
				if (pageDescription != null)
				{
					PaperControl control = CreatePaperControl();
					control.ContentPanel.SetPageDescription(pageDescription);

					InsertAt(control, index);
				}
			}
			catch (Exception)
			{
			}
		}

		public Image GetSnapshot(bool useVector, int dpi)
		{
			return GetSnapshot(-1, -1, dpi, useVector);
		}

		/// <summary>
		/// A negative width or height means the size is taken from the design panel that
		/// PaperViewImage finds, or from this control's size when there is none.
		/// </summary>
		public Image GetSnapshot(int width, int height, int dpi, bool useVector)
		{
			if (width < 0 || height < 0)
			{
				DesignPanel designPanel = PaperViewImage.GetDesignPanel(this);
				if (designPanel != null)
				{
					width = designPanel.Width;
					height = designPanel.Height;
				}
				else
				{
					SizeF s = (SizeF)this.Size;
					width = (int)s.Width;
					height = (int)s.Height;
				}
			}

			var surface = new ImageDrawingSurface(width, height, useVector, this);
			var paperViewImage = new PaperViewImage(this);
			surface.AddDrawing(paperViewImage);

			string path = null;
			// No file path is given, and false is passed to RenderToImage, unlike the file-writing
			// Snapshot overload.
			return surface.RenderToImage(ref path, dpi, Color.White, false);
		}

		/// <summary>
		/// Passes this control's current size, so the design-panel fallback in the other overload
		/// is not used from here.
		/// </summary>
		public string Snapshot(string filepath, int dpi, bool useVector)
		{
			SizeF s = (SizeF)this.Size;
			return Snapshot(filepath, (int)s.Width, (int)s.Height, dpi, useVector);
		}

		public string Snapshot(string filepath, int width, int height, int dpi, bool useVector)
		{
			if (width < 0 || height < 0)
			{
				DesignPanel designPanel = PaperViewImage.GetDesignPanel(this);
				if (designPanel != null)
				{
					width = designPanel.Width;
					height = designPanel.Height;
				}
				else
				{
					SizeF s = (SizeF)this.Size;
					width = (int)s.Width;
					height = (int)s.Height;
				}
			}

			var surface = new ImageDrawingSurface(width, height, useVector, this);
			var paperViewImage = new PaperViewImage(this);
			surface.AddDrawing(paperViewImage);

			// filepath is passed by reference, so the returned path is whatever RenderToImage
			// leaves in it.
			surface.RenderToImage(ref filepath, dpi, Color.White, true);
			return filepath;
		}

		#endregion
	}
}
