/*
 * A combo-box control that binds one WaveformDisplay as the related display, chosen from the
 * displays that an IExternDisplayElements source returns for the given slave modes and parent.
 * Binding goes through SetWfmDisplayInstanceByName, which looks the display up by title, moves the
 * RulerChanged subscription, and then calls SetWfmDisplayInstance. SetWfmDisplayInstance registers
 * this control in the display's MasterDependentWindowControl list, refreshes the combo box and
 * raises WfmDisplayChanged or WfmDisplayDeleted. Rename and delete notifications from the source
 * keep the bound name in step, and ruler changes are forwarded as InvalidateControlChanged.
 * Dispose removes every subscription and registration this control made.
 */
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public class DependentWindowControl : UserControl
    {
        /// <summary>
        /// Holds null after PrepareWfmDisplayName with an empty name, "" after an unbind through
        /// SetWfmDisplayInstance(null), and otherwise the bound display's title or a name waiting
        /// to be resolved.
        /// </summary>
        private string _SelectedWindowName;

        private Control _parent;
 
        private IExternDisplayElements _externDisplayElements;
 
        /// <summary>
        /// The bound display; it can be null while _SelectedWindowName still holds a name that
        /// PrepareWfmDisplayName set and FinishSetDisplayName has not yet resolved.
        /// </summary>
        private WaveformDisplay _WaveformDisplayInstance;

        /// <summary>
        /// Passed with _parent to GetWaveformDisplays, so these two values decide which displays
        /// the combo box offers.
        /// </summary>
        private WaveformDisplay.WfmSlaveMode[] _showModes;

        private IContainer components;
        private ComboBox cbSelectCurrentWavefromDisplay;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lbShowRelatedWaveform;

        /// <summary>
        /// Placeholder entry shown when nothing is bound; both the selection handler and
        /// SelectFirstDisplay ignore it.
        /// </summary>
        private string NoneWaveformSelected = "[none selected]";

        /// <summary>
        /// With this constructor, Initialize must run before the list can be filled or any name
        /// lookup can succeed.
        /// </summary>
        public DependentWindowControl() { InitializeComponent(); }

        public DependentWindowControl(IExternDisplayElements externDisplayElements, WaveformDisplay.WfmSlaveMode[] ShowModes, Control parent)
        {
            InitializeComponent();
            Initialize(externDisplayElements, ShowModes, parent);
        }

        /// <summary>
        /// _parent and _showModes are stored first because InitializeExternElements fills the combo
        /// box straight away and uses them as the filter.
        /// </summary>
        public void Initialize(IExternDisplayElements externDisplayElements, WaveformDisplay.WfmSlaveMode[] showModes, Control parent)
        {
            _parent = parent;
            _showModes = showModes;
            InitializeExternElements(externDisplayElements);
        }

        /// <summary>
        /// With a null source, no events are subscribed and the combo box is left empty.
        /// </summary>
        public void InitializeExternElements(IExternDisplayElements externDisplayElements)
        {
            _externDisplayElements = externDisplayElements;
            if (_externDisplayElements != null)
            {
                _externDisplayElements.WfmDisplayRenamed += WaveformDisplayRenamed;
                _externDisplayElements.WfmDisplayDeleted += WaveformDisplayDeleted;
            }
            UpdateComboBoxWaveformDisplayList();
        }

        protected void UpdateComboBoxWaveformDisplayList()
        {
            // Clearing first also drops the placeholder and any current-selection entry that
            // UpdateWindowNameLabel added. Callers that want those entries back add them again.
            cbSelectCurrentWavefromDisplay.Items.Clear();
            // An exception from the source is swallowed, and the list keeps whatever items were
            // added before the failure.
            try
            {
                if (_externDisplayElements != null)
                {
                        foreach (WaveformDisplay displayItem in _externDisplayElements.GetWaveformDisplays(_showModes, _parent))
                        {
                            string aliasName = displayItem.Title;
                            System.Drawing.Color colorItem = displayItem.DistinctiveColor;
                            // Entries from the source always carry mode None. Only the entry that
                            // UpdateWindowNameLabel adds uses the bound display's mode.
                            cbSelectCurrentWavefromDisplay.Items.Add(new Item(aliasName, colorItem, WaveformDisplay.WfmSlaveMode.None));
                        }
              }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows the waveform display is related with.
        /// </summary>
        /// <returns>The name of the related waveform display.</returns>
        public virtual string WindowName
        {
            get
            {
                return _SelectedWindowName;
            }
        }

        /// <summary>
        /// add an extention to windowname. So it is possible to have more then one dependentWindow with same instance
        /// </summary>
        public void SetExtensionToWindowName(string extension)
        {
            // Only the stored name changes and the bound instance stays the same. For example,
            // "Scope1" with "_2" becomes "Scope1_2", and a later FinishSetDisplayName then looks
            // up that longer name. An empty name "" is not null, so it is extended too.
            if (_SelectedWindowName != null) _SelectedWindowName += extension;
        }

        /// <summary>
        /// Sets the name of the related waveform display without binding the instance.
        /// </summary>
        /// <param name="name">Name of the waveform display.</param>
        public void PrepareWfmDisplayName(string name)
        {
            // First half of a two-step binding: the name is stored and the instance cleared.
            // Nothing is looked up until FinishSetDisplayName runs.
            if (String.IsNullOrEmpty(name))
            {
                _SelectedWindowName = null;
                _WaveformDisplayInstance = null;
                return;
            }
            _SelectedWindowName = name;
            _WaveformDisplayInstance = null;
        }

        /// <summary>
        /// Resolves the name stored by PrepareWfmDisplayName (and perhaps extended by
        /// SetExtensionToWindowName) into a bound instance.
        /// </summary>
        public void FinishSetDisplayName()
        {
            SetWfmDisplayInstanceByName(_SelectedWindowName);
        }

        public void SetWfmDisplayInstanceByName(String name)
        {
            // A null or empty name unbinds, which raises WfmDisplayDeleted.
            if (String.IsNullOrEmpty(name))
            {
                SetWfmDisplayInstance(null);
                return;
            }

            // Needs a non-null source, so Initialize or InitializeExternElements must have
            // supplied one.
            WaveformDisplay newWfmDisplay = _externDisplayElements.GetWaveformDisplayByName(name);
            // RulerChanged moves to the new display only when the lookup succeeds. When no display
            // matches, SetWfmDisplayInstance(null) below unbinds, just as an empty name would.
            if (newWfmDisplay != null)
            {
                if (_WaveformDisplayInstance != null) _WaveformDisplayInstance.RulerChanged -= wfmDisplay_RulerChanged;
                newWfmDisplay.RulerChanged += wfmDisplay_RulerChanged;
            }
            SetWfmDisplayInstance(newWfmDisplay);
        }

        /// <summary>
        /// Binds the first listed display unless the list is empty, the first entry is the
        /// placeholder or empty, or that display is already bound by name.
        /// </summary>
        public void SelectFirstDisplay()
        {
            if (!(cbSelectCurrentWavefromDisplay.Items.Count == 0))
            {
               string firstItemString = ((Item)cbSelectCurrentWavefromDisplay.Items[0]).Title;
               if (!firstItemString.Equals("") && !firstItemString.Equals(NoneWaveformSelected))
               {
                    if (WindowName == null || !WindowName.Equals(firstItemString))
                    {
                       SetWfmDisplayInstanceByName(firstItemString);
                    }
               }
            }
        }

        /// <summary>
        /// Ruler changes on the bound display are passed on, so dependents can rebuild even when
        /// the binding itself has not changed.
        /// </summary>
        private void wfmDisplay_RulerChanged(object sender, System.EventArgs e)
        {
            RaiseInvalidateControlEvent();
        }

        // this event is triggert even if master waveform display wasnt changet
        // for example it get used to rebuild the plot that is affect from changes inside master wfm window
        public event EventHandler InvalidateControlChanged;
         
        public void RaiseInvalidateControlEvent()
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave a null delegate.
            var handler = InvalidateControlChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets WaveformDisplay instance.
        /// </summary>
        public WaveformDisplay WfmDisplayInstance
        {
            get
            {
                return _WaveformDisplayInstance;
            }
        }


        /// <summary>
        /// Does not touch RulerChanged. Only SetWfmDisplayInstanceByName wires that event, so
        /// calling this method directly binds without ruler forwarding.
        /// </summary>
        public void SetWfmDisplayInstance(WaveformDisplay wfmDisplay)
        {
            // Deregisters from the previous display before the new one is set, so this control is
            // not kept in the old display's MasterDependentWindowControl list.
            if (_WaveformDisplayInstance != null) _WaveformDisplayInstance.MasterDependentWindowControl.Remove(this);
            if (wfmDisplay == null)
            {
                // Unbinding raises WfmDisplayDeleted, not WfmDisplayChanged, and leaves the name
                // as "" rather than null.
                _SelectedWindowName = "";
                _WaveformDisplayInstance = null;
                UpdateWindowNameLabel();
                RaiseWfmDisplayDeletedEvent();
                return;
            }
            // Registration on the new display comes before the fields are set, so the label update
            // and the WfmDisplayChanged handlers see the new instance and title.
            wfmDisplay.MasterDependentWindowControl.Add(this);
            _WaveformDisplayInstance = wfmDisplay;
            _SelectedWindowName = wfmDisplay.Title;
            UpdateWindowNameLabel();
            RaiseWfmDisplayChangedEvent();
        }


        /*
         *  Graphic
         */
        private void UpdateWindowNameLabel()
        {
            string labelText =  ResUIPlot.RelatedWaveformDisplay0;
            // With nothing bound, the placeholder is appended and selected.
            if (_WaveformDisplayInstance == null || WindowName == null)
            {
                Item newItem = new Item(NoneWaveformSelected, System.Drawing.Color.Red, WaveformDisplay.WfmSlaveMode.None);
                // Selecting an item raises SelectedValueChanged. The handler ignores the
                // placeholder, and for a real name it finds WindowName already equal to it, so no
                // new lookup starts.
                cbSelectCurrentWavefromDisplay.Items.Add(newItem);
                cbSelectCurrentWavefromDisplay.SelectedItem = newItem;
                return;
            }
            // The bound name is appended as a fresh item that carries the display's mode, and it
            // is selected.
            cbSelectCurrentWavefromDisplay.BackColor = Control.DefaultBackColor;
            Item newItem2 = new Item(WindowName, System.Drawing.Color.Red, _WaveformDisplayInstance.Mode);
            cbSelectCurrentWavefromDisplay.Items.Add(newItem2);
            cbSelectCurrentWavefromDisplay.SelectedItem = newItem2;
        }

        /// <summary>
        /// Performes required cleanup.
        /// </summary>
        private void DoDispose()
        {
            // Removes every subscription and registration made by InitializeExternElements and
            // SetWfmDisplayInstanceByName.
            if (_externDisplayElements != null)
            {
                _externDisplayElements.WfmDisplayRenamed -= WaveformDisplayRenamed;
                _externDisplayElements.WfmDisplayDeleted -= WaveformDisplayDeleted;
            }
            if (_WaveformDisplayInstance != null)
            {
                _WaveformDisplayInstance.MasterDependentWindowControl.Remove(this);
                _WaveformDisplayInstance.RulerChanged -= wfmDisplay_RulerChanged;
            }
        }

        /// <summary>
        /// Occurs when the related WfmDisplay was renamed.
        /// </summary>
        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayRenamed;
        private void RaiseWfmDisplayRenamedEvent(WaveformDisplay display)
        {
            EventHandler<WfmDisplayChangedEventArgs> handler = WfmDisplayRenamed;
            if (handler != null) handler(this, new WfmDisplayChangedEventArgs(display));
        }

        /// <summary>
        /// Occurs when the related WfmDisplay was removed.
        /// </summary>
        public event EventHandler WfmDisplayDeleted;
        private void RaiseWfmDisplayDeletedEvent()
        {
            EventHandler handler = WfmDisplayDeleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }


        /// <summary>
        /// Respond to parent`s WfmDisplayDeleted event.
        /// </summary>
        /// <param name="sender"> Sender. </param>
        /// <param name="e"> Event arguments.</param>
        private void WaveformDisplayDeleted(object sender, WfmDisplayChangedEventArgs e)
        {
            // Reference equality means only the bound display's deletion matters. Deleting another
            // display with the same title is ignored.
            if (System.Object.ReferenceEquals(e.WfmDisplay, WfmDisplayInstance))
            {
                SetWfmDisplayInstance(null);
            }
        }

        /// <summary>
        /// Respond to parent`s WfmDisplayRenamed event.
        /// </summary>
        /// <param name="sender"> Sender. </param>
        /// <param name="e"> Event arguments.</param>
        private void WaveformDisplayRenamed(object sender, WfmDisplayChangedEventArgs e)
        {
            // Reacts only to the bound instance, then reads its new Title.
            if (System.Object.ReferenceEquals(e.WfmDisplay, _WaveformDisplayInstance))
            {
                String name = WfmDisplayInstance.Title;
                // A null title keeps the old name and entry, but the rename event below is still
                // raised.
                if (name != null) 
                {
                    _SelectedWindowName = name;
                    UpdateWindowNameLabel();
                }
                RaiseWfmDisplayRenamedEvent(_WaveformDisplayInstance);
            }
        }

        /// <summary>
        /// Raises WfmDisplayChanged event. Could occur when user changed WfmDisplayInstance.
        /// </summary>
        private void RaiseWfmDisplayChangedEvent()
        {
            EventHandler<WfmDisplayChangedEventArgs> handler = WfmDisplayChanged;
            if (handler != null) handler(this, new WfmDisplayChangedEventArgs(_WaveformDisplayInstance));
        }

        /// <summary>
        /// Occurs when the WaveformDisplay instance has changed.
        /// </summary>
        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayChanged;

        /// <summary>
        /// Runs for user picks and for the programmatic selections in UpdateWindowNameLabel and the
        /// drop-down handler.
        /// </summary>
        private void cbDependentWindow_SelectedValueChanged(object sender, EventArgs e)
        {
            ComboBox currentBox = (ComboBox)sender;
            string dependentName = ((Item)currentBox.SelectedItem).Title;
            // The placeholder and "" never trigger a lookup.
            if (!dependentName.Equals("") && !dependentName.Equals(NoneWaveformSelected))
            {
                // A rebind happens only when the picked name differs from the bound one, which
                // stops reselecting the current entry from looping.
                if (WindowName == null || !WindowName.Equals(dependentName))
                {
                    SetWfmDisplayInstanceByName(dependentName);
                }
            }
        }

        /// <summary>
        /// The list is rebuilt each time it opens, so displays added or renamed since the last open
        /// show up.
        /// </summary>
        private void cbDependentWindow_DropDown(object sender, System.EventArgs e)
        {
            // The selection is taken before the rebuild, because Items.Clear inside it drops the
            // selected entry.
            Item selectedItem = (Item)cbSelectCurrentWavefromDisplay.SelectedItem;
            UpdateComboBoxWaveformDisplayList();
            if (selectedItem != null)
            {
                // The rebuilt list never contains the placeholder, so it is added back when it was
                // selected.
                if (selectedItem.Title.Equals(NoneWaveformSelected))
                {
                    Item newItem = new Item(NoneWaveformSelected, System.Drawing.Color.Red, WaveformDisplay.WfmSlaveMode.None);
                    cbSelectCurrentWavefromDisplay.Items.Add(newItem);
                    cbSelectCurrentWavefromDisplay.SelectedItem = newItem;
                    return;
                }
                // Selects the first rebuilt entry with the same title. If no entry matches,
                // nothing is selected.
                foreach (Item item in cbSelectCurrentWavefromDisplay.Items)
                {
                    if (item.Title.Equals(selectedItem.Title))
                    {
                        cbSelectCurrentWavefromDisplay.SelectedItem = item;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Combo-box entry; the box shows the text returned by ToString.
        /// </summary>
        private class Item
        {
            private string _title;
            private Color _color;
            private WaveformDisplay.WfmSlaveMode _mode;

            public Item(string title, Color color, WaveformDisplay.WfmSlaveMode mode)
            {
                _title = title;
                _color = color;
                _mode = mode;
            }

            public string Title { get { return _title; } }

            public Color Color { get { return _color; } }

            public WaveformDisplay.WfmSlaveMode WaveformDisplayMode { get { return _mode; } }

            public override string ToString()
            {
                return Title;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose, but DoDispose runs on both
            // paths.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            DoDispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout from resources. DropDownList limits choices to listed entries, and the
        /// DropDown and SelectedValueChanged handlers are wired to the combo box here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DependentWindowControl));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.cbSelectCurrentWavefromDisplay = new ComboBox();
            this.lbShowRelatedWaveform = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.cbSelectCurrentWavefromDisplay, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbShowRelatedWaveform, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // cbSelectCurrentWavefromDisplay
            // 
            resources.ApplyResources(this.cbSelectCurrentWavefromDisplay, "cbSelectCurrentWavefromDisplay");
            this.cbSelectCurrentWavefromDisplay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSelectCurrentWavefromDisplay.FormattingEnabled = true;
            this.cbSelectCurrentWavefromDisplay.Name = "cbSelectCurrentWavefromDisplay";
            this.cbSelectCurrentWavefromDisplay.DropDown += new EventHandler(this.cbDependentWindow_DropDown);
            this.cbSelectCurrentWavefromDisplay.SelectedValueChanged += new EventHandler(this.cbDependentWindow_SelectedValueChanged);
            // 
            // lbShowRelatedWaveform
            // 
            resources.ApplyResources(this.lbShowRelatedWaveform, "lbShowRelatedWaveform");
            this.lbShowRelatedWaveform.Name = "lbShowRelatedWaveform";
            // 
            // DependentWindowControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DependentWindowControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
