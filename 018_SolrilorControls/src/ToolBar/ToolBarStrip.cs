/*
 * Implements a toolbar that sits either in a ToolBarDockArea or alone inside an owned
 * ToolBarFloatForm, and switches between the two by changing its Parent. Position lives in two
 * places: the live dock line and offset fields, and currentState, a snapshot that Redock and
 * Refloat replay. Two validity flags make that snapshot fill itself from the live layout the first
 * time it is needed. Mouse handlers set the cursor over the grip and raise StartDragging,
 * CheckDragging and EndDragging for whatever drives the drag, and a double-click on the grip
 * toggles floating. A right-click rebuilds a checkable menu of the buttons and labels, and
 * GetDescription and SetDescription save and restore their availability, keyed by Tag string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Solrilor.Interfaces.WinForms.ToolBar;

namespace Solrilor.Controls.ToolBar
{
    public class ToolBarStrip : ToolStripEx, IComparable, IToolBarStrip
    {
        /// <summary>
        /// Index of the line inside the dock area; it is written by DockWith and copied into
        /// currentState.
        /// </summary>
        private int _DockLine;
        /// <summary>
        /// Snapshot replayed by Redock and Refloat. Its float fields count only once
        /// _FloatSizeValid is set, and its dock fields only once _DockLocationValid is set.
        /// </summary>
        internal ToolBarDockState currentState;
        public event EventHandler StartDragging;
        public event EventHandler CheckDragging;
        public event EventHandler EndDragging;
        private AllowedDockLocation _AllowedDockLocation = AllowedDockLocation.All;
        private int _offset;
        private bool _IsInvisibleIfNoItem;
        private bool _FloatSizeValid;
        private bool _DockLocationValid;
        private int _DefaultPosition;
        /// <summary>
        /// Created on the first Float and kept between float sessions; DockWith closes it and drops
        /// the reference.
        /// </summary>
        private ToolBarFloatForm _FloatForm;
        private Dictionary<Object, Boolean> _AvailableComponentList = new Dictionary<object, bool>();
        private ContextMenuStrip _PopupMenu = new ContextMenuStrip();


        /// <summary>
        /// AutoSize stays off, so the strip's size comes from UpdateLayout and from the AutoSize
        /// on/off toggles elsewhere in this class. The item handlers keep visibility in step with
        /// the item count.
        /// </summary>
        public ToolBarStrip()
        {
            this.AutoSize = false;
            this.ItemRemoved += new ToolStripItemEventHandler(this.ToolBarStrip_ItemRemoved);
            this.ItemAdded += new ToolStripItemEventHandler(this.ToolBarStrip_ItemAdded);
        }

        private void ToolBarStrip_ItemAdded(object sender, ToolStripItemEventArgs e)
        {
            CheckVisibility();
        }

        private void ToolBarStrip_ItemRemoved(object sender, ToolStripItemEventArgs e)
        {
            CheckVisibility();
        }

        #region Properties
        /// <summary>
        /// Visibility follows the item count alone: each add or remove hides the strip when no
        /// items are left and shows it otherwise, overriding an earlier Visible = false.
        /// </summary>
        private void CheckVisibility()
        {
            if (Items.Count == 0)
            {
                this.Visible = false;
            }
            else
            {
                this.Visible = true;
            }
        }

        /// <summary>
        /// Setting it re-applies the item-count visibility rule right away.
        /// </summary>
        public bool IsInvisibleIfNoItem
        {
            get
            {
                return _IsInvisibleIfNoItem;
            }
            set
            {
                _IsInvisibleIfNoItem = value;
                this.CheckVisibility();
            }
        }

        /// <summary>
        /// Sort key for CompareTo; it is also saved as OrderNumber in GetDescription.
        /// </summary>
        public int DefaultPosition
        {
            get
            {
                return _DefaultPosition;
            }
            set
            {
                _DefaultPosition = value;
            }
        }

        public ContextMenuStrip PopupMenu
        {
            get
            {
                return _PopupMenu;
            }
            set
            {
                _PopupMenu = value;
            }
        }

        #region PopupMenu
        /// <summary>
        /// Rebuilds the menu from scratch, one checkable entry for each button or label; other item
        /// kinds get no entry. The Tag is copied so a click can find the source item again through
        /// SearchToolStripButton. Checked starts as the item's Available value, and CheckOnClick
        /// makes the click flip it before Click is raised.
        /// </summary>
        public void InitializePopupMenu()
        {
            _AvailableComponentList.Clear();
            _PopupMenu.Items.Clear();


            foreach (Object o in Items)
            {
                _AvailableComponentList.Add(o, true);
            }

            foreach (Object o in Items)
            {
                if (o is ToolStripButton)
                {
                    ToolStripButton tsb = (ToolStripButton)o;
                    ToolStripMenuItem tmItem = new ToolStripMenuItem(tsb.Text);
                    tmItem.Tag = tsb.Tag;
                    tmItem.Checked = tsb.Available;
                    tmItem.CheckOnClick = true;
                    tmItem.Checked = tsb.Available;
                    _PopupMenu.Items.Add(tmItem);
                    tmItem.Click += new EventHandler(Item_OnMouseClick);
                }
                else
                {
                    if (o is ToolStripLabel)
                    {
                        ToolStripLabel toolStripLabel = (ToolStripLabel)o;
                        ToolStripMenuItem tmItem = new ToolStripMenuItem(toolStripLabel.Text);
                        tmItem.Tag = toolStripLabel.Tag;
                        tmItem.Checked = toolStripLabel.Available;
                        tmItem.CheckOnClick = true;
                        tmItem.Checked = toolStripLabel.Available;
                        _PopupMenu.Items.Add(tmItem);
                        tmItem.Click += new EventHandler(Item_OnMouseClick);
                    }
                }
            }
        }

        /// <summary>
        /// Re-checks each entry by matching its Text against the strip's items. The first item with
        /// that text decides, and entries whose text matches nothing end unchecked.
        /// </summary>
        private void SetPopupItemsState()
        {
            InitializePopupMenu();

            foreach (Object o in _PopupMenu.Items)
            {
                if (o is ToolStripMenuItem)
                {
                    ToolStripMenuItem tsmi = (ToolStripMenuItem)o;
                    tsmi.Checked = ToolBarStripItemAvailable(tsmi.Text);
                }
            }
        }

        /// <summary>
        /// Returns Available of the first button or label whose Text equals the given text, or
        /// false when none does.
        /// </summary>
        private bool ToolBarStripItemAvailable(string text)
        {
            foreach (Object o in Items)
            {
                if (o is ToolStripButton)
                {
                    ToolStripButton tsb = (ToolStripButton)o;
                    if (tsb.Text.Equals(text))
                    {
                        if (tsb.Available)
                        {
                            return true;
                        }

                        return false;
                    }
                }
                else
                {
                    if (o is ToolStripLabel)
                    {
                        ToolStripLabel tsl = (ToolStripLabel)o;
                        if (tsl.Text.Equals(text))
                        {
                            if (tsl.Available)
                            {
                                return true;
                            }

                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checked already holds the new state when this runs, so it maps straight onto Available.
        /// A null Tag finds nothing and changes nothing, and a Tag that is not a string fails the
        /// cast. Setting AutoSize on and then off again makes the strip take its preferred size for
        /// the changed item set once and then keeps sizing manual.
        /// </summary>
        private void Item_OnMouseClick(Object sender, EventArgs e)
        {
            ToolStripMenuItem temp = sender as ToolStripMenuItem;

            if (temp != null)
            {
                Object obj = SearchToolStripButton((String)temp.Tag);

                if (obj != null)
                {
                    if (obj is ToolStripButton)
                    {
                        ToolStripButton tempToolStripButton = (ToolStripButton)obj;
                        if (!temp.Checked)
                        {
                            tempToolStripButton.Available = false;
                            this.AutoSize = true;
                            this.AutoSize = false;
                        }
                        else
                        {
                            tempToolStripButton.Available = true;
                            this.AutoSize = true;
                            this.AutoSize = false;
                        }
                    }
                    else
                    {
                        if (obj is ToolStripLabel)
                        {
                            ToolStripLabel toolStripLabel = (ToolStripLabel)obj;
                            if (!temp.Checked)
                            {
                                toolStripLabel.Available = false;
                                this.AutoSize = true;
                                this.AutoSize = false;
                            }
                            else
                            {
                                toolStripLabel.Available = true;
                                this.AutoSize = true;
                                this.AutoSize = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares with TagName.Equals(Tag), so only a string Tag with the same characters
        /// matches; the first match wins.
        /// </summary>
        private Object SearchToolStripButton(String TagName)
        {
            if (TagName == null)
            {
                return null;
            }

            foreach (Object o in Items)
            {
                if (o is ToolStripButton)
                {
                    ToolStripButton temp = (ToolStripButton)o;
                    if (TagName.Equals(temp.Tag))
                    {
                        return temp;
                    }
                }
                else
                {
                    if (o is ToolStripLabel)
                    {
                        ToolStripLabel  toolStripLabel= (ToolStripLabel)o;
                        if (TagName.Equals(toolStripLabel.Tag))
                        {
                            return toolStripLabel;
                        }
                    }
                }
            }

            return null;
        }
 #endregion

        #endregion
        #region General Methods
        protected override void Dispose(bool disposing)
        {
            this.ItemRemoved -= new ToolStripItemEventHandler(this.ToolBarStrip_ItemRemoved);
            this.ItemAdded -= new ToolStripItemEventHandler(this.ToolBarStrip_ItemAdded);
            base.Dispose(disposing);

            // The float form is disposed after base disposal; it belongs to this strip. The field
            // is cleared first, since disposing the float form disposes this strip again.
            if (_FloatForm != null)
            {
                ToolBarFloatForm floatForm = this._FloatForm;
                this._FloatForm = null;
                floatForm.Dispose();
            }
        }

        /// <summary>
        /// True only while the float form is the actual parent; a float form that exists but does
        /// not hold the strip gives false.
        /// </summary>
        public bool IsFloating()
        {
            return ((this.Parent != null) && (this.Parent == _FloatForm));
        }

        #endregion
        #region Actions

        /// <summary>
        /// The area picks the line from the point. The offset is X for a horizontal area and Y for
        /// a vertical one; for example, (120, 8) in a horizontal area gives offset 120.
        /// </summary>
        public void DockWith(ToolBarDockArea area, Point location)
        {
            int dockLine = area.FindDockLine(this, location);
            int offset = area.IsHorizontal ? location.X : location.Y;
            DockWith(area, dockLine, offset);
        }

        /// <summary>
        /// Line and offset are stored before the parent changes, because reassigning Parent runs
        /// OnParentChanged and UpdateLayout right away. Setting Parent to the same area would not
        /// fire that, so the area is asked to recalculate directly. The floating state is read
        /// before reparenting, since afterwards IsFloating is already false and the float form
        /// could not be told apart.
        /// </summary>
        public void DockWith(AbstractToolBarDockArea area, int dockLine, int offset)
        {
            bool floating = this.IsFloating();
            this._DockLine = dockLine;
            this._offset = offset;
            if (area == this.Parent)
            {
                area.RecalculateLayout();
            }
            else
            {
                this.Parent = area;
            }

            if ((floating && (this._FloatForm != null)))
            {
                this._FloatForm.Close();
                this._FloatForm = null;
            }
        }

        public void RecalculateLayout(ToolBarDockArea area)
        {
            area.RecalculateLayout();
        }

        /// <summary>
        /// The float form is created only once and is owned by the top-level form when there is
        /// one. The bounds come from the snapshot and are clamped so that part of the window stays
        /// in the screen's working area: a 40-pixel band from the top, 80 pixels at the left and 60
        /// at the right. Example: working area 0..1920 by 0..1040, location (-500, 1030), size
        /// 200x60; top 1030 + 40 exceeds 1040, so top becomes 1000; the right edge is -300, and
        /// -380 is left of 0, so left becomes 0 - 200 + 80 = -120.
        /// </summary>
        public void Float(Point location)
        {
            if (!this.IsFloating() && (this._FloatForm == null))
            {
                this._FloatForm = new ToolBarFloatForm(this);

                Form topLevelForm = TopLevelControl as Form;
                if (topLevelForm != null)
                {
                    topLevelForm.AddOwnedForm(this._FloatForm);
                }
            }

            // Fills the float snapshot if it was never set, so FloatSize is valid before it is
            // used for the bounds.
            this.CheckValidFloatLayout();
            var rect = new Rectangle(location, this.currentState.FloatSize);
            Rectangle workingArea = Screen.GetWorkingArea(rect);
            int top = rect.Top;
            int left = rect.Left;

            if (top < workingArea.Top)
            {
                top = workingArea.Top;
            }

            if ((top + 40) > workingArea.Bottom)
            {
                top = workingArea.Bottom - 40;
            }

            if (((rect.Right - 80) < workingArea.Left))
            {
                left = workingArea.Left - rect.Width + 80;
            }

            if ((left + 60) > workingArea.Right)
            {
                left = workingArea.Right - 60;
            }

            rect.Location = new Point(left, top);
            this._FloatForm.Bounds = rect;
            this._FloatForm.Visible = true;
            // The parent changes last, so that UpdateLayout sizes the strip from float form bounds
            // that are already final.
            this.Parent = this._FloatForm;
        }

        /// <summary>
        /// Replays the saved dock area, line and offset; the snapshot must hold a dock area for
        /// this to work.
        /// </summary>
        public void Redock()
        {
            this.DockWith(this.currentState.DockArea, this.currentState.DockLine, this.currentState.DockOffset);
        }

        public void Refloat()
        {
            this.CheckValidFloatLayout();
            this.Float(this.currentState.FloatLocation);
        }

        /// <summary>
        /// Both snapshots are made valid before switching, so the return trip has a place to go
        /// whichever way the toggle goes.
        /// </summary>
        public void ToggleFloat()
        {
            this.CheckValidDockLayout();
            this.CheckValidFloatLayout();
            if (this.IsFloating())
            {
                this.Redock();
            }
            else
            {
                this.Refloat();
            }
        }
        #endregion
        #region Public Methods
        [Localizable(true)]
        public int DockLine
        {
            get
            {
                return this._DockLine;
            }
            set
            {
                this._DockLine = value;
            }
        }

        [Localizable(true)]
        public int Offset
        {
            get
            {
                return this._offset;
            }
            set
            {
                this._offset = value;
            }
        }

        public AllowedDockLocation AllowedDockLocation
        {
            get
            {
                return this._AllowedDockLocation;
            }
            set
            {
                this._AllowedDockLocation = value;
            }
        }

        #endregion
        #region ToolBarStrip state

        /// <summary>
        /// Reading brings the snapshot up to date from the live layout first. Writing replays the
        /// given state: floating states go through Refloat, all others through Redock.
        /// </summary>
        public ToolBarDockState CurrentState
        {
            get
            {
                this.CheckValidDockLayout();
                this.CheckValidFloatLayout();
                this.UpdateCurrentState();
                return this.currentState;
            }
            set
            {
                this.currentState = value;

                if (this.currentState.IsFloating)
                {
                    // Marked valid before Refloat so it floats at the restored location and size
                    // instead of recomputing them from the current layout.
                    this._FloatSizeValid = true;
                    this.Refloat();
                }

                else
                {
                    this.Redock();
                }
            }
        }

        /// <summary>
        /// The floating branch records the float form's location and size. The docked branch
        /// records the parent as a ToolBarDockArea, which is null when the parent is any other
        /// control.
        /// </summary>
        internal void UpdateCurrentState()
        {
            if (this.IsFloating())
            {
                this.currentState.IsFloating = true;
                this.currentState.FloatLocation = this._FloatForm.Location;
                this.currentState.FloatSize = this._FloatForm.Size;
                this._FloatSizeValid = true;
                return;
            }

            this.currentState.IsFloating = false;
            this.currentState.DockArea = this.Parent as ToolBarDockArea;
            this.currentState.DockLine = this.DockLine;
            this.currentState.DockOffset = this.Offset;
            this._DockLocationValid = true;
        }

        /// <summary>
        /// Computed only while the flag is clear; after that, only UpdateCurrentState and the
        /// CurrentState setter change the float values. Parent must be set, since the location is
        /// converted through it. The 4 and 17 pixels added here match the (2, 15) position and the
        /// size minus (4, 17) in UpdateLayout, so a preferred size of 200x25 gives a 204x42 form
        /// that holds a 200x25 strip.
        /// </summary>
        private void CheckValidFloatLayout()
        {
            if (!this._FloatSizeValid)
            {
                this.currentState.FloatLocation = this.Parent.PointToScreen(this.Location);
                Size sz = this.PreferredSize;
                this.currentState.FloatSize = new Size((sz.Width + 4), (sz.Height + 17));
                this._FloatSizeValid = true;
            }
        }

        /// <summary>
        /// Stays invalid while the parent is not a dock area, so a later call tries again.
        /// </summary>
        private void CheckValidDockLayout()
        {
            if (!this._DockLocationValid)
            {
                ToolBarDockArea area = this.Parent as ToolBarDockArea;
                if (area != null)
                {
                    this.currentState.DockArea = area;
                    this.currentState.DockLine = this._DockLine;
                    this.currentState.DockOffset = this._offset;
                    this._DockLocationValid = true;
                }
            }
        }

        /// <summary>
        /// Inside the float form, the grip is hidden and the items wrap. In a dock area, the
        /// stacking direction follows the area and the size is set to PreferredSize because
        /// AutoSize is off. Any other parent leaves the layout as it is.
        /// </summary>
        internal void UpdateLayout()
        {
            if (this.IsFloating())
            {
                GripStyle = ToolStripGripStyle.Hidden;
                LayoutStyle = ToolStripLayoutStyle.Flow;
                Location = new Point(2, 15);
                Size = new Size((_FloatForm.Width - 4), (_FloatForm.Height - 17));
            }
            else
            {
                ToolBarDockArea dockArea = this.Parent as ToolBarDockArea;
                if (dockArea != null)
                {
                    Dock = DockStyle.None;
                    DockPadding.All = 0;
                    Margin = new Padding(0);
                    GripStyle = ToolStripGripStyle.Visible;
                    if (dockArea.IsHorizontal)
                    {
                        LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                    }
                    else
                    {
                        LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                    }

                    Size = PreferredSize;
                }
            }
        }

        /// <summary>
        /// Each reparent done by DockWith or Float ends here, so the layout always matches the new
        /// host.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            this.UpdateLayout();
        }

        #endregion
        #region Style Allowance

        /// <summary>
        /// None, the floating case, is always allowed and Fill never is. A side is allowed when all
        /// bits of its AllowedDockLocation value are set in the property.
        /// </summary>
        internal bool IsAllowed(DockStyle dock)
        {
            switch (dock)
            {
                case DockStyle.None:
                    return true;

                case DockStyle.Left:
                    return ((AllowedDockLocation & AllowedDockLocation.Left) == AllowedDockLocation.Left);

                case DockStyle.Top:
                    return ((AllowedDockLocation & AllowedDockLocation.Top) == AllowedDockLocation.Top);

                case DockStyle.Right:
                    return ((AllowedDockLocation & AllowedDockLocation.Right) == AllowedDockLocation.Right);

                case DockStyle.Bottom:
                    return ((AllowedDockLocation & AllowedDockLocation.Bottom) == AllowedDockLocation.Bottom);

                case DockStyle.Fill:
                    return false;
            }

            return false;
        }

        #endregion
        #region Events
        internal void OnStartDragging()
        {
            if (StartDragging != null)
            {
                StartDragging(this, EventArgs.Empty);
            }
        }

        
        /// <summary>
        /// Raised on every mouse move over the strip, on the grip or not, so listeners decide
        /// whether a drag is in progress.
        /// </summary>
        private void OnCheckDragging()
        {
            if (CheckDragging != null)
            {
                CheckDragging(this, EventArgs.Empty);
            }
        }

        private void OnEndDragging()
        {
            if (EndDragging != null)
            {
                EndDragging(this, EventArgs.Empty);
            }
        }
        #endregion
        #region UI Overridings

        /// <summary>
        /// When floating, the float form is shown or hidden along with the strip. When docked, the
        /// area lays out its strips again.
        /// </summary>
        protected override void SetVisibleCore(bool visible)
        {
            base.SetVisibleCore(visible);
            if (IsFloating())
            {
                _FloatForm.Visible = visible;
            }
            else
            {
                ToolBarDockArea parent = Parent as ToolBarDockArea;
                if (parent != null)
                {
                    parent.RecalculateLayout();
                }
            }
        }
        #endregion
        #region Mouse event

        /// <summary>
        /// SizeAll over the grip signals that a docked strip can be dragged; a floating strip
        /// always gets the default cursor.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if (!IsFloating())
            {
                if (GripRectangle.Contains(this.PointToClient(Control.MousePosition)))
                {
                    Cursor = Cursors.SizeAll;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Both snapshots are filled before any drag can start, so the strip can return to them
        /// later. Only a single left click on the grip of a docked strip starts a drag; a
        /// double-click's second press has Clicks equal to 2 and does not.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);

            this.CheckValidDockLayout();
            this.CheckValidFloatLayout();

            if (!this.IsFloating())
            {
                if (GripRectangle.Contains(new Point(mea.X, mea.Y)))
                {
                    if (mea.Button.Equals(MouseButtons.Left) && mea.Clicks == 1)
                    {
                        OnStartDragging();
                    }
                }
            }
        }

       
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);

            if (!this.IsFloating())
            {
                if (GripRectangle.Contains(new Point(mea.X, mea.Y)))
                {
                    this.Cursor = Cursors.SizeAll;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                this.Cursor = Cursors.Default;
            }

            OnCheckDragging();         
        }

        /// <summary>
        /// Every button release frees capture and raises EndDragging; a right-click also rebuilds
        /// the menu state and shows the menu at the pointer.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);

            if (mea.Button.Equals(MouseButtons.Right))
            {
                this.SetPopupItemsState();
                this._PopupMenu.Show(this, new Point(mea.X, mea.Y));
            }

            this.Capture = false;
            this.OnEndDragging();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs mea)
        {
            base.OnMouseDoubleClick(mea);

            if (GripRectangle.Contains(new Point(mea.X, mea.Y)))
            {
                this.ToggleFloat();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Cursor = Cursors.Default;
        }
        #endregion

        #region events overriding
        /// <summary>
        /// In design mode, dragging the strip in the designer updates the offset from Left or Top,
        /// depending on the area's orientation.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            if (this.DesignMode)
            {
                ToolBarDockArea parent = this.Parent as ToolBarDockArea;
                if (parent != null)
                {
                    this._offset = parent.IsHorizontal ? this.Left : this.Top;
                }
            }
        }
        #endregion

        /// <summary>
        /// Orders strips by DefaultPosition, with equal positions comparing as 0. Any other object,
        /// null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            ToolBarStrip other = obj as ToolBarStrip;
            if (other != null)
            {
                if (DefaultPosition < other.DefaultPosition)
                {
                    return -1;
                }

                if (DefaultPosition > other.DefaultPosition)
                {
                    return 1;
                }

                return 0;
            }

            throw new ArgumentException("This is not a ToolBarStrip object!");
        }

        #region Memento write and read
        /// <summary>
        /// Records Available and, for buttons, Checked, keyed by Tag cast to string, so a Tag of
        /// another type fails the cast. The strip's own Visible, DefaultPosition and Name complete
        /// the description.
        /// </summary>
        public ToolbarDescription GetDescription()
        {
            ToolbarDescription tempToolbarDescription = new ToolbarDescription();
            foreach (Object o in Items)
            {
                if (o is ToolStripButton)
                {
                    ToolStripButton tsb = (ToolStripButton)o;
                    ButtonDescription btDescriprion = new ButtonDescription();
                    btDescriprion.IsAvailable = tsb.Available;
                    btDescriprion.IsChecked = tsb.Checked;
                    btDescriprion.TagName = (String)tsb.Tag;
                    tempToolbarDescription.buttonDescriptions.Add(btDescriprion);
                }
                else
                {
                    if (o is ToolStripLabel)
                    {
                        ToolStripLabel tsLabel = (ToolStripLabel)o;
                        LabelDescription lbDescription = new LabelDescription();
                        lbDescription.IsAvailable = tsLabel.Available;
                        lbDescription.TagName = (String)tsLabel.Tag;
                        tempToolbarDescription.labelDescriptions.Add(lbDescription);
                    }
                }
            }

            tempToolbarDescription.IsAvailable = this.Visible;
            tempToolbarDescription.OrderNumber = this.DefaultPosition;
            tempToolbarDescription.name = this.Name;

            return tempToolbarDescription;
        }

        /// <summary>
        /// Tags that no longer match an item are skipped. The casts require a tag to name an item
        /// of the same kind as its description. Visible is applied last and is not changed by the
        /// Available updates, which do not add or remove items.
        /// </summary>
        public void SetDescription(ToolbarDescription description)
        {
            foreach (ButtonDescription o in description.buttonDescriptions)
            {
                ToolStripButton CurrentButton = (ToolStripButton)GetComponent(o.TagName);

                if (CurrentButton != null)
                {
                    CurrentButton.Available = o.IsAvailable;
                }
            }
            foreach (LabelDescription o in description.labelDescriptions)
            {
                ToolStripLabel CurrentLabel = (ToolStripLabel)GetComponent(o.TagName);

                if (CurrentLabel != null)
                {
                    CurrentLabel.Available = o.IsAvailable;
                }
            }

            this.Visible = description.IsAvailable;
        }

        /// <summary>
        /// A button with the tag takes precedence over a label. An unknown tag changes no item, but
        /// the strip is still resized.
        /// </summary>
        public void SetItemVisible(String TagName, bool visible)
        {
            ToolStripButton tsb = GetComponent(TagName) as ToolStripButton;
            ToolStripLabel toolStripLabel = GetComponent(TagName) as ToolStripLabel;

            if (tsb != null)
            {
                tsb.Available = visible;
            }
            else
            {
                if (toolStripLabel != null)
                {
                    toolStripLabel.Available = visible;
                }
            }

            this.AutoSize = true;
            this.AutoSize = false;
        }

        /// <summary>
        /// Returns null when no button or label carries the tag, so callers can tell a missing item
        /// from a hidden one.
        /// </summary>
        public bool? ItemVisible(String TagName)
        {
            ToolStripButton tsb = GetComponent(TagName) as ToolStripButton;
            if (tsb != null)
            {
                return tsb.Available;
            }

            ToolStripLabel toolStripLabel = GetComponent(TagName) as ToolStripLabel;

            if (toolStripLabel != null)
            {
                return toolStripLabel.Available;
            }
            return null;
        }

        /// <summary>
        /// Only a non-null Tag equal to TagName matches, so a null TagName finds nothing. The first
        /// match is returned, and a Tag that is not a string fails the cast.
        /// </summary>
        public Object GetComponent(String TagName)
        {
            foreach (Object o in this.Items)
            {
                if (o is ToolStripButton)
                {
                    ToolStripButton tsb = (ToolStripButton)o;
                    if (tsb.Tag != null && ((String)tsb.Tag == TagName))
                    {
                        return tsb;
                    }
                }
                else
                {
                    if (o is ToolStripLabel)
                    {
                        ToolStripLabel toolStripLabel = (ToolStripLabel)o;
                        if (toolStripLabel.Tag != null && ((String)toolStripLabel.Tag == TagName))
                        {
                            return toolStripLabel;
                        }
                    }
                }
            }

            return null;
        }
        #endregion

        #region IToolBarStrip Members

        public Control Itself
        {
            get { return this; }
        }

        /// <summary>
        /// The explicit interface members forward to the inherited control properties.
        /// </summary>
        string IToolBarStrip.Name
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        ToolStripLayoutStyle IToolBarStrip.LayoutStyle
        {
            get
            {
                return LayoutStyle;
            }
            set
            {
                LayoutStyle = value;
            }
        }

        object IToolBarStrip.Tag
        {
            get
            {
                return this.Tag;
            }
            set
            {
                Tag = value;
            }
        }

        bool IToolBarStrip.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }

        #endregion
    }
}
