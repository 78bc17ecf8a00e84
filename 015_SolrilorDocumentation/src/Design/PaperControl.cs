/*
 * A WinForms control that draws one sheet of paper at screen scale and hosts a DesignPanel inside
 * the sheet's margin area. Sizes come from PaperView.CachedPaperSize and the margins in the
 * printer's default page settings, both scaled by 0.254 and snapped to the pixel grid by the
 * shared Snapping service. The pixel size is cached in _paperWidth and _paperHeight and rebuilt
 * whenever InvalidatePaper runs, for example on a grid-width or orientation change. Snapping,
 * ElementSelection and ElementInfoContainer come from the ServiceLocator, and the control also
 * offers the same geometry in Centimeter units for layout code.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using Solrilor.Documentation.Elements;
using Solrilor.Utils;
using Solrilor.Utils.Services;
using Solrilor.Utils.GDI;
using Solrilor.Documentation.Layout;
using System.Collections.Generic;

namespace Solrilor.Documentation.Design
{
    public partial class PaperControl : System.Windows.Forms.Control, IUpdateControl
    {

        #region Private Member Variables

        // View
        private PaperView _paperView;
        // Font
        private Font _pageFont = new Font("Arial", 10, FontStyle.Regular);
        // Snapping
        private Snapping _snapping;
        // Orientation
        private bool _landscape = true;
        /// <summary>
        /// NaN means "not computed yet"; GetPaperSizeWithZoom fills both values on demand and a
        /// reset sets them back to NaN.
        /// </summary>
        private float _paperHeight = float.NaN;
        private float _paperWidth = float.NaN;
        // Element
        private ElementInfoContainer _infoContainer;
        private ElementSelection _selection;
        // Service
        private ServiceLocator _serviceLocator;
        // Page label
        private Label _pageLabel;
        // Content panel
        private DesignPanel _contentPanel;
        // Title
        private string _title = "None";

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: _paperView and _snapping must be set before SetPaperControlSize,
        /// because Helper reads _paperView.Printer and the sizing calls _snapping.
        /// </summary>
        public PaperControl(PaperView paperView, ServiceLocator serviceLocator)
        {
            // Registers this control in PaperView.UpdateControls; Dispose removes it again.
            PaperView.UpdateControls.Add(this);

            _paperView = paperView;
            _serviceLocator = serviceLocator;

            _snapping = (Snapping)serviceLocator.GetService(typeof(Snapping));
            _snapping.GridWidthChanged += _snapping_GridWidthChanged;

            _contentPanel = new DesignPanel(paperView, this);
            _contentPanel.ElementRemoved += _contentPanel_ElementRemoved;
            _contentPanel.BackColor = Color.White;
            Controls.Add(_contentPanel);

            // Create event handlers
            Paint += new PaintEventHandler(PaperControl_Paint);
            ParentChanged += new EventHandler(PaperControl_ParentChanged);
            Click += new EventHandler(PaperControl_Click);

            // Get element selection
            _selection = (ElementSelection)serviceLocator.GetService(typeof(ElementSelection));

            // The first paper created becomes the active paper, but later papers do not take that
            // role from it.
            if (_selection.ActivePaper == null)
                _selection.ActivePaper = this;

            _infoContainer = (ElementInfoContainer)serviceLocator.GetService(typeof(ElementInfoContainer));

            // _pageLabel is still null here, so this first layout has no label strip; the
            // ParentChanged handler lays the control out again once the label exists.
            SetPaperControlSize(true);
            PlaceContentPanel(true);

        }

        #endregion

        #region Events

        public event EventHandler PageNumberChanged;

        public event EventHandler ElementRemoved;

        #endregion

        #region Eventhandlers

        /// <summary>
        /// Creates the page label only once, on the first parent change, and then resizes the
        /// control and moves the panel down so both make room for the label.
        /// </summary>
        void PaperControl_ParentChanged(object sender, EventArgs e)
        {
            if (_pageLabel == null)
            {
                _pageLabel = new Label();
                _pageLabel.AutoSize = false;
                _pageLabel.TextAlign = ContentAlignment.MiddleCenter;
                // The label must exist before UpdatePageLabel runs, because that method writes to
                // _pageLabel.Text.
                UpdatePageLabel();
                Controls.Add(_pageLabel);

                SetPaperControlSize(true);
                PlaceContentPanel(true);
            }

        }

        /// <summary>
        /// Raises the <see cref="PageNumberChanged"/> event.
        /// </summary>
        /// <remarks>
        /// This event is raised by the <see cref="UpdatePageLabel()"/> method.
        /// </remarks>
        protected void RaisePageNumberChangedEvent()
        {
            // The null check skips raising the event when no handler is attached.
            if (null != PageNumberChanged)
                PageNumberChanged(this, EventArgs.Empty);
        }


        private void _snapping_GridWidthChanged(object sender, EventArgs e)
        {
            InvalidatePaper();
        }

        /// <summary>
        /// Forwards the panel's event with the removed element as sender, not this control.
        /// </summary>
        private void _contentPanel_ElementRemoved(object sender, EventArgs e)
        {
            RaiseElementRemoved(sender);
        }

        protected void RaiseElementRemoved(object control)
        {
            if (null != ElementRemoved)
                ElementRemoved(control, EventArgs.Empty);
        }

        /// <summary>
        /// The content panel handles the key before the base class raises KeyUp to other listeners.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            this.ContentPanel.OnKeyUpPressed(this, e);

            base.OnKeyUp(e);
        }

        /// <summary>
        /// Clicking the bare paper, outside the content panel, makes this page active and clears
        /// the active element.
        /// </summary>
        private void PaperControl_Click(object sender, EventArgs e)
        {
            Focus();

            ElementSelection selection = (ElementSelection)_serviceLocator.GetService(typeof(ElementSelection));
            selection.ActivePaper = this;
            selection.ActiveElement = null;
        }


        /// <summary>
        /// When there is no printer (Helper is null) only the white background is painted.
        /// </summary>
        private void PaperControl_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.White);

            if (Helper != null)
            {
                g.PageUnit = GraphicsUnit.Pixel;
                RectangleF bounds = GetPaperSizeWithZoom(false);
                int labelHeight = 0;
                if (_pageLabel != null)
                    labelHeight = _pageLabel.Height;
                // The frame starts below the label strip and is one DIP narrower and shorter, so
                // its right and bottom edges fall inside the control.
                g.DrawRectangle(Pens.Black, bounds.X, bounds.Y + labelHeight, bounds.Width - DIP.ToPixels(1), bounds.Height - DIP.ToPixels(1));
            }
        }

        #endregion

        /// <summary>
        /// Removing a fresh delegate works because delegates compare equal when they share target
        /// and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PaperView.UpdateControls.Remove(this);
                _snapping.GridWidthChanged -= _snapping_GridWidthChanged;
                _contentPanel.ElementRemoved -= _contentPanel_ElementRemoved;
                Paint -= new PaintEventHandler(PaperControl_Paint);
                ParentChanged -= new EventHandler(PaperControl_ParentChanged);
                Click -= new EventHandler(PaperControl_Click);

                _contentPanel.Dispose();
            }

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Properties

        public PaperView PaperView
        {
            get { return _paperView; }
        }

        /// <summary>
        /// Both branches return a value equal to _landscape. The getter reads Helper, so it needs a
        /// printer to be set.
        /// </summary>
        public bool Landscape
        {
            get
            {
                // If Landscape is equal to default printer setttings use default
                if (Helper.PrintDocument.DefaultPageSettings.Landscape != _landscape)
                    return _landscape;

                return Helper.PrintDocument.DefaultPageSettings.Landscape;
            }
            set
            {
                // Changing the orientation triggers a full pixel resize through InvalidatePaper.
                _landscape = value;

                InvalidatePaper();
            }
        }

        /// <summary>
        /// This is the zero-based index in PaperView.PaperControls, or -1 when the control is not
        /// in that list.
        /// </summary>
        public int PageNumber
        {
            get { return PaperView.PaperControls.IndexOf(this); }
        }

        public string PageName
        {
            // Shows a one-based number; index 0 is formatted as 1 by the resource format string.
            get { return string.Format(ResDocPlugin.Pagenumber, PageNumber + 1); }
        }

        public PrinterWrapper Helper
        {
            get { return _paperView.Printer; }
        }

        public DesignPanel ContentPanel
        {
            get { return _contentPanel; }
        }

        public bool NeedsUpdate { get; set; }

        public bool UpdateParent { get { return false; } }

        /// <summary>
        /// Requires _pageLabel, which exists only after the first parent change. It also raises
        /// PageNumberChanged, so call it after pages are reordered.
        /// </summary>
        public void UpdatePageLabel()
        {
            _pageLabel.Text = PageName;
            RaisePageNumberChangedEvent();
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;

                // Only sets the flag; the update itself happens wherever IUpdateControl's
                // NeedsUpdate is read.
                NeedsUpdate = true;
            }
        }

        /// <summary>
        /// The grid DPI without zoom applied.
        /// </summary>
        /// <remarks>This value is used in UnitsToPix/PixelToUnits conversion for 
        /// correctly converting pixels to units.</remarks>
        public float GridDpiWithoutZoom
        {
            get { return _snapping.GridDPIWithoutZoom; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fits the content panel to the margin rectangle in pixels and pushes it down by the label
        /// height plus a 2 DIP gap. Without a printer the panel is hidden.
        /// </summary>
        private void PlaceContentPanel(bool reset)
        {
            if (ContentPanel == null)
                return;

            if (Helper != null)
            {
                _contentPanel.Visible = true;
                RectangleF contentBounds = GetPaperMarginSize(reset);
                int labelHeight = 0;
                if (_pageLabel != null)
                    labelHeight = _pageLabel.Height + DIP.ToPixels(2);
                _contentPanel.Location = new Point((int)contentBounds.X,
                    (int)contentBounds.Y + labelHeight);
                _contentPanel.Width = (int)contentBounds.Width;
                _contentPanel.Height = (int)contentBounds.Height;
            }
            else
                _contentPanel.Visible = false;
        }

        /// <summary>
        /// The height includes the label strip and the same 2 DIP gap that PlaceContentPanel uses,
        /// so the panel stays within the control.
        /// </summary>
        private void SetPaperControlSize(bool reset)
        {
            RectangleF paperSize = GetPaperSizeWithZoom(reset);
            Width = (int)paperSize.Width;
            int height = (int)paperSize.Height;
            if (_pageLabel != null)
                height = height + _pageLabel.Height + DIP.ToPixels(2);
            Height = height;

            if (_pageLabel != null)
            {
                _pageLabel.Width = Width;
                _pageLabel.Location = new Point(0, 0);
            }
        }

        /// <summary>
        /// Invalidates the paper. This method is called when the page orientation is changed or the pixel size of the paper changes.
        /// </summary>
        public void InvalidatePaper()
        {
            // The size runs before the panel placement, and both use reset so that the cached
            // pixel size is rebuilt from the current paper size and grid.
            SetPaperControlSize(true);
            PlaceContentPanel(true);
            NeedsUpdate = true;
        }

        /// <summary>
        /// Returns the paper size measured in pixels.
        /// </summary>
        /// <returns>Paper size without margins in pixels.</returns>
        private RectangleF GetPaperSizeWithZoom(bool reset)
        {
            // With no printer the result is an empty rectangle, which gives a zero-sized control.
            if (Helper == null)
                return RectangleF.Empty;

            PageSettings pageSettings = Helper.PrintDocument.DefaultPageSettings;

            if (reset)
            {
                _paperWidth = float.NaN;
                _paperHeight = float.NaN;
            }

            // Both values are rebuilt together, so _paperHeight is never left stale while
            // _paperWidth holds a number.
            if (float.IsNaN(_paperWidth))
            {
                _paperWidth = _snapping.FitUnitToPixelGrid(PaperView.CachedPaperSize.Width * 0.254f, Unit.Centimeter, DIP.ScreenDpi);
                _paperHeight = _snapping.FitUnitToPixelGrid(PaperView.CachedPaperSize.Height * 0.254f, Unit.Centimeter, DIP.ScreenDpi);
            }

            // Landscape swaps the cached width and height. For example, a cached 800 × 1100 pixels
            // gives a rectangle 1100 wide and 800 tall.
            if (Landscape) // Landscape Mode
                return new RectangleF(0, 0, _paperHeight, _paperWidth);
            else // portrait mode
                return new RectangleF(0, 0, _paperWidth, _paperHeight);
        }

        /// <summary>
        /// Returns the paper size measured in pixels including the printer margins.
        /// </summary>
        /// <returns>Paper size with margins in pixels.</returns>
        private RectangleF GetPaperMarginSize(bool reset)
        {
            // This calls Helper without a null check, so it relies on PlaceContentPanel having
            // checked Helper first.
            PageSettings pageSettings = Helper.PrintDocument.DefaultPageSettings;
            RectangleF paperBounds = GetPaperSizeWithZoom(reset);
            float width = paperBounds.Width;
            float height = paperBounds.Height;

            // Convert margins to pixels...
            float marginTop = _snapping.FitUnitToPixelGrid(pageSettings.Margins.Top * 0.254f, Unit.Centimeter, DIP.ScreenDpi);
            // Each margin is snapped to the pixel grid on its own; a raw margin of 100 becomes
            // 25.4 before snapping.
            float marginLeft = _snapping.FitUnitToPixelGrid(pageSettings.Margins.Left * 0.254f, Unit.Centimeter, DIP.ScreenDpi);
            float marginRight = _snapping.FitUnitToPixelGrid(pageSettings.Margins.Right * 0.254f, Unit.Centimeter, DIP.ScreenDpi);
            float marginBottom = _snapping.FitUnitToPixelGrid(pageSettings.Margins.Bottom * 0.254f, Unit.Centimeter, DIP.ScreenDpi);

            // The origin sits at the left and top margins; the size is the paper minus both
            // opposite margins.
            return new RectangleF(marginLeft, marginTop, width - marginLeft - marginRight, height - marginBottom - marginTop);
        }

        /// <summary>
        /// Returns the paper size. 
        /// </summary>
        /// <remarks>
        /// <para>The size of the paper is measured in cm.</para>
        /// </remarks>
        public UnitRectangle GetPaperSize()
        {
            // The orientation comes straight from the printer's default page settings, not from
            // the Landscape property.
            PageSettings pageSettings = Helper.PrintDocument.DefaultPageSettings;
            return GetPaperSize(pageSettings.Landscape);
        }

        /// <summary>
        /// Returns the paper size. 
        /// </summary>
        /// <remarks>
        /// <para>The size of the paper is measured in cm.</para>
        /// </remarks>
        /// <param name="isLandscape">If True, the paper is oriented horizontally.</param>
        public UnitRectangle GetPaperSize(bool isLandscape)
        {
            // These values are not snapped, unlike the pixel sizes, so they can differ slightly
            // from the drawn sheet.
            float paperSizeCmWidth = PaperView.CachedPaperSize.Width * 0.254f;
            float paperSizeCmHeight = PaperView.CachedPaperSize.Height * 0.254f;

            // Landscape Mode
            if (isLandscape)
                return new UnitRectangle(0, 0, paperSizeCmHeight, paperSizeCmWidth, Unit.Centimeter);
            else// portrait mode
                return new UnitRectangle(0, 0, paperSizeCmWidth, paperSizeCmHeight, Unit.Centimeter);

        }

        /// <summary>
        /// Returns the page size including the printer margins.
        /// </summary>
        /// <returns>Paper size with margins.</returns>
        public UnitRectangle GetPaperMarginSize()
        {
            // The rectangle is not zero-based, so its X and Y are the left and top margins.
            return GetPaperMarginZeroBasedSize(false);
        }

        /// <summary>
        /// Returns the page size including the printer margins
        /// </summary>
        /// <param name="zeroBased">If True, the rectangle top-left point is set to 0:0, otherwise it corresponds to the paper margins.</param>
        public UnitRectangle GetPaperMarginZeroBasedSize(bool zeroBased)
        {
            // This overload uses the control's Landscape property, while GetPaperSize() without
            // arguments uses the printer setting.
            UnitRectangle paperRect = GetPaperSize(Landscape);

            PageSettings pageSettings = Helper.PrintDocument.DefaultPageSettings;

            float marginTop = pageSettings.Margins.Top * 0.254f;
            float marginLeft = pageSettings.Margins.Left * 0.254f;
            float marginRight = pageSettings.Margins.Right * 0.254f;
            float marginBottom = pageSettings.Margins.Bottom * 0.254f;
            // With zeroBased the origin becomes 0:0 but the width and height stay the same.
            UnitRectangle ur = new UnitRectangle(zeroBased ? 0 : marginLeft, zeroBased ? 0 : marginTop,
                paperRect.Width - marginRight - marginLeft, paperRect.Height - marginBottom - marginTop, Unit.Centimeter);

            return ur;
        }


        /// <summary>
        /// Gets the position, width and height of the free area of the paper page in cm.
        /// This dimension corresponds to the printable are of the page.
        /// </summary>
        public void FitToPage(out float xPos, out float yPos, out float width, out float height)
        {
            // The free area starts one grid step in from the margin corner.
            xPos = _snapping.GridWidth.Value;
            yPos = _snapping.GridWidth.Value;
            UnitRectangle ur = GetPaperMarginSize();

            // One grid step is taken off each side, and then the result is snapped. With a 0.5
            // grid and an 18 margin width the value 17 is passed to FitUnitToUnitGrid.
            width = _snapping.FitUnitToUnitGrid((ur.Width - 2 * _snapping.GridWidth.Value));
            height = _snapping.FitUnitToUnitGrid((ur.Height - 2 * _snapping.GridWidth.Value));
        }

        #endregion

        public override string ToString()
        {
            // Here PageNumber is zero-based, unlike PageName.
            return String.Format("Page {0}, Visible: {1}", PageNumber, Visible);
        }


        /// <summary>
        /// Copy the paper to the clipboard
        /// </summary>
        public void CopyPaper()
        {
            // Copy paper element as XML object

            try
            {
                // Any exception from building the description or copying to the clipboard is
                // caught and dropped, so the caller gets no sign that the copy failed.
                DesignPageDescription pageDescriptor = this.ContentPanel.GetPageDescription();

                XmlClipboardObject<DesignPageDescription> clipb = new XmlClipboardObject<DesignPageDescription>(pageDescriptor);
                clipb.CopyToClipboard();
            }
            catch (Exception)
            {
                // Do nothing
            }
        }
    }
}
