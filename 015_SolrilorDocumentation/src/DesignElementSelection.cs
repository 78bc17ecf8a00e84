/*
 * Runs a tabbed panel around a PaperView: a property grid for the selected element or page, a page
 * list that can be reordered by drag and drop, and a list of the objects on the active page, plus
 * a toolbox whose buttons pass element types to DesignPanel.CreateElement. Setting the PaperView
 * property wires everything up. It subscribes to the view and to its ElementSelection service,
 * fetches the ElementInfoContainer and fills the page list. The selection events then keep the
 * grid and the object list current. Page commands act on PaperView through indexes taken from the
 * page list, whose order follows PaperView.PaperControls, so most handlers need PaperView to be
 * set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Documentation.PropertyWrappers;

using Oli.Controls;

namespace Solrilor.Documentation
{
    public partial class DesignElementSelection: UserControl
    {
        #region Private Fields and Constructor
        /// <summary>
        /// Backing list for lbPageObjects. Because it is bound as DataSource, clearing and
        /// refilling it in UpdatePageObjectList updates the list box directly.
        /// </summary>
        private BindingList<PaperObjectItem> _paperObjectItems;
		/// <summary>
		/// holds the active element
		/// </summary>
		private ElementSelection	_selection;

		/// <summary>
		/// stores the informations about the elements
		/// </summary>
		private ElementInfoContainer _infoContainer;

        /// <summary>
        /// Current view. It changes only through the PaperView property, which moves the event
        /// subscriptions and disposes the outgoing instance.
        /// </summary>
        private PaperView _paperView;
        /// <summary>
        /// The page list shows PaperItem.DisplayText and the object list shows
        /// PaperObjectItem.DisplayText. The two DesignPanel handlers attached at the end are
        /// detached again in Dispose.
        /// </summary>
        public DesignElementSelection()
        {
            this.InitializeComponent();
            InitializeToolbox();
            ddlbPages.DisplayMember = "DisplayText";
            ddlbPages.ContextMenuStrip = contextMenuStripPageList;

            _paperObjectItems = new BindingList<PaperObjectItem>();
            lbPageObjects.DisplayMember = "DisplayText";
            lbPageObjects.DataSource = _paperObjectItems;
            lbPageObjects.ContextMenuStrip = contextMenuStripObjectList;

            // subscribe to events
            DesignPanel.AddingElement += new EventHandler(DesignPanel_AddingElement);
            DesignPanel.AddingElementStopped += new EventHandler(DesignPanel_AddingElementStopped);
        }

        /// <summary>
        /// Detaches the DesignPanel handlers before disposing the designer components. Both steps
        /// run only when disposing is true and components is set, which InitializeComponent always
        /// does.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    DesignPanel.AddingElement -= DesignPanel_AddingElement;
                    DesignPanel.AddingElementStopped -= DesignPanel_AddingElementStopped;
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Private Fields and Constructor
        #region Private Methods

        private void DesignPanel_AddingElement(object sender, EventArgs e)
        {
        }

        private void DesignPanel_AddingElementStopped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only the property grid follows design mode. It is disabled when no view is attached or
        /// the view is not in design mode, so element and page properties can't be edited there.
        /// </summary>
        private void InitializeButtons()
        {
            bool designMode = IsDesignMode;
            pgElement.Enabled = designMode;
        }

        private void InitializeCheckboxes(PaperView paperView)
        {
        }

        /// <summary>
        /// One button per element a page takes; a click arms DesignPanel, and the next click on a
        /// page places the element there.
        /// </summary>
        private void InitializeToolbox()
        {
            // Flow layout lets the fifteen text-only buttons (image argument null) wrap onto
            // several rows when the panel is narrow.
            ToolStrip toolbox = new ToolStrip();
            toolbox.Dock = DockStyle.Top;
            toolbox.LayoutStyle = ToolStripLayoutStyle.Flow;
            toolbox.Items.Add(ResDocPlugin.YTDisplay, null, tsbWaveformDisplay_Click);
            toolbox.Items.Add(ResDocPlugin.FFTDisplay, null, tsbFFTWaveformDisplay_Click);
            toolbox.Items.Add(ResDocPlugin.ZoomDisplay, null, tsbZoomDisplay_Click);
            toolbox.Items.Add(ResDocPlugin.XYDisplay, null, tsbXYDisplay_Click);
            toolbox.Items.Add(ResDocPlugin.MarkerDisplay, null, tsbMarkerDisplay_Click);
            toolbox.Items.Add(ResDocPlugin.ScalarA, null, tsbScalarA_Click);
            toolbox.Items.Add(ResDocPlugin.ScalarB, null, tsbScalarB_Click);
            toolbox.Items.Add(ResDocPlugin.Harmonics, null, tsbHarmonic_Click);
            toolbox.Items.Add(ResDocPlugin.Text, null, tsbTextElement_Click);
            toolbox.Items.Add(ResDocPlugin.Image, null, btImage_Click);
            toolbox.Items.Add(ResDocPlugin.Line, null, tsbLine_Click);
            toolbox.Items.Add(ResDocPlugin.Rectangle, null, tsbRect_Click);
            toolbox.Items.Add(ResDocPlugin.Template, null, tsbPageTemplate_Click);
            toolbox.Items.Add(ResDocPlugin.RecordingLogs, null, btRecLogs_Click);
            toolbox.Items.Add(ResDocPlugin.Attributes, null, btAttribute_Click);
            Controls.Add(toolbox);
        }

        /// <summary>
        /// Rebuilds the page list from scratch, so list index i always wraps
        /// PaperView.PaperControls[i]. The insert, paste and delete code relies on that match when
        /// it uses SelectedIndex as a position in the view.
        /// </summary>
        private void UpdateDragDropList()
        {
            ddlbPages.Items.Clear();
            for (int i = 0; i < PaperView.PaperControls.Count; i++)
            {
                PaperItem item = new PaperItem(PaperView.PaperControls[i]);
                ddlbPages.Items.Add(item);
            }
        }

        #endregion Private Methods

        #region Public Properties and Methods
        /// <summary>
        /// False while no view is attached, which leaves the property grid disabled until a view is
        /// set.
        /// </summary>
        public bool IsDesignMode
        {
            get
            {
                if (_paperView == null)
                {
                    return false;
                }

                return _paperView.IsDesign;
            }

            private set
            {
                _paperView.IsDesign = value;
            }
        }

        public PaperView PaperView
        {
            get 
            {
                return _paperView;
            }

            set
            {
                // Every handler is detached from the outgoing view and its selection service
                // first, so the old objects no longer call into this control. A delegate built
                // with new compares equal to the one added earlier, so -= removes it.
                if (_paperView != null)
                {
					_paperView.ElementRemoved -= new EventHandler(paperView1_ElementRemoved);
					_paperView.DesignModeChanged -= new EventHandler(_paperView_DesignModeChanged);
                    _paperView.NumberOfPagesChanged -= new EventHandler(_paperView_NumberOfPagesChanged);

					_selection = (ElementSelection)_paperView.ServiceLocator.GetService(typeof(ElementSelection));
					_selection.ElementPropertyChanged -= new EventHandler(_selection_ElementPropertyChanged);
					_selection.ActiveElementChanged -= new EventHandler<SelectionEventArgs>(selection_ActiveElementChanged);
                    _selection.ActivePaperChanged -= new EventHandler(_selection_ActivePaperChanged);

                    _selection.SelectionLocationChanged -= new EventHandler(_selection_SelectionLocationChanged);
                    _selection.SelectionSizeChanged -= new EventHandler(_selection_SelectionSizeChanged);
                    // The panel owns the outgoing view: replacing or clearing PaperView disposes
                    // the old one. Assigning the same instance again keeps it undisposed.
                    if (!ReferenceEquals(_paperView, value))
                        _paperView.Dispose();
                    _paperView = null;
                }

                _paperView = value;

                if (_paperView != null)
                {
					_paperView.ElementRemoved += new EventHandler(paperView1_ElementRemoved);
					_paperView.DesignModeChanged += new EventHandler(_paperView_DesignModeChanged);
					_paperView.NumberOfPagesChanged += new EventHandler(_paperView_NumberOfPagesChanged);

					// The selection and info services belong to each view, so both are fetched
					// again from the new view's ServiceLocator. UpdatePropertyGrid,
					// UpdatePageObjectList and the change handlers read these fields.
					_selection = (ElementSelection)_paperView.ServiceLocator.GetService(typeof(ElementSelection));
					_selection.ElementPropertyChanged += new EventHandler(_selection_ElementPropertyChanged);
					_selection.ActiveElementChanged += new EventHandler<SelectionEventArgs>(selection_ActiveElementChanged);
                    _selection.ActivePaperChanged += new EventHandler(_selection_ActivePaperChanged);

                    _selection.SelectionLocationChanged += new EventHandler(_selection_SelectionLocationChanged);
                    _selection.SelectionSizeChanged += new EventHandler(_selection_SelectionSizeChanged);

                    _infoContainer = (ElementInfoContainer)_paperView.ServiceLocator.GetService(typeof(ElementInfoContainer));

                    // Enable state and the page list are set up last, after the services they read
                    // are in place.
                    InitializeCheckboxes(_paperView);
                    InitializeButtons();
                    
                    UpdateDragDropList();
                }
            }
        }

		/// <summary>
		/// Clears the grid's object so it no longer points at the removed item. Removing a page
		/// template element also invalidates all papers. The object list for the active paper is
		/// then rebuilt.
		/// </summary>
		private void paperView1_ElementRemoved(object sender, EventArgs e)
		{
			if (pgElement.SelectedObject != null)
			{
                pgElement.SelectedObject = null;
			}

            if (sender is ResizableSelection)
            {
                ResizableSelection selectionBox = (ResizableSelection)sender;
                if (selectionBox.ChildControl is PageTemplateElement)
                {
                    PaperView.InvalidatePapers();
                }
            }

            UpdatePageObjectList();
		}

		/// <summary>
		/// Another element became active, so the grid target is rebuilt and the object list buttons
		/// are updated.
		/// </summary>
		private void selection_ActiveElementChanged(object sender, SelectionEventArgs e)
		{
			UpdatePropertyGrid();

            EnableObjectListBoxControls();
        }

        /// <summary>
        /// A new active paper shows different objects. The list is rebuilt before the buttons are
        /// updated, so they follow the fresh list's selection.
        /// </summary>
        private void _selection_ActivePaperChanged(object sender, EventArgs e)
        {
            UpdatePropertyGrid();
            UpdatePageObjectList();

            EnableObjectListBoxControls();
        }

        /// <summary>
        /// Moves and resizes keep the same target, so UpdatePropertyGrid keeps the current wrapper
        /// and only refreshes the grid's values.
        /// </summary>
        private void _selection_SelectionLocationChanged(object sender, EventArgs e)
        {
            UpdatePropertyGrid();
        }

        private void _selection_SelectionSizeChanged(object sender, EventArgs e)
        {
            UpdatePropertyGrid();
        }

        /// <summary>
        /// A property edit refreshes the grid first. All papers are then refreshed for any page
        /// template edit, or for a waveform display whose info has SplitTime set. The object list
        /// is rebuilt last in every case.
        /// </summary>
        private void _selection_ElementPropertyChanged(object sender, EventArgs e)
        {
            pgElement.Refresh();

            if (sender is ResizableSelection)
            {
                ResizableSelection selectionBox = (ResizableSelection)sender;
                if (selectionBox.ChildControl is PageTemplateElement)
                {
                    PaperView.RefreshPapers();
                }
                else if (selectionBox.ChildControl is WaveformDisplay)
                {
                    WaveformDisplay wfd = (WaveformDisplay)selectionBox.ChildControl;
                    // GetWaveformDisplayInfo may return null here; UpdatePropertyGrid
                    // checks the same call for null.
                    WaveformDisplayInfo info = _infoContainer.GetWaveformDisplayInfo(wfd);
                    if (info != null && info.SplitTime)
                    {
                        PaperView.RefreshPapers();
                    }
                }
            }

            UpdatePageObjectList();
        }

        /// <summary>
        /// The list is cleared first, so without an active paper it stays empty and the label keeps
        /// its previous text. Each ResizableItem of the paper's ContentPanel gives one entry, in
        /// the panel's order.
        /// </summary>
        private void UpdatePageObjectList()
        {
            PaperControl paper = _selection.ActivePaper;

            _paperObjectItems.Clear();
            if (paper == null)
                return;

            foreach (ResizableSelection selection in paper.ContentPanel.ResizableItems)
            {
                PaperObjectItem item = new PaperObjectItem(paper.ContentPanel, _infoContainer, selection);
                _paperObjectItems.Add(item);
            }

            labelPageObjects.Text = paper.PageName;
        }

        /// <summary>
        /// Points the grid at a wrapper for the current target. Each branch keeps the existing
        /// wrapper when it already has the matching type and wraps the same item, so repeated calls
        /// only refresh the shown values. A new wrapper is assigned only when the target or its
        /// kind changes.
        /// </summary>
        public void UpdatePropertyGrid()
        {
            object element = _selection.ActiveElement;

            if (element == null)
            {
                // clear the selection
                if (pgElement.SelectedObject != null)
                {
                    pgElement.SelectedObject = null;
                }

                // With no element but an active paper, the grid shows the paper's properties. The
                // clearing step above always leaves SelectedObject null, so the first test holds
                // and a new PaperPropertyWrapper is built on each call. This branch returns before
                // the Refresh at the end.
                if (_selection.ActivePaper != null)
                {
                    PaperControl paper = _selection.ActivePaper;
                    if (pgElement.SelectedObject == null || !(pgElement.SelectedObject is PaperPropertyWrapper))
                    {
                        pgElement.SelectedObject = new PaperPropertyWrapper(PaperView, paper);
                    }
                    else
                    {
                        PaperPropertyWrapper wrapper = (PaperPropertyWrapper)pgElement.SelectedObject;
                        if (!wrapper.PaperControl.Equals(paper))
                        {
                            pgElement.SelectedObject = new PaperPropertyWrapper(PaperView, paper);
                        }
                    }
                }
                return;
            }

            // The wrapper is chosen by the hosted control, tested in this order: a WaveformDisplay
            // in YT mode, then image, text and page template, with SelectionPropertyWrapper for
            // anything else. A WaveformDisplay in any mode other than YT therefore gets the
            // generic wrapper.
            if (element is ResizableSelection)
            {
                ResizableSelection resizable = (ResizableSelection)element;
                if (resizable.ChildControl is WaveformDisplay && ((WaveformDisplay)resizable.ChildControl).Mode == WaveformDisplay.WfmSlaveMode.YT)
                {
                    WaveformDisplay waveform = (WaveformDisplay)resizable.ChildControl;
                    WaveformDisplayInfo info = _infoContainer.GetWaveformDisplayInfo(waveform);
                    // Without stored info for the display, the method returns and leaves the
                    // previous grid object in place, unrefreshed.
                    if (info == null)
                        return;

                    if (pgElement.SelectedObject == null || !(pgElement.SelectedObject is WaveformDisplayPropertyWrapper))
                    {
						pgElement.SelectedObject = new WaveformDisplayPropertyWrapper(PaperView, resizable, info);
                    }
                    else
                    {
                        // WaveformDisplayPropertyWrapper is assigned to a SelectionPropertyWrapper
                        // variable, so it derives from that type and exposes ResizableItem through
                        // it.
                        SelectionPropertyWrapper sel = (WaveformDisplayPropertyWrapper)pgElement.SelectedObject;
                        if (!sel.ResizableItem.Equals(resizable))
                        {
							pgElement.SelectedObject = new WaveformDisplayPropertyWrapper(PaperView, resizable, info);
                        }
                    }
                }
                else if (resizable.ChildControl is ImageElement)
                {
                    ImageElement image = (ImageElement)resizable.ChildControl;

                    if (pgElement.SelectedObject == null || !(pgElement.SelectedObject is ImagePropertyWrapper))
                    {
						pgElement.SelectedObject = new ImagePropertyWrapper(PaperView, resizable);
                    }
                    else
                    {
                        ImagePropertyWrapper sel = (ImagePropertyWrapper)pgElement.SelectedObject;
                        if (!sel.ResizableItem.Equals(resizable))
                        {
							pgElement.SelectedObject = new ImagePropertyWrapper(PaperView, resizable);
                        }
                    }
                }
                else if (resizable.ChildControl is TextEditorElement)
                {
                    TextEditorElement text = (TextEditorElement)resizable.ChildControl;

                    if (pgElement.SelectedObject == null || !(pgElement.SelectedObject is TextPropertyWrapper))
                    {
						pgElement.SelectedObject = new TextPropertyWrapper(PaperView, resizable, text);
                    }
                    else
                    {
                        TextPropertyWrapper sel = (TextPropertyWrapper)pgElement.SelectedObject;
                        if (!sel.ResizableItem.Equals(resizable))
                        {
							pgElement.SelectedObject = new TextPropertyWrapper(PaperView, resizable, text);
                        }
                    }
                }
                else if (resizable.ChildControl is PageTemplateElement)
                {
                    if (pgElement.SelectedObject == null || !(pgElement.SelectedObject is PageTemplatePropertyWrapper))
                    {
						pgElement.SelectedObject = new PageTemplatePropertyWrapper(PaperView, resizable);
                    }
                    else
                    {
                        PageTemplatePropertyWrapper sel = (PageTemplatePropertyWrapper)pgElement.SelectedObject;
                        if (!sel.ResizableItem.Equals(resizable))
                        {
							pgElement.SelectedObject = new PageTemplatePropertyWrapper(PaperView, resizable);
                        }
                    }
                }
                else
                {
                    // The is-test also accepts subclasses such as WaveformDisplayPropertyWrapper.
                    // A subclass wrapper already holding the same item is therefore kept in this
                    // branch.
                    if (pgElement.SelectedObject == null || !(pgElement.SelectedObject is SelectionPropertyWrapper))
                    {
						pgElement.SelectedObject = new SelectionPropertyWrapper(PaperView, resizable);
                    }
                    else
                    {
                        SelectionPropertyWrapper sel = (SelectionPropertyWrapper)pgElement.SelectedObject;
                        if (!sel.ResizableItem.Equals(resizable))
                        {
							pgElement.SelectedObject = new SelectionPropertyWrapper(PaperView, resizable);
                        }
                    }
                }
            }
            else if (element is AbstractShape)
            {
                AbstractShape shape = (AbstractShape)element;

                // GetShapeWrapper picks the subclass on first selection and when switching between
                // two shapes. A shape that is neither a line nor a rectangle gives a null grid
                // object.
                ShapePropertyWrapper sel = pgElement.SelectedObject as ShapePropertyWrapper;
                if (sel == null || !sel.Shape.Equals(shape))
                {
                    pgElement.SelectedObject = GetShapeWrapper(shape);
                }
            }

            // Reached after the ResizableSelection and shape cases, and for an element of any
            // other type, which leaves the grid object as it was.
            pgElement.Refresh();
        }

        /// <summary>
        /// Maps a shape to its wrapper by runtime type, testing LineShape before RectangleShape.
        /// </summary>
        private ShapePropertyWrapper GetShapeWrapper(AbstractShape shape)
        {
            if (shape is LineShape)
            {
                return new LinePropertyWrapper((LineShape)shape);
            }
            else if (shape is RectangleShape)
            {
                return new RectanglePropertyWrapper((RectangleShape)shape);
            }
            return null;
        }

        /// <summary>
        /// The page count changed, so the page list is rebuilt to match the view's indexes again.
        /// </summary>
        private void _paperView_NumberOfPagesChanged(object sender, EventArgs e)
        {
            UpdateDragDropList();
        }

        /// <summary>
        /// Design mode was toggled, so the code checks again whether the grid may be edited.
        /// </summary>
        private void _paperView_DesignModeChanged(object sender, EventArgs e)
        {
            InitializeButtons();
        }

        #endregion Public Properties and Methods

        /// <summary>
        /// Switching tabs recomputes the enable state of the page list controls, including the
        /// CanPastePaper check, and of the object list buttons.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePageListControls();
            EnableObjectListBoxControls();
        }

        /// <summary>
        /// Copy, delete and go-to need at least one selected page, and the paste-based inserts need
        /// PaperView.CanPastePaper. The insert-empty-page items are not touched here. A PaperView
        /// must be set.
        /// </summary>
        private void EnablePageListControls()
        {
            bool itemsSelected = ddlbPages.SelectedItems.Count > 0;
            copyPageToolStripMenuItem.Enabled = itemsSelected;
            btCopyPage.Enabled = itemsSelected;

            bool paperInCache = PaperView.CanPastePaper;
            insertAfterToolStripMenuItem.Enabled = paperInCache;
            btInsertPageAfter.Enabled = paperInCache;
            insertBeforeToolStripMenuItem.Enabled = paperInCache;
            btInsertPageBefore.Enabled = paperInCache;

            deleteToolStripMenuItem.Enabled = itemsSelected;
            btRemovePage.Enabled = itemsSelected;

            goToPageToolStripMenuItem.Enabled = itemsSelected;
            btGoToPage.Enabled = itemsSelected;
        }

        /// <summary>
        /// Only the two toolbar buttons follow the object list selection; the object context menu
        /// items are not toggled.
        /// </summary>
        private void EnableObjectListBoxControls()
        {
            bool objectSelected = lbPageObjects.SelectedItem != null;

            btBringObjectIntoView.Enabled = objectSelected;
            btRemoveObject.Enabled = objectSelected;
        }

        /// <summary>
        /// Each toolbox handler only passes its own ElementType to DesignPanel.CreateElement.
        /// </summary>
        private void tsbWaveformDisplay_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.YT);
        }

        private void tsbFFTWaveformDisplay_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.FFT);
        }

        private void tsbZoomDisplay_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Zoom);
        }

        private void tsbXYDisplay_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.XY);
        }

        private void tsbMarkerDisplay_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Marker);
        }

        private void tsbScalarA_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.ScalarA);
        }

        private void tsbScalarB_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.ScalarB);
        }

        private void tsbHarmonic_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Harmonics);
        }

        private void tsbTextElement_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.TextEditor);
        }

        private void btImage_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Image);
        }

        private void tsbLine_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Line);
        }

        private void tsbRect_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Rectangle);
        }

        private void tsbPageTemplate_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Template);
        }

        private void btRecLogs_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.RecLog);
        }

        private void btAttribute_Click(object sender, EventArgs e)
        {
            DesignPanel.CreateElement(ElementType.Attribute);
        }

        /// <summary>
        /// Only reorder drops move pages. Dropped items are inserted at consecutive positions from
        /// InsertIndex and keep their dropped order: dropping two pages at index 3 calls InsertAt
        /// with 3 and then 4. An entry that is not a PaperItem is skipped but still uses up its
        /// offset.
        /// </summary>
        private void ddlbPages_Dropped(object sender, DroppedEventArgs e)
        {
            if (e.Operation == DropOperation.Reorder)
            {
                int insertIndex = e.InsertIndex;

                for (int i = 0; i < e.DroppedItems.Length; i++)
                {
                    object droppedItem = e.DroppedItems[i];
                    if (droppedItem is PaperItem)
                    {
                        PaperItem paperItem = (PaperItem)droppedItem;
                        PaperControl paperControl = paperItem.PaperControl;
                        PaperView.InsertAt(paperControl, insertIndex + i);
                    }
                }

                // Repaints the list and its children. The items themselves are not rebuilt here.
                ddlbPages.Invalidate(true);
            }
        }

        /// <summary>
        /// Recomputes the page control states, so the menu items match the current selection and
        /// the CanPastePaper state.
        /// </summary>
        private void contextMenuStripPageList_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            EnablePageListControls();
        }

        private void copyPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyPage();
        }

        /// <summary>
        /// Copies only ddlbPages.SelectedItem, which is the first selected page when several are
        /// selected. The cast needs a selection; EnablePageListControls disables copy without one.
        /// The states are checked again afterwards so the paste inserts can turn on once
        /// CanPastePaper reports a copied page.
        /// </summary>
        private void CopyPage()
        {
            PaperItem paperItem = (PaperItem)ddlbPages.SelectedItem;
            paperItem.PaperControl.CopyPaper();
            EnablePageListControls();
        }

        private void insertAfterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertPageAfter();
        }

        /// <summary>
        /// With no selection, SelectedIndex is -1, so the paste goes to position 0. With 5 pages
        /// and the last one selected, index 4 gives 5, which equals Count and appends the page. The
        /// clamp keeps the position at or below Count.
        /// </summary>
        private void InsertPageAfter()
        {
            // +1, falls das Paper an letzter Stelle eingefuegt werden soll
            int insertPos = ddlbPages.SelectedIndex + 1;
            if (insertPos > ddlbPages.Items.Count)
            {
                insertPos = ddlbPages.Items.Count;
            }

            PaperView.PastePaperAt(insertPos);
            EnablePageListControls();
        }

        private void insertBeforeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertPageBefore();
        }

        /// <summary>
        /// Inserts an empty page at the selected page's index, or at 0 with no selection. Unlike
        /// the paste inserts, it doesn't recompute the control states.
        /// </summary>
        private void InsertEmptyPageBefore()
        {
            int insertPos = ddlbPages.SelectedIndex;

            if (insertPos < 0)
                insertPos = 0;

            PaperView.InsertEmptyPaperAt(insertPos);
        }

        /// <summary>
        /// With no selection, -1 + 1 gives 0, so the empty page goes first. With the last of 5
        /// pages selected, it goes to position 5.
        /// </summary>
        private void InsertEmptyPageAfter()
        {
            // +1, falls das Page an letzter Stelle eingefuegt werden soll
            int insertPos = ddlbPages.SelectedIndex + 1;

            if (insertPos < 0)
                insertPos = 0;

            PaperView.InsertEmptyPaperAt(insertPos);
        }

        /// <summary>
        /// Pastes at the selected page's index, pushing that page one place down. No selection
        /// means position 0.
        /// </summary>
        private void InsertPageBefore()
        {
            int insertPos = ddlbPages.SelectedIndex;

            if (insertPos < 0)
                insertPos = 0;

            PaperView.PastePaperAt(insertPos);
            EnablePageListControls();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemovePage();
        }

        /// <summary>
        /// Delete in the page list runs the same path as the button and the menu item, including
        /// the confirmation prompt.
        /// </summary>
        private void ddlbPages_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    RemovePage();
                    break;
            }
        }

        private void ddlbPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePageListControls();
        }

        /// <summary>
        /// Collects the PageNumber of every selected page, then asks for confirmation. Answering No
        /// at either prompt aborts with nothing changed.
        /// </summary>
        private void RemovePage()
        {
            List<int> pageNumbers = new List<int>();
            foreach (PaperItem item in ddlbPages.SelectedItems)
            {
                pageNumbers.Add(item.PaperControl.PageNumber);
            }
            // pageNr is the 1-based position of the first selected page. It is shown in the
            // message and, less one, passed to IsPageEmpty as an index. With no selection it is 0.
            int pageNr = ddlbPages.SelectedIndex + 1;

            // The page-specific prompt appears only for one selected page that isn't empty.
            // Several pages, a single empty page or no selection all get the general prompt.
            if (ddlbPages.SelectedItems.Count == 1 && !PaperView.IsPageEmpty(pageNr - 1))
            {
				DialogResult result = Utils.Win32.Dialog.MsgBox.Show(string.Format(ResDocPlugin.RemovePage, pageNr),
					ResDocPlugin.Warning,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);

                if (result == DialogResult.No)
                {
                    return;
                }
            }
            else
            {
                DialogResult result = Utils.Win32.Dialog.MsgBox.Show(ResDocPlugin.RemoveSeveralPages, 
					ResDocPlugin.Warning,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (result == DialogResult.No)
                {
                    return;
                }
            }

            // All selected pages go into one DeletePageCommand by page number, so a single command
            // removes them together.
            Solrilor.Documentation.Commands.DeletePageCommand deleteMultiplePagesCommand =
                new Solrilor.Documentation.Commands.DeletePageCommand(PaperView, Solrilor.Documentation.Commands.DeletionType.SpecificPageNumbers, pageNumbers);

            // BreakMerging on both sides keeps this command from merging with the commands before
            // or after it on the stack.
            PaperView.CommandStack.BreakMerging();
            PaperView.CommandStack.ExecuteCommand(deleteMultiplePagesCommand);
            PaperView.CommandStack.BreakMerging();
            // The active paper may have been among the deleted pages, so the buttons and the
            // object list are recomputed.
            EnablePageListControls();
            EnableObjectListBoxControls();
            UpdatePageObjectList();
        }

        private void goToPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GoToPage();
        }

        /// <summary>
        /// CurrentPageNr gets PageNumber plus one, so a page whose PageNumber is 0 sets
        /// CurrentPageNr to 1. Does nothing without a selected page.
        /// </summary>
        private void GoToPage()
        {
            PaperItem paperItem = (PaperItem)ddlbPages.SelectedItem;
            if (paperItem == null)
                return;

            PaperView.CurrentPageNr = paperItem.PaperControl.PageNumber + 1;
            EnablePageListControls();
        }

        private void tsmiDeleteObject_Click(object sender, EventArgs e)
        {
            DeleteSelectedObject();
        }

        /// <summary>
        /// Deletes through the item, then rebuilds the list so the deleted object disappears. The
        /// button state is updated even when nothing was selected.
        /// </summary>
        private void DeleteSelectedObject()
        {
            PaperObjectItem item = lbPageObjects.SelectedItem as PaperObjectItem;
            if (item != null)
            {
                item.Delete();
                UpdatePageObjectList();
            }

            EnableObjectListBoxControls();
        }

        private void moveObjectIntoViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveSelectedObjectIntoView();
        }

        /// <summary>
        /// Does nothing when no object is selected.
        /// </summary>
        private void MoveSelectedObjectIntoView()
        {
            PaperObjectItem item = lbPageObjects.SelectedItem as PaperObjectItem;
            if (item != null)
            {
                item.MoveObjectIntoView();
            }
        }

        /// <summary>
        /// The toolbar buttons, menu items and double-click all call the shared helpers above, so
        /// every entry point behaves the same way.
        /// </summary>
        private void btRemove_Click(object sender, EventArgs e)
        {
            DeleteSelectedObject();
        }

        private void btBringIntoView_Click(object sender, EventArgs e)
        {
            MoveSelectedObjectIntoView();
        }

        private void btRemovePage_Click(object sender, EventArgs e)
        {
            RemovePage();
        }

        private void btCopyPage_Click(object sender, EventArgs e)
        {
            CopyPage();
        }

        private void btInsertPageAfter_Click(object sender, EventArgs e)
        {
            InsertPageAfter();
        }

        private void btInsertPageBefore_Click(object sender, EventArgs e)
        {
            InsertPageBefore();
        }

        private void btGoToPage_Click(object sender, EventArgs e)
        {
            GoToPage();
        }

        /// <summary>
        /// Double-clicking a page jumps to it, like the go-to button.
        /// </summary>
        private void ddlbPages_DoubleClick(object sender, EventArgs e)
        {
            GoToPage();
        }

        /// <summary>
        /// The empty-page inserts have no toolbar buttons, so only the page context menu reaches
        /// these two helpers.
        /// </summary>
        private void insertEmptyPageBeforeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertEmptyPageBefore();
        }

        private void insertEmptyPageAfterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertEmptyPageAfter();
        }
    }
}
