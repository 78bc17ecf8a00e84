/*
 * A modal dialog that lets the user choose between standard trace colors and per-input colors,
 * load a color template, set defaults and pick an experiment-wide color settings file. Per-input
 * color state lives in the ColorPickerEngine singleton. The dialog builds eight device group
 * boxes, each holding one ColorPickControl per engine item of that device, and refreshes their
 * colors from the engine after a template load, a reset to defaults or a change of the channel
 * filter. A separate panel lists the trace colors, optionally with lighter shades. The input radio
 * buttons drive DisableColorTemplate, which enables or disables the editing controls and writes
 * the engine's EnableInputColor flag. When per-input colors are active, OK raises the engine's
 * color-changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Experiment;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.TransPC.Devices;
using Solrilor.Utils.GDI;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ColorSystem.UserInterface {
    /// <summary>
    /// This class provides an input color chooser form. With this chooser a user can 
    /// a) select a color template to define the input colors,
    /// b) select a physical input and assign a color (resp. choose a standard trace color).
    /// </summary>
    public class InputColorChooser : Form {
        /// <summary>
        /// Backing field of DialogTitle only; SetTitle sets the form's Text from a resource string
        /// and never reads this field.
        /// </summary>
        string _title;

        /// <summary>
        /// Background color handed to every ColorPickControl, both the input items and the trace
        /// color list.
        /// </summary>
        Color _WaveformDisplayBackgroundColor;
        /// <summary>
        /// Set to the chosen file only after btLoadTemplate_Click loads it successfully; empty
        /// until then.
        /// </summary>
        string _currentTemplatePath = "";

        /// <summary>
        /// One control per engine input color item, filled by InitializeColorComponents in
        /// device-slot order; UpdateColorPickItems and btDefaultColors_Click walk it.
        /// </summary>
        List<ColorPickControl> _pickItemList = new List<ColorPickControl>();
        /// <summary>
        /// Exactly eight boxes after InitializeColorComponents, where index i is the slot for
        /// DeviceIndex i.
        /// </summary>
        List<GroupBox> _groupBoxList = new List<GroupBox>();

        /// <summary>
        /// Public constructor. For each new dialog, a new instance is created.
        /// </summary>
        public InputColorChooser(Color WaveformDisplayBackgroundColor) {
            this.InitializeComponent();

            // Converts the example image's size with DIP.ToPixels, using 96 as the reference dpi,
            // and resizes the image to that size before showing it.
            Size newSize = DIP.ToPixels(ResUserInterface.ColorInputExample.Width,
                ResUserInterface.ColorInputExample.Height,
                96f);
            Image newImage = Utils.ImageHelper.ResizeImage(ResUserInterface.ColorInputExample, newSize.Width, newSize.Height);
            this.pbInputExample.Image = newImage;


            _WaveformDisplayBackgroundColor = WaveformDisplayBackgroundColor;

            // Must run before UpdateColorPickItems, which indexes _groupBoxList[0..7] and reads
            // _pickItemList.
            InitializeColorComponents();
            UpdateColorPickItems(cbShowAllChannels.Checked);

            // Passes the current checkbox state, so the trace list matches whatever
            // cbExtendedColors shows at start.
            InitializeColorList(StandardColors);

            // Checking a radio button fires CheckedChanged, which runs DisableColorTemplate. If
            // the chosen button was already checked, no event fires, so the explicit call that
            // follows applies the enabled state in every case.
            EnableInputColors = ColorPickerEngine.Instance.EnableInputColor;
            DisableColorTemplate();

            SetTitle();
            // The handler only re-runs SetTitle.
            ExperimentHandle.ExperimentChanged += ExperimentHandle_ExperimentChanged;
        } // InputColorChooser

        /// <summary>
        /// sets and gets the title of the dialog.
        /// </summary>
        public string DialogTitle {
            get {
                return _title;
            }
            set {
                _title = value;
            }
        }

        /// <summary>
        /// enables / disables the colors from a color template. 
        /// The colors of the template are only used with experiment conversion
        /// </summary>
        public bool EnableInputColors {
            get {
                return IsTemplateActive;
            }
            // Checks one of the two input radio buttons. The getter reads back only whether the
            // standard button is unchecked.
            set {
                if (value)
                    this.rbInputSpecific.Checked = true;
                else
                    this.rbInputStandard.Checked = true;
            }
        }

        /// <summary>
        /// Read live from the radio button on every access; true means per-input colors are in use.
        /// </summary>
        private bool IsTemplateActive {
            get {
                if (!this.rbInputStandard.Checked)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Sets or gets if only the standard colors, or the extended (not group-) colors are used
        /// </summary>
        public bool StandardColors {
            // Inverse of cbExtendedColors.Checked: true means only the base trace colors are
            // listed.
            get {
                if (cbExtendedColors.Checked)
                    return false;
                else
                    return true;
            }
            set {
                if (value)
                    cbExtendedColors.Checked = false;
                else
                    cbExtendedColors.Checked = true;
            }
        }

        /// <summary>
        /// Enables / Disables the experiment colorsettings file
        /// </summary>
        public bool EnableFileColors {
            get {
                return IsFileEnabled;
            }
            // Same pattern as EnableInputColors, applied to the file radio buttons.
            set {
                if (value)
                    this.rbFileSpecific.Checked = true;
                else
                    this.rbFileStandard.Checked = true;
            }
        }

        private bool IsFileEnabled {
            get {
                if (!this.rbFileStandard.Checked)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Path the experiment settings color file
        /// </summary>
        public string GlobalColorSettingsFilepath {
            // Raw textbox text; an empty string means no global color settings file is set.
            get {
                return this.tbGlobalColorSettingsFile.Text;
            }
            set {
                this.tbGlobalColorSettingsFile.Text = value;
            }
        }

        void ExperimentHandle_ExperimentChanged(object sender, ExperimentHandle.ExpChgdEventArgs e) {
            SetTitle();
        }

        private void btLoadTemplate_Click(object sender, EventArgs e) {
            // Loads a color file
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                int filterIndex;
                // The index returned through the out parameter is used as the dialog's initial
                // filter.
                dialog.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex, "Color Template File (*.zip) | *.zip",
                    "Color Template File (*.ctf) | *.ctf");

                dialog.FilterIndex = filterIndex;
                dialog.Title = ResUserInterface.OpenColorTemplate;
                dialog.InitialDirectory = ExperimentHandle.ExperimentPath;

                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK) {
                    string filename = dialog.FileName;
                    string exten = Path.GetExtension(filename);
                    bool success = false;

                    // A .zip is treated as an experiment set. If it is the set already open, its
                    // color settings are used directly, so the open set is not disposed. Any other
                    // zip is opened only for the load and disposed afterwards. The extension test
                    // is an exact, case-sensitive string compare.
                    if (exten.Equals(".zip")) {
                        if (ExperimentHandle.ExperimentSet != null && ExperimentHandle.ExperimentSet.Filepath.Equals(filename)) {
                            ExperimentSet expSet = ExperimentHandle.ExperimentSet;
                            success = ColorPickerEngine.Instance.LoadTemplate(expSet.ColorSettings, true);
                        } else {
                            using (ExperimentSet expSet = ExperimentSet.OpenExperimentSet(filename)) {
                                success = ColorPickerEngine.Instance.LoadTemplate(expSet.ColorSettings, true);
                            }
                        }
                    } else {
                        // Any other extension is loaded as a template file path. The second
                        // argument is false here and true for settings taken from an experiment
                        // set.
                        success = ColorPickerEngine.Instance.LoadTemplate(filename, false);
                    }
                    // On success the pick controls are refreshed from the engine and the path is
                    // remembered. On failure only a warning is shown.
                    if (success) {
                        UpdateColorPickItems(cbShowAllChannels.Checked);
                        _currentTemplatePath = dialog.FileName;
                    } else {
                        MsgBox.Show(ResUserInterface.ErrorLoadingInputColors, ResUserInterface.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                }
            }
        }

        /// <summary>
        /// The dialog closes on Cancel through btCancel.DialogResult, set in InitializeComponent;
        /// this handler adds nothing.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e) {

        }

        private void cbShowAllChannels_CheckedChanged(object sender, EventArgs e) {
            // The whole grid is rebuilt afterwards, because InitializeColorComponents sizes each
            // group box by counting either only active items or all items, depending on this
            // checkbox.
            ColorPickerEngine.Instance.ExtendInputColors(8, 16);

            InitializeColorComponents();

            UpdateColorPickItems(cbShowAllChannels.Checked);
        }

        private void btDefaultColors_Click(object sender, EventArgs e) {
            // The engine is reset first; the loop then copies each reset color into the control's
            // own ColorItem.
            ColorPickerEngine.Instance.SetDefaultColors();

            foreach (ColorPickControl control in _pickItemList) {
                // Items are matched by device index, board address and input index; a control with
                // no matching engine item keeps its color.
                InputColorItem colorItem = ColorPickerEngine.Instance.GetInputColorItem(control.ColorItem.DeviceIndex, control.ColorItem.BoardAddress, control.ColorItem.InputIndex);
                if (colorItem != null) {
                    control.ColorItem.SetInputColor(colorItem.InputColor, false);
                }
            }

            UpdateColorPickItems(cbShowAllChannels.Checked);
        }

        private void btOK_Click(object sender, EventArgs e) {
            // In standard mode nothing is saved and no event is raised; the dialog just returns
            // OK.
            if (IsTemplateActive) {
                string filepath = Path.Combine(ExperimentHandle.ExperimentPath, "lastcolors.ctf");
                // The template is written to lastcolors.ctf in the experiment path only when that
                // file already exists.
                if (File.Exists(filepath)) {
                    ColorPickerEngine.Instance.SaveTemplate(filepath);
                }

                ColorPickerEngine.Instance.RaiseColorChangedEvent();
            }
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        private void cbExtendedColors_CheckedChanged(object sender, EventArgs e) {
            // Unchecked means standard colors only, matching the StandardColors getter.
            InitializeColorList(!cbExtendedColors.Checked);
        }

        private void cbFromTemplate_CheckedChanged(object sender, EventArgs e) {
            DisableColorTemplate();
        }

        /// <summary>
        /// Switching buttons fires CheckedChanged on both of them, so DisableColorTemplate runs
        /// twice; each run sets the same values from the current state.
        /// </summary>
        private void rbInputStandard_CheckedChanged(object sender, EventArgs e) {
            DisableColorTemplate();
        }

        private void rbInputSpecific_CheckedChanged(object sender, EventArgs e) {
            DisableColorTemplate();
        }

        private void btSelectGlobalColorFile_Click(object sender, EventArgs e) {
            // show OpenFileDialog
            using (OpenFileDialog ofDialog = new OpenFileDialog()) {
                int filterIndex;
                ofDialog.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex, "Color Template File (*.ctf) | *.ctf",
                    "Color Template File (*.zip) | *.zip");

                ofDialog.FilterIndex = filterIndex;
                // With ValidateNames off, the dialog does not reject file names it considers
                // invalid.
                ofDialog.ValidateNames = false;

                DialogResult dialogResult = Utils.FileHelper.ShowDialog(ofDialog, "GlobalColorSettingsFile", ExperimentHandle.ExperimentImagePath);

                // if approved...
                if (dialogResult == DialogResult.OK) {
                    // ensure file compatibility
                    string filepath = ofDialog.FileName;
                    // For an experiment set, the textbox gets the full path of the color settings
                    // file inside it instead of the zip path. The set is opened only to read that
                    // path and is disposed right after.
                    if (ExperimentHandle.IsZip(filepath)) {
                        using (ExperimentSet testExp = ExperimentSet.OpenExperimentSet(filepath)) {
                            filepath = testExp.ColorSettingsFilepathFull;
                        }
                    }
                    tbGlobalColorSettingsFile.Text = filepath;
                }
            }

        }

        private void btClearGlobalColorSettingsFile_Click(object sender, EventArgs e) {
            // Clearing fires TextChanged, which re-enables the template and chooser group boxes.
            tbGlobalColorSettingsFile.Text = "";
        }

        private void tbGlobalColorSettingsFile_TextChanged(object sender, EventArgs e) {
            // A non-empty path disables both group boxes, so template and trace-color editing are
            // unavailable while a global file is set.
            bool isEmpty = string.IsNullOrEmpty(tbGlobalColorSettingsFile.Text);

            this.gbColorTemplate.Enabled = isEmpty;
            this.gbColorChooser.Enabled = isEmpty;
        }

        /// <summary>
        /// Order: DisposeChooser, then the designer container if present, then base disposal of the
        /// form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                DisposeChooser();
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SetTitle() {
            // The title is always the same resource string, whatever the experiment.
            this.Text = ResUserInterface.TraceColorDefinitions;
        }

        /// <summary>
        /// Fills the trace color list with a ColorPickControl for each trace color.
        /// With extended colors, five lighter shades of each trace color are added as well.
        /// </summary>
        private void InitializeColorList(bool standard) {
            flpColorPickItems.Controls.Clear();

            // Running index given to each control. With extended colors, each base color takes six
            // consecutive numbers: base k gets 6k and its shades 6k+1 to 6k+5. For example, the
            // third base color (k = 2) gets 12 and its shades 13 to 17.
            int number = 0;
            // Layout is suspended while controls are added and resumed at the end.
            SuspendLayout();

            if (standard) {
                foreach (Color color in ColorPickerEngine.Instance.TraceColorList) {
                    ColorPickControl pickControl = new ColorPickControl(number, color, _WaveformDisplayBackgroundColor, 12, 80, 20);
                    flpColorPickItems.Controls.Add(pickControl);
                    number++;
                }
            } else {
                foreach (Color color in ColorPickerEngine.Instance.TraceColorList) {
                    ColorPickControl pickControl = new ColorPickControl(number, color, _WaveformDisplayBackgroundColor, 12, 80, 20);
                    flpColorPickItems.Controls.Add(pickControl);
                    number++;

                    Color newColor = color;
                    int extra = 5;
                    for (int i = 0; i < extra; i++) {
                        // Each shade is lightened from the previous shade, not from the base, so
                        // the five get progressively lighter.
                        newColor = ControlPaint.Light(newColor);

                        pickControl = new ColorPickControl(number, newColor, _WaveformDisplayBackgroundColor, 12, 80, 20);
                        flpColorPickItems.Controls.Add(pickControl);
                        number++;
                    }
                }
            }
            ResumeLayout();
        }

        /// <summary>
        /// Hides boxes 0 to 7, which relies on the eight boxes InitializeColorComponents creates.
        /// </summary>
        void DisableAllChannels() {
            int count = 8;

            for (int i = 0; i < count; i++) {
                _groupBoxList[i].Visible = false;
            }
        }

        void UpdateColorPickItems(bool ShowHardwareChannels) {
            SuspendLayout();
            // All boxes are hidden first, then only the first devCount are shown again.
            DisableAllChannels();

            int devCount = 0;
            // This count depends on the checkbox state, not on the ShowHardwareChannels argument.
            // With "show all" checked, the count comes from the connected devices, capped at
            // the eight group boxes made in InitializeColorComponents. Unchecked, all eight boxes
            // are shown.
            if (cbShowAllChannels.Checked) {
                devCount = Math.Min(TpcSystemHolder.TheTpcSystem.Devices.Count, _groupBoxList.Count);
            } else {
                devCount = 8;
            }

            for (int i = 0; i < devCount; i++) {
                _groupBoxList[i].Visible = true;
            }

            int colorCounter = 0;
            for (colorCounter = 0; colorCounter < _pickItemList.Count; colorCounter++) {
                ColorPickControl pickControl = _pickItemList[colorCounter];
                // When true, only controls whose item exists and is active are visible; when
                // false, every control is shown.
                if (ShowHardwareChannels) {
                    if (pickControl.ColorItem != null && pickControl.ColorItem.IsActive) {
                        pickControl.Visible = true;
                    } else {
                        pickControl.Visible = false;
                    }
                } else {
                    pickControl.Visible = true;
                }

                // Update item with current data.
                pickControl.ColorItem = ColorPickerEngine.Instance.GetInputColorItem(pickControl.ColorItem.DeviceIndex, pickControl.ColorItem.BoardAddress, pickControl.ColorItem.InputIndex);

                // The engine's color is applied to the item only when the engine returns one.
                Color? color = ColorPickerEngine.Instance.GetColorFromInput(pickControl.ColorItem.DeviceIndex, pickControl.ColorItem.BoardAddress, pickControl.ColorItem.InputIndex);

                if (color != null) {
                    pickControl.ColorItem.SetInputColor(color.Value, false);
                }
            }
            ResumeLayout();
        }

        /// <summary>
        /// Disposes all controls well ordered
        /// </summary>
        /// <param name="collection">Control collection</param>
        public void DisposeAllControls(Control.ControlCollection collection) {
            // Depth-first: each control's children are disposed before the control itself.
            foreach (Control control in collection) {
                if (control.Controls.Count > 0) {
                    DisposeAllControls(control.Controls);
                    control.Dispose();
                } else {
                    control.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes all components well ordered
        /// </summary>
        /// <param name="collection">Component collection</param>
        public void DisposeAllComponents(System.ComponentModel.ComponentCollection collection) {
            // Recurses into the components of each component's container before disposing the
            // component itself.
            foreach (System.ComponentModel.Component comp in collection) {
                if (comp.Container.Components.Count > 0) {
                    DisposeAllComponents(comp.Container.Components);
                    comp.Dispose();
                } else {
                    comp.Dispose();
                }
            }
        }

        private void InitializeColorComponents() {
            SuspendLayout();
            tlColorPickItem.SuspendLayout();
            try {
                // Old pick controls get AllowDrop turned off before the lists and the panel are
                // cleared.
                DisposeChooser();

                foreach (ColorPickControl control in _pickItemList) {
                    control.AllowDrop = false;
                }

                tlColorPickItem.Controls.Clear();
                _pickItemList.Clear();
                _groupBoxList.Clear();
                // Always eight slots, whatever the number of connected devices. Slots beyond the
                // connected count are named "Device i" with an empty URL in the parentheses.
                int devCount = 8;
                for (int i = 0; i < devCount; i++) {

                    string devName = "";
                    string devUrl = "";

                    if (TpcSystemHolder.TheTpcSystem.Devices.Count > i) {
                        devName = TpcSystemHolder.TheTpcSystem.Devices[i].Info.DeviceName;
                        devUrl = TpcSystemHolder.TheTpcSystem.Devices[i].Info.Url;
                    } else {
                        devName = "Device " + i.ToString();
                        devUrl = "";
                    }

                    GroupBox channelGroup = new GroupBox();
                    channelGroup.AutoSize = false;
                    channelGroup.Text = devName + " (" + devUrl + ")";

                    FlowLayoutPanel pickItems = new FlowLayoutPanel();
                    pickItems.AutoSize = false;
                    pickItems.FlowDirection = FlowDirection.TopDown;
                    // The margin is taken from the new panel, not from each pick control, and is
                    // added per counted item.
                    Padding lastMargin = pickItems.Margin;
                    pickItems.WrapContents = false;
                    pickItems.Dock = DockStyle.Fill;
                    channelGroup.Controls.Add(pickItems);

                    // Sums item heights plus top and bottom margin. With show-all checked, only
                    // active items count. For example, 4 counted items 30 pixels high with margins
                    // of 3 and 3 give 4 × 36 = 144, and the box becomes 164 pixels high.
                    int height = 0;
                    // Scans the engine's whole item array for each of the eight slots, taking
                    // items whose DeviceIndex equals the slot.
                    for (int o = 0; o < ColorPickerEngine.Instance.ColorItemArray.Count; o++) {
                        if (ColorPickerEngine.Instance.ColorItemArray[o].DeviceIndex == i) {
                            ColorPickControl pickControl = new ColorPickControl(ColorPickerEngine.Instance.ColorItemArray[o], 30, _WaveformDisplayBackgroundColor);
                            pickItems.Controls.Add(pickControl);
                            _pickItemList.Add(pickControl);
                            if (cbShowAllChannels.Checked) {
                                if (pickControl.ColorItem != null && pickControl.ColorItem.IsActive) {
                                    height += pickControl.Height + lastMargin.Top + lastMargin.Bottom;
                                }
                            } else {
                                height += pickControl.Height + lastMargin.Top + lastMargin.Bottom;
                            }
                        }
                    }

                    // Width is the caption width plus 20 when the caption is wider than 100,
                    // otherwise 100. A 140-pixel caption gives 160; an 80-pixel one gives 100.
                    if (TextRenderer.MeasureText(channelGroup.Text, Font).Width > 100) {
                        channelGroup.Width = TextRenderer.MeasureText(channelGroup.Text, Font).Width + 20;
                    } else {
                        channelGroup.Width = 100;
                    }

                    pickItems.Height = height + 20;
                    channelGroup.Height = height + 20;
                    // Starts hidden; UpdateColorPickItems decides which boxes to show.
                    channelGroup.Visible = false;
                    _groupBoxList.Add(channelGroup);
                    tlColorPickItem.Controls.Add(channelGroup);
                }
            } finally {
                // Layout is resumed in finally, so it also happens if building the grid throws.
                tlColorPickItem.ResumeLayout();
                ResumeLayout();
            }

        }

        public void DisposeChooser() {

        }

        /// <summary>
        /// Enables or disables the per-input controls, the buttons and the trace list from
        /// IsTemplateActive, and writes the same flag to the engine's EnableInputColor.
        /// </summary>
        private void DisableColorTemplate() {
            EnableAllInputColorItems(IsTemplateActive);

            ColorPickerEngine.Instance.EnableInputColor = IsTemplateActive;

            tlColorPickItem.Enabled = IsTemplateActive;
            cbShowAllChannels.Enabled = IsTemplateActive;
            btDefaultColors.Enabled = IsTemplateActive;
            btLoadTemplate.Enabled = IsTemplateActive;

            EnableTraceColorList(IsTemplateActive);
            cbExtendedColors.Enabled = IsTemplateActive;
            flpColorPickItems.Enabled = IsTemplateActive;
        }

        private void EnableAllInputColorItems(bool value) {
            foreach (ColorPickControl control in _pickItemList) {
                control.Enabled = value;
            }
        }

        private void EnableTraceColorList(bool value) {
            // Each child is cast to ColorPickControl; InitializeColorList adds only such controls
            // to this panel.
            foreach (ColorPickControl control in flpColorPickItems.Controls) {
                control.Enabled = value;
            }
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Texts, sizes and positions come from the form's resources through ApplyResources.
        /// cbShowAllChannels starts checked. btCancel is both the CancelButton and a
        /// DialogResult.Cancel button, so Esc closes the dialog.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputColorChooser));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gbColorFileSettings = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.rbFileStandard = new System.Windows.Forms.RadioButton();
            this.rbFileSpecific = new System.Windows.Forms.RadioButton();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.rbInputStandard = new System.Windows.Forms.RadioButton();
            this.rbInputSpecific = new System.Windows.Forms.RadioButton();
            this.pbInputExample = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.gbColorTemplate = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tlColorPickItem = new System.Windows.Forms.FlowLayoutPanel();
            this.btLoadTemplate = new System.Windows.Forms.Button();
            this.btDefaultColors = new System.Windows.Forms.Button();
            this.cbShowAllChannels = new System.Windows.Forms.CheckBox();
            this.gbColorChooser = new System.Windows.Forms.GroupBox();
            this.tlColorList = new System.Windows.Forms.TableLayoutPanel();
            this.flpColorPickItems = new System.Windows.Forms.FlowLayoutPanel();
            this.cbExtendedColors = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.tbGlobalColorSettingsFile = new System.Windows.Forms.TextBox();
            this.btSelectGlobalColorFile = new System.Windows.Forms.Button();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btClearGlobalColorSettingsFile = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.gbColorFileSettings.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInputExample)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.gbColorTemplate.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.gbColorChooser.SuspendLayout();
            this.tlColorList.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.gbColorFileSettings, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.btOK, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.btCancel, 4, 4);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // gbColorFileSettings
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.gbColorFileSettings, 5);
            this.gbColorFileSettings.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.gbColorFileSettings, "gbColorFileSettings");
            this.gbColorFileSettings.Name = "gbColorFileSettings";
            this.gbColorFileSettings.TabStop = false;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.rbFileStandard, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.rbFileSpecific, 0, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // rbFileStandard
            // 
            resources.ApplyResources(this.rbFileStandard, "rbFileStandard");
            this.rbFileStandard.Name = "rbFileStandard";
            this.rbFileStandard.TabStop = true;
            this.rbFileStandard.UseVisualStyleBackColor = true;
            // 
            // rbFileSpecific
            // 
            resources.ApplyResources(this.rbFileSpecific, "rbFileSpecific");
            this.rbFileSpecific.Name = "rbFileSpecific";
            this.rbFileSpecific.TabStop = true;
            this.rbFileSpecific.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // groupBox1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox1, 5);
            this.groupBox1.Controls.Add(this.tableLayoutPanel6);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.rbInputStandard, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.rbInputSpecific, 0, 1);
            this.tableLayoutPanel6.Controls.Add(this.pbInputExample, 1, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // rbInputStandard
            // 
            resources.ApplyResources(this.rbInputStandard, "rbInputStandard");
            this.rbInputStandard.Name = "rbInputStandard";
            this.rbInputStandard.TabStop = true;
            this.rbInputStandard.UseVisualStyleBackColor = true;
            this.rbInputStandard.CheckedChanged += new System.EventHandler(this.rbInputStandard_CheckedChanged);
            // 
            // rbInputSpecific
            // 
            resources.ApplyResources(this.rbInputSpecific, "rbInputSpecific");
            this.rbInputSpecific.Name = "rbInputSpecific";
            this.rbInputSpecific.TabStop = true;
            this.rbInputSpecific.UseVisualStyleBackColor = true;
            this.rbInputSpecific.CheckedChanged += new System.EventHandler(this.rbInputSpecific_CheckedChanged);
            // 
            // pbInputExample
            // 
            resources.ApplyResources(this.pbInputExample, "pbInputExample");
            this.pbInputExample.Name = "pbInputExample";
            this.tableLayoutPanel6.SetRowSpan(this.pbInputExample, 3);
            this.pbInputExample.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 5);
            this.tableLayoutPanel3.Controls.Add(this.gbColorTemplate, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.gbColorChooser, 2, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // gbColorTemplate
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.gbColorTemplate, 2);
            this.gbColorTemplate.Controls.Add(this.tableLayoutPanel5);
            resources.ApplyResources(this.gbColorTemplate, "gbColorTemplate");
            this.gbColorTemplate.Name = "gbColorTemplate";
            this.gbColorTemplate.TabStop = false;
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.tlColorPickItem, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.btLoadTemplate, 2, 2);
            this.tableLayoutPanel5.Controls.Add(this.btDefaultColors, 2, 1);
            this.tableLayoutPanel5.Controls.Add(this.cbShowAllChannels, 0, 1);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // tlColorPickItem
            // 
            resources.ApplyResources(this.tlColorPickItem, "tlColorPickItem");
            this.tableLayoutPanel5.SetColumnSpan(this.tlColorPickItem, 3);
            this.tlColorPickItem.Name = "tlColorPickItem";
            // 
            // btLoadTemplate
            // 
            resources.ApplyResources(this.btLoadTemplate, "btLoadTemplate");
            this.btLoadTemplate.Name = "btLoadTemplate";
            this.btLoadTemplate.UseVisualStyleBackColor = true;
            this.btLoadTemplate.Click += new System.EventHandler(this.btLoadTemplate_Click);
            // 
            // btDefaultColors
            // 
            resources.ApplyResources(this.btDefaultColors, "btDefaultColors");
            this.btDefaultColors.Name = "btDefaultColors";
            this.btDefaultColors.UseVisualStyleBackColor = true;
            this.btDefaultColors.Click += new System.EventHandler(this.btDefaultColors_Click);
            // 
            // cbShowAllChannels
            // 
            resources.ApplyResources(this.cbShowAllChannels, "cbShowAllChannels");
            this.cbShowAllChannels.Checked = true;
            this.cbShowAllChannels.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbShowAllChannels.Name = "cbShowAllChannels";
            this.cbShowAllChannels.UseVisualStyleBackColor = true;
            this.cbShowAllChannels.CheckedChanged += new System.EventHandler(this.cbShowAllChannels_CheckedChanged);
            // 
            // gbColorChooser
            // 
            this.gbColorChooser.Controls.Add(this.tlColorList);
            resources.ApplyResources(this.gbColorChooser, "gbColorChooser");
            this.gbColorChooser.Name = "gbColorChooser";
            this.gbColorChooser.TabStop = false;
            // 
            // tlColorList
            // 
            resources.ApplyResources(this.tlColorList, "tlColorList");
            this.tlColorList.Controls.Add(this.flpColorPickItems, 0, 0);
            this.tlColorList.Controls.Add(this.cbExtendedColors, 0, 1);
            this.tlColorList.Name = "tlColorList";
            // 
            // flpColorPickItems
            // 
            resources.ApplyResources(this.flpColorPickItems, "flpColorPickItems");
            this.flpColorPickItems.Name = "flpColorPickItems";
            // 
            // cbExtendedColors
            // 
            resources.ApplyResources(this.cbExtendedColors, "cbExtendedColors");
            this.cbExtendedColors.Name = "cbExtendedColors";
            this.cbExtendedColors.UseVisualStyleBackColor = true;
            this.cbExtendedColors.CheckedChanged += new System.EventHandler(this.cbExtendedColors_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox2, 5);
            this.groupBox2.Controls.Add(this.tableLayoutPanel2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tbGlobalColorSettingsFile, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.btSelectGlobalColorFile, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel7, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.btClearGlobalColorSettingsFile, 3, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbGlobalColorSettingsFile
            // 
            resources.ApplyResources(this.tbGlobalColorSettingsFile, "tbGlobalColorSettingsFile");
            this.tbGlobalColorSettingsFile.Name = "tbGlobalColorSettingsFile";
            this.tbGlobalColorSettingsFile.TextChanged += new System.EventHandler(this.tbGlobalColorSettingsFile_TextChanged);
            // 
            // btSelectGlobalColorFile
            // 
            resources.ApplyResources(this.btSelectGlobalColorFile, "btSelectGlobalColorFile");
            this.btSelectGlobalColorFile.Name = "btSelectGlobalColorFile";
            this.btSelectGlobalColorFile.UseVisualStyleBackColor = true;
            this.btSelectGlobalColorFile.Click += new System.EventHandler(this.btSelectGlobalColorFile_Click);
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel7, 4);
            this.tableLayoutPanel7.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.label4, 1, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btClearGlobalColorSettingsFile
            // 
            resources.ApplyResources(this.btClearGlobalColorSettingsFile, "btClearGlobalColorSettingsFile");
            this.btClearGlobalColorSettingsFile.Name = "btClearGlobalColorSettingsFile";
            this.btClearGlobalColorSettingsFile.UseVisualStyleBackColor = true;
            this.btClearGlobalColorSettingsFile.Click += new System.EventHandler(this.btClearGlobalColorSettingsFile_Click);
            // 
            // InputColorChooser
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "InputColorChooser";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.gbColorFileSettings.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInputExample)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.gbColorTemplate.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.gbColorChooser.ResumeLayout(false);
            this.tlColorList.ResumeLayout(false);
            this.tlColorList.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel7.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Shared event handling arguments
        /// </summary>
        public class PreviewEventArgs : EventArgs {
            /// <summary>
            /// A public, mutable flag set by the constructor.
            /// </summary>
            public bool Preview;

            public PreviewEventArgs(bool Preview) {
                this.Preview = Preview;
            }
        }

        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btLoadTemplate;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox gbColorTemplate;
        private GroupBox gbColorFileSettings;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel5;
        /// <summary>
        /// Holds the eight device group boxes built by InitializeColorComponents.
        /// </summary>
        private FlowLayoutPanel tlColorPickItem;
        private CheckBox cbShowAllChannels;
        private Button btDefaultColors;
        private Button btOK;
        private GroupBox gbColorChooser;
        private TableLayoutPanel tlColorList;
        private GroupBox groupBox1;
        private TableLayoutPanel tableLayoutPanel6;
        /// <summary>
        /// Holds the trace color controls built by InitializeColorList.
        /// </summary>
        private FlowLayoutPanel flpColorPickItems;
        private CheckBox cbExtendedColors;
        private Button btCancel;
        private RadioButton rbInputStandard;
        private RadioButton rbInputSpecific;
        private RadioButton rbFileStandard;
        private RadioButton rbFileSpecific;
        private PictureBox pbInputExample;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label2;
        private TextBox tbGlobalColorSettingsFile;
        private Button btSelectGlobalColorFile;
        private TableLayoutPanel tableLayoutPanel7;
        private Label label3;
        private Label label4;
        private Button btClearGlobalColorSettingsFile;


    }
}
