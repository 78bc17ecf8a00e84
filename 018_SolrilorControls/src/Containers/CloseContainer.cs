/*
 * Hosts child controls in a bordered frame built as a three-row table: a title strip on top, the
 * content panel in the middle and an optional resize strip at the bottom. The title strip paints
 * the text, a close cross and a dock-out arrow, and tracks which button the pointer is over;
 * clicks on those buttons become Close or DockOut events. Double-clicking the strip can open an
 * inline box for renaming. A left press on the title, the status strip, the content or any
 * descendant that is not a nested CloseContainer sets Active. Setting Active clears the flag on
 * the other containers the IGroupManager returns, and the manager is notified. ActiveChanged,
 * Close and DockOut are held back while a suspend counter is above zero.
 */
using Solrilor.Controls.Designers;
using Solrilor.Utils;
using Solrilor.Utils.Events;
using Solrilor.Utils.GDI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    [Designer(typeof(CloseContainerDesigner))]
    public partial class CloseContainer : UserControl, ISuspendEvents
    {
        /// <summary>
        /// Width and height of each title-strip button, turned into pixels through PixelValue every
        /// time a button rectangle is built.
        /// </summary>
        private DIP _buttonSize = (DIP)10;
        /// <summary>
        /// True only while the constructor runs, so the Controls property hands out the
        /// UserControl's own collection and InitializeComponent's Controls.Add puts the layout
        /// table there instead of into the content panel.
        /// </summary>
        private bool _initialize = false;
        /// <summary>
        /// Hover flags written by status_MouseMove. status_Click fires Close or DockOut from these
        /// flags, not from the click position, and status_Paint draws the hover outline from them.
        /// </summary>
        private bool _mouseOverCloseButton = false;
        private bool _mouseOverDockableButton = false;
        /// <summary>
        /// Nesting depth of SuspendEvents calls; while above zero, ActiveChanged, Close and DockOut
        /// are not raised.
        /// </summary>
        private int _suspendEventCount = 0;
        private bool _enableDockable = false;
        private bool _enableResizing = false;
        private IGroupManager _manager = null;
        private bool _active = false;
        private bool _enableCloseButton = true;
        private bool _isSelectable;
        private bool _fullyPainted;
        private bool _enableEditing;
        private bool _resizeOnlyHorizontally;
        /// <summary>
        /// Title row height saved when the rename box opens, so DisposeTextbox can restore it.
        /// </summary>
        private float _beforeEditingSize;

        public event EventHandler ActiveChanged;
        public event EventHandler Close;
        public event EventHandler DockOut;
        public event EventHandler<TextChangingEvent> TextChanging;

        public CloseContainer()
        {
            // The flag must be set before InitializeComponent, because the designer code adds the
            // table through the hidden Controls property.
            _initialize = true;
            InitializeComponent();

            ControlHelper.SetDoubleBuffered(Content);
            ControlHelper.SetDoubleBuffered(closePanel);
            ControlHelper.SetDoubleBuffered(statusPanel);

            SizeChanged += new EventHandler(CloseContainer_SizeChanged);
            // Runs after the table exists; since resizing defaults to off, the status row starts
            // collapsed to zero height and hidden.
            ConfigureResizing();

            // The status strip reads this container's resize settings in every mouse and paint
            // handler, so it gets its owner before any input can arrive.
            statusPanel.CloseContainer = this;
            _initialize = false;
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnableEditing
        {
            get
            {
                return _enableEditing;
            }
            set
            {
                _enableEditing = value;
            }
        }
        [Browsable(true)]
        [DefaultValue(false)]
        public bool AutoSizeOnlyHorizontally
        {
            get
            {
                if (Content == null)
                {
                    return false;
                }
                return Content.AutoSizeOnlyHorizontally;
            }
            // ConfigureTable gets false for the vertical axis, so switching horizontal-only sizing
            // resets the content row to Percent; the content panel's own vertical flag is left
            // unchanged.
            set
            {
                if (Content != null)
                {
                    ConfigureTable(value, false);
                    Content.AutoSizeOnlyHorizontally = value;
                }
            }
        }
        [Browsable(true)]
        [DefaultValue(false)]
        public bool AutoSizeOnlyVertically
        {
            get
            {
                if (Content == null)
                {
                    return false;
                }
                return Content.AutoSizeOnlyVertically;
            }
            set
            {
                if (Content != null)
                {
                    ConfigureTable(false, value);
                    Content.AutoSizeOnlyVertically = value;
                }
            }
        }
        /// <summary>
        /// Switches the single column and the middle (content) row between AutoSize and Percent;
        /// the title and status rows at indices 0 and 2 keep their absolute heights.
        /// </summary>
        private void ConfigureTable(bool autoSizeOnlyHorizontally, bool autoSizeOnlyVertically)
        {
            if (autoSizeOnlyHorizontally)
            {
                tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.AutoSize;
            }
            else
            {
                tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Percent;
            }

            if (autoSizeOnlyVertically)
            {
                tableLayoutPanel1.RowStyles[1].SizeType = SizeType.AutoSize;
            }
            else
            {
                tableLayoutPanel1.RowStyles[1].SizeType = SizeType.Percent;
            }
        }

        /// <summary>
        /// Forwarded to the content panel, so scrolling happens inside the middle row while the
        /// title and status rows stay fixed.
        /// </summary>
        [Browsable(true)]
        public override bool AutoScroll
        {
            get
            {
                return Content.AutoScroll;
            }

            set
            {
                Content.AutoScroll = value;
            }
        }
        /// <summary>
        /// During construction this returns the UserControl's own collection; afterwards it returns
        /// the content panel's, so children added through Controls, at design time or in code, land
        /// in the middle row.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new ControlCollection Controls
        {
            get
            {
                if (_initialize)
                {
                    return base.Controls;
                }
                else
                {
                    return Content.Controls;
                }
            }
        }

        /// <summary>
        /// Refresh is needed because the cross is drawn in status_Paint. Disabling the cross also
        /// moves the dock-out button into its slot (see GetDockableButton).
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool EnableCloseButton
        {
            get
            {
                return _enableCloseButton;
            }

            set
            {
                if (_enableCloseButton == value)
                {
                    return;
                }

                _enableCloseButton = value;
                closePanel.Refresh();
            }
        }
        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnableDockOut
        {
            get
            {
                return _enableDockable;
            }

            set
            {
                if (_enableDockable == value)
                {
                    return;
                }

                _enableDockable = value;
                closePanel.Refresh();
            }
        }
        /// <summary>
        /// Reads false while AutoSize is on. ConfigureResizing, GetRowHeight and the grip therefore
        /// treat an auto-sized container as not resizable, even when the stored flag is true.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnableResizing
        {
            get
            {
                if (AutoSize)
                {
                    return false;
                }
                return _enableResizing;
            }

            set
            {
                if (_enableResizing == value)
                {
                    return;
                }

                _enableResizing = value;
                ConfigureResizing();
            }
        }
        /// <summary>
        /// Read by ExtendedStatusPanel during a drag to keep the height fixed and to pick the
        /// horizontal resize cursor; changing it forces no redraw.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool ResizeOnlyHorizontally
        {
            get
            {
                return _resizeOnlyHorizontally;
            }

            set
            {
                if (_resizeOnlyHorizontally == value)
                {
                    return;
                }

                _resizeOnlyHorizontally = value;
            }
        }
        /// <summary>
        /// Read by ExtendedStatusPanel to keep the width fixed during a drag and to pick the
        /// vertical resize cursor.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool ResizeOnlyVertically
        {
            get;
            set;
        }
        /// <summary>
        /// The container is removed from the old manager before it is added to the new one, so this
        /// setter leaves it in at most one manager. Assigning null, as Dispose does, only removes
        /// it; assigning the same manager again removes and re-adds it.
        /// </summary>
        [Browsable(false)]
        public IGroupManager Manager
        {
            get
            {
                return _manager;
            }

            set
            {
                if (_manager != null)
                {
                    _manager.RemoveContainer(this);
                }

                _manager = value;

                if (_manager != null)
                {
                    _manager.AddContainer(this);
                }
            }
        }
        [Browsable(false)]
        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                // Without a manager the flag never changes, so a standalone container cannot
                // become active.
                if (Manager == null || _active == value)
                {
                    return;
                }

                // Other containers are cleared by writing their field directly, so they raise no
                // ActiveChanged of their own; each is refreshed to drop its highlight. This loop
                // also runs when value is false.
                IEnumerable<CloseContainer> ctrls = Manager.GetAllContainersWithoutThis(this);
                foreach (CloseContainer c in ctrls)
                {
                    c._active = false;
                    c.Refresh();
                }
                _active = value;
                // The highlight is only drawn for selectable containers, so only they need the
                // title repainted.
                if (IsSelectable)
                {
                    closePanel.Refresh();
                }

                // Only becoming active raises the event; deactivation is silent.
                if (_active)
                {
                    RaiseActiveChangedEvent();
                }
            }
        }
        /// <summary>
        /// Controls only whether the active highlight is drawn in status_Paint; Active itself still
        /// changes when this is false.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool IsSelectable
        {
            get
            {
                return _isSelectable;
            }

            set
            {
                if (_isSelectable == value)
                {
                    return;
                }

                _isSelectable = value;
                closePanel.Refresh();
            }
        }
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContentPanel Content
        {
            get
            {
                return contentPanel1;
            }
        }
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }

            set
            {
                if (base.AutoSize == value)
                {
                    return;
                }
                base.AutoSize = value;

                // Undocking the content and auto-sizing both the column and the content row let
                // the content's preferred size drive the container. Turning AutoSize off restores
                // Fill docking and resets both tracks explicitly to 100 percent.
                if (base.AutoSize)
                {
                    Content.Dock = DockStyle.None;
                    tableLayoutPanel1.AutoSize = true;
                    tableLayoutPanel1.RowStyles[1].SizeType = SizeType.AutoSize;
                    tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.AutoSize;
                }
                else
                {
                    Content.Dock = DockStyle.Fill;
                    tableLayoutPanel1.AutoSize = false;
                    tableLayoutPanel1.RowStyles[1].SizeType = SizeType.Percent;
                    tableLayoutPanel1.RowStyles[1].Height = 100f;
                    tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Percent;
                    tableLayoutPanel1.ColumnStyles[0].Width = 100f;
                }

                Content.AutoSize = value;
            }
        }
        /// <summary>
        /// Mirrored onto the content panel so both grow or shrink the same way.
        /// </summary>
        public new AutoSizeMode AutoSizeMode
        {
            get
            {
                return base.AutoSizeMode;
            }

            set
            {
                base.AutoSizeMode = value;
                Content.AutoSizeMode = value;
            }
        }
        [Browsable(true)]
        [Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                // When StringHelper.CompareString reports the old and new text as matching,
                // nothing is raised or redrawn.
                if (StringHelper.CompareString(base.Text, value))
                {
                    return;
                }

                // A TextChanging handler can veto the change by setting Cancel; the title strip is
                // still refreshed in that case, so it repaints the unchanged text.
                bool cancel = RaiseTextChangingEvent(base.Text, value);
                if (cancel)
                {
                    closePanel.Refresh();
                    return;
                }

                base.Text = value;
                closePanel.Refresh();
            }
        }
        /// <summary>
        /// The title is painted with this control's Font, so the strip must be redrawn after a
        /// change.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                base.Font = value;
                closePanel.Refresh();
            }
        }
        public Panel ClosePanel
        {
            get
            {
                return this.closePanel;
            }
        }
        internal ExtendedStatusPanel StatusPanel
        {
            get
            {
                return this.statusPanel;
            }
        }

        /// <summary>
        /// The buttons are placed from the right edge and the grip sits in the bottom-right corner,
        /// so both strips are invalidated when the size changes.
        /// </summary>
        private void CloseContainer_SizeChanged(object sender, EventArgs e)
        {
            closePanel.Invalidate();
            statusPanel.Invalidate();
        }

        /// <summary>
        /// Shared handler for the title strip, the status strip, the content panel and every
        /// descendant registered by RegisterEvents; any left press there activates this container.
        /// </summary>
        private void status_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Active = true;
            }
        }
        protected void RaiseActiveChangedEvent()
        {
            // While suspended, neither the subscribers nor the manager is told about the change.
            if (_suspendEventCount > 0)
            {
                return;
            }

            if (ActiveChanged != null)
            {
                ActiveChanged(this, EventArgs.Empty);
            }
            if (Manager != null)
            {
                Manager.RaiseActiveControlChanged(this);
            }
        }
        private void RaiseCloseRefEvent()
        {
            if (_suspendEventCount > 0)
            {
                return;
            }

            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }
        }
        private void RaiseDockableEvent()
        {
            if (_suspendEventCount > 0)
            {
                return;
            }

            if (DockOut != null)
            {
                DockOut(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Relies on the hover flags from the last MouseMove; a click with neither flag set does
        /// nothing.
        /// </summary>
        private void status_Click(object sender, EventArgs e)
        {
            if (_mouseOverCloseButton)
            {
                RaiseCloseRefEvent();
            }
            if (_mouseOverDockableButton)
            {
                RaiseDockableEvent();
            }
        }
        /// <summary>
        /// The previous hover state is kept, so the strip is repainted when the pointer leaves a
        /// button as well as when it is over one. Each move over a button triggers another repaint.
        /// </summary>
        private void status_MouseMove(object sender, MouseEventArgs e)
        {
            bool tmpCloseBtn = _mouseOverCloseButton;
            _mouseOverCloseButton = false;
            bool tmpDockableBtn = _mouseOverDockableButton;
            _mouseOverDockableButton = false;

            RectangleF closeBtnRect = GetCloseButton();
            if (EnableCloseButton && closeBtnRect.Contains(e.X, e.Y))
            {
                _mouseOverCloseButton = true;
                closePanel.Refresh();
            }

            // The dock-out button sits left of the cross only when the close button is enabled;
            // otherwise it shares the cross's rectangle.
            if (EnableDockOut && GetDockableButton().Contains(e.X, e.Y))
            {
                _mouseOverDockableButton = true;
                closePanel.Refresh();
            }

            if (!_mouseOverCloseButton)
            {
                if (tmpCloseBtn)
                {
                    closePanel.Refresh();
                }
            }
            if (!_mouseOverDockableButton)
            {
                if (tmpDockableBtn)
                {
                    closePanel.Refresh();
                }
            }
        }
        /// <summary>
        /// Clears both hover outlines, so a later click outside the strip cannot fire Close or
        /// DockOut.
        /// </summary>
        private void status_MouseLeave(object sender, EventArgs e)
        {
            _mouseOverDockableButton = false;
            _mouseOverCloseButton = false;

            closePanel.Refresh();
        }
        private void _content_ControlAdded(object sender, ControlEventArgs e)
        {
            RegisterEvents(e.Control);
        }
        /// <summary>
        /// Nested CloseContainers are skipped together with their subtrees, so a press inside a
        /// nested container activates only that one.
        /// </summary>
        private void RegisterEvents(Control control)
        {
            if (control is CloseContainer)
            {
                return;
            }

            // ControlAdded and ControlRemoved hooks keep the subscriptions in step when
            // descendants are added or removed later.
            control.ControlAdded += Control_ControlAdded;
            control.ControlRemoved += Control_ControlRemoved;
            control.MouseDown += status_MouseDown;

            foreach (Control c in control.Controls)
            {
                RegisterEvents(c);
            }
        }
        /// <summary>
        /// Unlike registration, this does not skip nested CloseContainers. Event removal matches on
        /// this instance's handlers, so a nested container's own subscriptions stay in place, and
        /// removing a handler that was never attached has no effect.
        /// </summary>
        private void DeregisterEvents(Control control)
        {
            control.ControlAdded -= Control_ControlAdded;
            control.ControlRemoved -= Control_ControlRemoved;
            control.MouseDown -= status_MouseDown;

            foreach (Control c in control.Controls)
            {
                DeregisterEvents(c);
            }
        }
        private void Control_ControlRemoved(object sender, ControlEventArgs e)
        {
            DeregisterEvents(e.Control);
        }
        private void Control_ControlAdded(object sender, ControlEventArgs e)
        {
            RegisterEvents(e.Control);
        }

        /// <summary>
        /// The box fills the title strip, and the title row grows to the box's height. Return,
        /// Leave or LostFocus commit the edit; Escape discards it.
        /// </summary>
        private void closePanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!EnableEditing)
            {
                return;
            }

            TextBox txtBox = new TextBox();
            txtBox.KeyDown += txtBox_KeyDown;
            txtBox.Leave += txtBox_Leave;
            txtBox.LostFocus += txtBox_LostFocus;
            txtBox.Dock = DockStyle.Fill;
            txtBox.Text = Text;
            closePanel.Controls.Add(txtBox);

            // The old height must be captured before it is overwritten, since DisposeTextbox
            // restores it.
            _beforeEditingSize = tableLayoutPanel1.RowStyles[0].Height;
            tableLayoutPanel1.RowStyles[0].Height = txtBox.Height;
            txtBox.Focus();
        }
        private void txtBox_LostFocus(object sender, EventArgs e)
        {
            DisposeTextbox(sender as TextBox, true);
        }
        private void txtBox_Leave(object sender, EventArgs e)
        {
            DisposeTextbox(sender as TextBox, true);
        }
        private void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                DisposeTextbox(sender as TextBox, true);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                DisposeTextbox(sender as TextBox, false);
            }
        }
        /// <summary>
        /// Ignores a null sender. Committed text goes through the Text setter, so TextChanging can
        /// still veto the rename.
        /// </summary>
        private void DisposeTextbox(TextBox txtBox, bool editingSuccessfully)
        {
            if (txtBox == null)
            {
                return;
            }

            if (editingSuccessfully)
            {
                Text = txtBox.Text;
            }

            // Handlers are detached before the box is removed and disposed, so focus events raised
            // during removal cannot run this method again for the same box.
            txtBox.KeyDown -= txtBox_KeyDown;
            txtBox.Leave -= txtBox_Leave;
            txtBox.LostFocus -= txtBox_LostFocus;
            closePanel.Controls.Remove(txtBox);
            txtBox.Dispose();

            tableLayoutPanel1.RowStyles[0].Height = _beforeEditingSize;
        }
        /// <summary>
        /// Returns true only when a subscriber set Cancel; with no subscribers the change always
        /// goes ahead. The suspend counter does not affect this event.
        /// </summary>
        protected bool RaiseTextChangingEvent(string textBefore, string text)
        {
            if (TextChanging != null)
            {
                TextChangingEvent e = new TextChangingEvent(textBefore, text);
                TextChanging(this, e);
                return e.Cancel;
            }

            return false;
        }
        /// <summary>
        /// Any change in the content's size runs the bounds override again, so an axis-limited
        /// auto-size container follows its content.
        /// </summary>
        private void contentPanel1_Resize(object sender, EventArgs e)
        {
            PerformAutoSize();
        }

        #region Overrides

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // In horizontal-only mode the width becomes the table's first column width and, when
            // docked Fill with a parent, the height becomes the parent's height. Vertical-only
            // mode does the reverse, using GetRowHeight. Any other mode passes the requested
            // bounds through unchanged.
            if (AutoSizeOnlyHorizontally)
            {
                int[] widths = tableLayoutPanel1.GetColumnWidths();
                if (widths.Length > 0)
                {
                    int w = widths[0];
                    width = w;
                }

                if (Dock == DockStyle.Fill && Parent != null)
                {
                    height = Parent.Height;
                }
            }
            else if (AutoSizeOnlyVertically)
            {
                int h = GetRowHeight();
                if (Dock == DockStyle.Fill && Parent != null)
                {
                    width = Parent.Width;
                }
                height = h;
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }
        /// <summary>
        /// Example: a 15 title row plus 97 of content gives 112; with resizing on and a 15 status
        /// row the result is 127. An auto-sized container always reports EnableResizing as false,
        /// so the status row is left out.
        /// </summary>
        private int GetRowHeight()
        {
            int height = closePanel.Height;
            height += contentPanel1.Height;
            if (EnableResizing)
            {
                height += statusPanel.Height;
            }
            return height;
        }
        private void ConfigureResizing()
        {
            DIP resizingSize = (DIP)15;

            // Collapsing the row as well as hiding the strip keeps an empty absolute-height gap
            // from showing below the content.
            tableLayoutPanel1.RowStyles[2].Height = (EnableResizing ? resizingSize.PixelValue : 0f);
            statusPanel.Visible = EnableResizing;
        }
        /// <summary>
        /// Anchored to the top right. With a client right edge of 262 and pixel values of 10, 4 and
        /// 2, the rectangle is x = 262 - 10 - 4 = 248, y = 2, size 10×10.
        /// </summary>
        private RectangleF GetCloseButton()
        {
            DIP edgeDist = (DIP)4;
            DIP top = (DIP)2;

            float x = (ClientRectangle.Right - _buttonSize.PixelValue - edgeDist.PixelValue);
            RectangleF rect = new RectangleF(
                x, top.PixelValue, _buttonSize.PixelValue, _buttonSize.PixelValue);
            return rect;
        }
        /// <summary>
        /// Continuing that example with a gap of 5, the dock-out button sits at x = 248 - 5 - 10 =
        /// 233. With the cross disabled, it keeps the cross's rectangle at 248.
        /// </summary>
        private RectangleF GetDockableButton()
        {
            RectangleF closeBtnRect = GetCloseButton();

            RectangleF dockableRect = closeBtnRect;
            if (EnableCloseButton)
            {
                DIP edgeDist = (DIP)5;
                DIP top = (DIP)2;

                float x = (closeBtnRect.Left - edgeDist.PixelValue - _buttonSize.PixelValue);
                dockableRect = new RectangleF(
                    x, top.PixelValue, _buttonSize.PixelValue, _buttonSize.PixelValue);
            }
            return dockableRect;
        }
        private void status_Paint(object sender, PaintEventArgs e)
        {
            Graphics gfx = e.Graphics;
            RectangleF closeBtn = GetCloseButton();
            RectangleF dockableBtn = GetDockableButton();
            // The highlighted look (gradient fill, black strokes and text) needs both IsSelectable
            // and Active; otherwise strokes and text use the strip's ForeColor over its own
            // background.
            bool isActive = (IsSelectable && Active);

            using (LinearGradientBrush gradBrush = new LinearGradientBrush(
                closePanel.ClientRectangle, Color.FromArgb(255, 255, 251, 239), Color.FromArgb(255, 255, 232, 166), 90))
            {
                using (SolidBrush textBrush = new SolidBrush(isActive ? (Color.Black) : closePanel.ForeColor))
                {
                    using (Pen sPen = new Pen(isActive ? (Color.Black) : closePanel.ForeColor))
                    {
                        if (isActive)
                        {
                            gfx.FillRectangle(gradBrush, closePanel.ClientRectangle);
                        }

                        if (EnableCloseButton)
                        {
                            // The cross is inset one pixel on each side so it stays inside the
                            // hover outline, which uses the full rectangle.
                            RectangleF fillRect = closeBtn;
                            fillRect.Inflate(-1f, -1f);
                            gfx.DrawLine(sPen, fillRect.Left, fillRect.Top, fillRect.Right, fillRect.Bottom);
                            gfx.DrawLine(sPen, fillRect.Right, fillRect.Top, fillRect.Left, fillRect.Bottom);
                            if (_mouseOverCloseButton)
                            {
                                DrawingHelper.DrawRectangle(gfx, sPen, closeBtn);
                            }
                        }

                        if (EnableDockOut)
                        {
                            // Vertical line from the bottom to the top through the button centre;
                            // the ArrowAnchor end cap puts the arrowhead at the top.
                            using (Pen arrowPen = new Pen(isActive ? (Color.Black) : closePanel.ForeColor, 1.5f))
                            {
                                arrowPen.EndCap = LineCap.ArrowAnchor;

                                PointF refCenter = DrawingHelper.GetCenter(dockableBtn);
                                gfx.DrawLine(arrowPen, refCenter.X, dockableBtn.Bottom, refCenter.X, dockableBtn.Top);
                                if (_mouseOverDockableButton)
                                {
                                    DrawingHelper.DrawRectangle(gfx, sPen, dockableBtn);
                                }
                            }
                        }

                        // Text is left-aligned across the whole strip, so a long title can run
                        // under the buttons.
                        if (!string.IsNullOrEmpty(Text))
                        {
                            DrawingHelper.RenderText(gfx, Text, this.Font, textBrush, closePanel.ClientRectangle, ContentAlignment.MiddleLeft);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// An empty title falls back to the default type-based string.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Text))
            {
                return base.ToString();
            }
            return Text;
        }
        /// <summary>
        /// The base handling runs first, so the flag is set only after the first WM_PAINT message
        /// has been processed.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x000F && !_fullyPainted)
            {
                _fullyPainted = true;
            }
        }
        #endregion

        #region ISuspendEvents Member

        /// <summary>
        /// Calls nest; each one needs a matching ResumeEvents before the events fire again.
        /// </summary>
        public void SuspendEvents()
        {
            _suspendEventCount++;
        }
        public void ResumeEvents()
        {
            ResumeEvents(false);
        }
        public void ResumeEvents(bool fireLastEvent)
        {
            ResumeEvents(fireLastEvent, false);
        }
        /// <summary>
        /// resumeImmediately clears all nesting at once. At zero the call returns early, so the
        /// count never goes below zero.
        /// </summary>
        public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
        {
            if (_suspendEventCount == 0)
            {
                return;
            }

            if (resumeImmediately)
            {
                _suspendEventCount = 0;
            }
            else
            {
                _suspendEventCount--;
            }
        }

        #endregion

        /// <summary>
        /// Passes the current bounds back in, marking only the auto-sized axis, so SetBoundsCore
        /// replaces that dimension. Vertical-only mode wins if both flags are set.
        /// </summary>
        private void PerformAutoSize()
        {
            if (AutoSizeOnlyVertically)
            {
                SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.Height);
            }
            else if (AutoSizeOnlyHorizontally)
            {
                SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.Width);
            }
        }
    }
}
