namespace Solrilor.FileExport.UserInterface
{
    using Solrilor.TransPC.Devices.Api2;
    using Solrilor.DataSources;
    using Solrilor.Interfaces.Application;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using Solrilor.FileExport.Ifc;
    using Solrilor.Utils;
    using Solrilor.MeasurementMetaData;
    using Solrilor.Plots;

    /// <summary>
    /// formular zum exportieren von signalen in verschiedene formate.
    /// </summary>
    public partial class FormFileExport : Form
    {
        private IExternalExportElements _externalExportElements = null;
        private Control _specialControl = null;
        private string _title = null;
        private WaveformDisplay _waveformDisplay;

        private Timer _timer;

        /// <summary>
        /// Die Liste aller möglichen Signale
        /// </summary>
        private readonly List<object> _allItems = new List<object>();
        /// <summary>
        /// Die Liste aller möglichen TransPC Signale
        /// </summary>
        private readonly List<object> _inputItems = new List<object>();
        /// <summary>
        /// Die Liste aller möglichen Hdf Dateien
        /// </summary>
        private readonly List<object> _allFileItems = new List<object>();
        /// <summary>
        /// Die Liste aller möglichen Hdf Dateien im rohen 16bit signed Format
        /// </summary>
        private readonly List<object> _rawFileItems = new List<object>();
        /// <summary>
        /// Die Liste aller möglichen Hdf Dateien im (nicht mehr unterstützten) 32bit floating point Format
        /// </summary>
        private readonly List<object> _floatFileItems = new List<object>();
        /// <summary>
        /// Die Liste aller möglichen Referenzsignale
        /// </summary>
        private readonly List<object> _allReferenceItems = new List<object>();
        private IFileExport _fileExport;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFileExport"/> class.
        /// </summary>
        public FormFileExport()
        {
            this.InitializeComponent();
            // The designer caps the factor at 1000; here the cap is raised to long.MaxValue so
            // that ReductionFactor can hold any positive long.
            this.nudFactor.Maximum = long.MaxValue;
            // The base title is saved so the sample count can be appended to it again on each tick
            // without piling up.
            this._title = this.Text;
        }

        /// <summary>
        /// Gets or sets die Sicht der Datei Export DLL auf die Umgebung und die Einstellungen
        /// </summary>
        public IExternalExportElements ExternalExportElements
        {
            get
            {
                return this._externalExportElements;
            }

            set
            {
                this._externalExportElements = value;
                // Assigning null leaves the format list and buttons unchanged. A non-null value
                // rebuilds the format combo box, which through SelectedIndexChanged also activates
                // a format.
                if (this._externalExportElements != null)
                {
                    this.FillList();
                    this.EnableButtons();
                }
            }
        }

        /// <summary>
        /// Gets die ausgewählte Datei DLL
        /// </summary>
        public IFileExport FileExport
        {
            get
            {
                return this._fileExport;
            }
        }

        public WaveformDisplay WaveformDisplay
        {
            get
            {
                return _waveformDisplay;
            }
            set
            {
                _waveformDisplay = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ob die Checkbox "Zwischen Cursor" aktiviert ist
        /// </summary>
        public bool EnableCursors
        {
            get
            {
                return this.radioButtonBetweenCursors.Enabled;
            }

            set
            {
                this.radioButtonBetweenCursors.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ob die Checkbox "Sichtbarer Ausschnitt" aktiviert ist
        /// </summary>
        public bool EnableVisibleSection
        {
            get
            {
                return this.radioButtonVisibleSection.Enabled;
            }

            set
            {
                this.radioButtonVisibleSection.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets welcher der Radiobuttons (Alles / Zwischen Cursor / Sichtbarer Ausschnitt) gesetzt ist
        /// </summary>
        public FileSaveType SaveType
        {
            get
            {
                if (this.radioButtonEverything.Checked)
                {
                    return FileSaveType.Everything;
                }
                else if (this.radioButtonBetweenCursors.Checked)
                {
                    return FileSaveType.BetweenCursors;
                }
                else
                {
                    return FileSaveType.VisibleSection;
                }
            }

            set
            {
                // An option whose radio button is disabled falls back to Everything, so SaveType
                // never reports a range that the user could not pick.
                if (!this.EnableCursors && value == FileSaveType.BetweenCursors)
                {
                    value = FileSaveType.Everything;
                }

                if (!this.EnableVisibleSection && value == FileSaveType.VisibleSection)
                {
                    value = FileSaveType.Everything;
                }

                // All three buttons are set explicitly so that exactly one ends up checked.
                this.radioButtonEverything.Checked = value == FileSaveType.Everything;
                this.radioButtonBetweenCursors.Checked = value == FileSaveType.BetweenCursors;
                this.radioButtonVisibleSection.Checked = value == FileSaveType.VisibleSection;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether die ganze Gruppe mit der gewählten Speicherart enabled ist
        /// </summary>
        public bool EnableSaveType
        {
            get
            {
                return this.groupBox1.Enabled;
            }

            set
            {
                this.groupBox1.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets der Datenreduktionsfaktor
        /// </summary>
        public long ReductionFactor
        {
            get
            {
                return (long)this.nudFactor.Value;
            }

            set
            {
                this.nudFactor.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets die ausgewählte Datenreduktionsart
        /// </summary>
        public DataReductionType DataReductionType
        {
            get
            {
                if (this.comboBoxDataReduction.SelectedIndex < 0)
                {
                    return DataReductionType.None;
                }

                // The combo box item order must match the numeric values of DataReductionType;
                // index 0 is treated as no reduction in
                // comboBoxDataReduction_SelectedIndexChanged.
                return (DataReductionType)this.comboBoxDataReduction.SelectedIndex;
            }

            set
            {
                this.comboBoxDataReduction.SelectedIndex = (int)value;
            }
        }

        /// <summary>
        /// Gets the TableLayoutPanel from the Form
        /// (Needed for the FileConversionDLL)
        /// </summary>
        public TableLayoutPanel TableLayoutPanel
        {
            get
            {
                return this.tableLayoutPanel1;
            }
        }

        /// <summary>
        /// Gets or sets die erweiterung des ausgewählten Dateiformats
        /// </summary>
        public string SelectedFileFormatExtension
        {
            get
            {
                if (this.comboBoxFileFormat.SelectedItem != null)
                {
                    FileFormatItem fileFormat = (FileFormatItem)this.comboBoxFileFormat.SelectedItem;
                    return fileFormat.Extension;
                }

                return "";
            }

            set
            {
                for (int i = 0; i < this.comboBoxFileFormat.Items.Count; i++)
                {
                    FileFormatItem fileFormat = (FileFormatItem)this.comboBoxFileFormat.Items[i];
                    // The extension match ignores case. If no format matches, the current
                    // selection is left unchanged.
                    if (fileFormat.Extension.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        this.comboBoxFileFormat.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Wenn das Formular angezeigt wird, wird die Datenexport-DLL initialisiert
        /// </summary>
        /// <param name="sender">Auslöser des Ereignisses</param>
        /// <param name="e">Alle Ereignisargumente</param>
        private void FormSave_Shown(object sender, EventArgs e)
        {
            if (this.FileExport != null)
            {
                this.FileExport.InitControl();
            }

            // The sample count in the title is polled every 125 ms instead of being driven by
            // events, so changes to the lists, cursors or reduction settings all show up within
            // about an eighth of a second.
            _timer = new Timer();
            _timer.Tick += timer_Tick;
            _timer.Interval = 125;
            _timer.Enabled = true;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            UpdateNrOfPointsExported();
        }

        /// <summary>
        /// Umsetzung OKButton (Export durchführen, wenn noch mind. 1 Datei ausgewählt)
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // At least one signal must be on the right side. The dialog closes with OK only when
            // the active format's CheckOK approves; without a format, OK does nothing.
            if (this.listBox2.Items.Count == 0)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(this, ResFileExport.NoTracesSelectedForSaving, ResFileExport.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (this.FileExport != null)
            {
                if (this.FileExport.CheckOK())
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// ">" Button
        /// Funktiongleich Doppelklick Signalnamen
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void button1_Click(object sender, EventArgs e)
        {
            this.AddListBoxSelection();
        }

        /// <summary>
        /// ">>" Button
        /// Alle Signale auswählen
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void button2_Click(object sender, EventArgs e)
        {
            this.SelectAll();
            this.EnableButtons();
        }

        /// <summary>
        /// "&lt;" Button
        /// Signal wieder entfernen, funktiongleich Doppelklick Signalnamen
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void button3_Click(object sender, EventArgs e)
        {
            this.RemoveListBoxSelection();
        }

        /// <summary>
        /// "&lt;&lt;" Button
        /// Alle Signale wieder entfernen
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void button4_Click(object sender, EventArgs e)
        {
            this.UnselectAll();
            this.EnableButtons();
        }

        /// <summary>
        /// Signalname in linker Listbox wurde doppelt Angeklickt;
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            this.AddListBoxSelection();
        }

        /// <summary>
        /// Signalname in rechter Listbox wurde doppelt angeklickt;
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void listBox2_DoubleClick(object sender, EventArgs e)
        {
            this.RemoveListBoxSelection();
        }

        /// <summary>
        /// Anderung der Auswahl in einer der Listboxen
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableButtons();
        }

        /// <summary>
        /// Anderung Auswahl bei Dateiformat
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void comboBoxFileFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The outgoing format first writes its settings back and removes its special control
            // before the new one is chosen; in the reverse order the old control would stay in row
            // 5 next to the new one.
            this.DoneFileExport();

            int i = this.comboBoxFileFormat.SelectedIndex;
            // An index outside FileExportFormats, including -1 for no selection, leaves no export
            // format active. This relies on the combo box items being in the same order as
            // FileExportFormats, which FillList provides.
            if (0 <= i && i < this.ExternalExportElements.FileExportFormats.Count)
            {
                this._fileExport = this.ExternalExportElements.FileExportFormats[i];
            }
            else
            {
                this._fileExport = null;
            }

            this.InitFileExport();

            if (this._fileExport == null)
            {
                // The remembered format name is stored so FillList can select the same format the
                // next time the dialog opens; an empty name there falls back to the first entry.
                this.ExternalExportElements.LastFileExportType = "";
            }
            else
            {
                this.ExternalExportElements.LastFileExportType = this._fileExport.Info.Name;
            }
        }

        /// <summary>
        /// CancelButton
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Anderung Auswahl bei Datenreduktionsart
        /// </summary>
        /// <param name="sender">Auslösender des Events</param>
        /// <param name="e">Parameter</param>
        private void comboBoxDataReduction_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 means no reduction, so the factor field is disabled there.
            if (this.comboBoxDataReduction.SelectedIndex == 0)
            {
                this.nudFactor.Enabled = false;
            }
            else
            {
                this.nudFactor.Enabled = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_timer != null)
                {
                    // The timer is stopped and unhooked so that no tick reaches the form after it
                    // has been disposed.
                    _timer.Enabled = false;
                    _timer.Tick -= timer_Tick;
                }
                this.DoneFileExport();
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the special control.
        /// </summary>
        private void AddSpecialControl()
        {
            this._specialControl = this.FileExport.CreateSpecialControl();
            this._specialControl.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this._specialControl, 3);
            this._specialControl.Dock = DockStyle.Fill;
            this._specialControl.Name = "specialControl";

            // The special control always goes into row 5 across all three columns; the row is
            // switched to AutoSize so its height follows the control.
            this.tableLayoutPanel1.Controls.Add(this._specialControl, 0, 5);
            this.tableLayoutPanel1.RowStyles[5].SizeType = SizeType.AutoSize;
        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        public void ClearItems()
        {
            this._allItems.Clear();
            this._inputItems.Clear();
            this._allFileItems.Clear();
            this._rawFileItems.Clear();
            this._allReferenceItems.Clear();
        }

        /// <summary>
        /// Adds the source inputs.
        /// </summary>
        /// <param name="list">The list.</param>
        public void AddSourceInputs(IList<Input> list)
        {
            // Adding inputs resets every item list, so inputs must be added before reference and
            // file items. _floatFileItems is not cleared here.
            this.ClearItems();

            foreach (Input input in list)
            {
                // The display name is built from the board address plus the 1-based input number,
                // and is prefixed with the device index.
                string name = string.Format("{0}{1}", input.Board.BoardAddress, input.InputIndex + 1);
                string text = string.Format("{0}.{1}", input.Device.DeviceIndex, name);

                try
                {
                    // A channel name is appended only when it differs from the generated name. A
                    // TransPCException while reading it keeps the plain name.
                    string chname = input.GetMetaDataAttribute("ChName");

                    if (!string.IsNullOrEmpty(chname) && chname != name)
                    {
                        text = string.Format("{0} - {1}", text, chname);
                    }
                }
                catch (TransPCException)
                {
                }

                InputItem inputItem = new InputItem(text, input);

                this._inputItems.Add(inputItem);
                this._allItems.Add(inputItem);
            }
        }

        /// <summary>
        /// Adds the item from reference.
        /// </summary>
        /// <param name="refObj">The reference object.</param>
        public void AddReferenceItem(IReferenceObject refObj)
        {
            this._allItems.Add(refObj);
            this._allReferenceItems.Add(refObj);
        }

        /// <summary>
        /// Adds the hdf item.
        /// </summary>
        /// <param name="def">The definition.</param>
        /// <param name="hasRawData">if set to <c>true</c> [has raw data].</param>
        public void AddFileItem(Tpc5FileDef def, bool hasRawData)
        {
            this._allItems.Add(def);

            this._allFileItems.Add(def);
            if (hasRawData)
            {
                this._rawFileItems.Add(def);
            }
            else
            {
                this._floatFileItems.Add(def);
            }
        }

        /// <summary>
        /// Baut die Listen links und rechts AUfgrund der möglichen Signale,
        /// ausgewähltem Exporttyp und Vorauswahl der Signale im Hauptprogramm
        /// auf.
        /// </summary>
        public void FinishAddingItems()
        {
            // Without a chosen format, every file item is offered.
            if (this.FileExport == null)
            {
                this.RebuildList(false);
            }
            else
            {
                this.RebuildList(this.FileExport.NeedsBinaryData);
            }
        }


        /// <summary>
        /// Rebuild list
        /// </summary>
        /// <param name="needsBinaryData">if set to <c>true</c> binary data is needed.</param>
        private void RebuildList(bool needsBinaryData)
        {
            this.listBox1.Items.Clear();

            foreach (var item in this._inputItems)
            {
                this.listBox1.Items.Add(item);
            }

            // Formats that need binary data offer only raw 16-bit files; the float files are also
            // dropped from the right list, so they cannot stay selected for such a format.
            if (needsBinaryData)
            {
                foreach (var item in this._rawFileItems)
                {
                    this.listBox1.Items.Add(item);
                }

                // Only listBox2 is touched here: the float files were never added to listBox1 in
                // this branch, so they are simply gone from both lists.
                foreach (var item in this._floatFileItems)
                {
                    this.listBox2.Items.Remove(item);
                }
            }
            else
            {
                foreach (var item in this._allFileItems)
                {
                    this.listBox1.Items.Add(item);
                }
            }

            foreach (var item in this._allReferenceItems)
            {
                var referenceItem = (IReferenceObject)item;

                this.listBox1.Items.Add(referenceItem);
            }

            // Anything already on the right side is taken off the left side again, so an item is
            // never shown in both lists after the rebuild.
            foreach (var item in this.listBox2.Items)
            {
                this.listBox1.Items.Remove(item);
            }
        }

        /// <summary>
        /// Gets die liste der ausgewählten Datenquellen
        /// </summary>
        /// <returns>Eine Liste der ausgewählten Datenquellen</returns>
        public IList<object> GetSelectedItems()
        {
            List<object> list = new List<object>();
            foreach (var item in this.listBox2.Items)
            {
                // Files and reference objects are returned as they are; inputs are unwrapped from
                // their InputItem, so callers get Input objects.
                if (item is Tpc5FileDef)
                {
                    list.Add(item);
                }
                else if (item is IReferenceObject)
                {
                    list.Add(item);
                }
                else
                {
                    InputItem inputItem = (InputItem)item;
                    list.Add(inputItem.Input);
                }
            }

            return list;
        }

        /// <summary>
        /// Setzen der Vorauswahl
        /// </summary>
        /// <param name="list"> zuvorgewählten Einträge (im rechten Fenster sollen diese vorhanden sein)</param>
        public void Preselect(IList<object> list)
        {
            foreach (var item in list)
            {
                if (item is Tpc5FileDef)
                {
                    Tpc5FileDef selectedDef = (Tpc5FileDef)item;
                    // A file is matched by path and channel index, not by reference, since the
                    // preselected definition may be a different object from the listed one.
                    foreach (var item2 in this.listBox1.Items)
                    {
                        if (item2 is Tpc5FileDef)
                        {
                            Tpc5FileDef def2 = (Tpc5FileDef)item2;
                            if (selectedDef.FilePath == def2.FilePath)
                            {
                                if (selectedDef.ChannelIndex == def2.ChannelIndex)
                                {
                                    this.Select(item2);
                                    break;
                                }
                            }
                        }

                    }
                }
                else if (item is Input)
                {
                    foreach (var item2 in this.listBox1.Items)
                    {
                        InputItem inputItem2 = item2 as InputItem;
                        if (inputItem2 != null)
                        {
                            // An input is matched by reference against the Input wrapped in each
                            // InputItem. Preselected items that are not found in listBox1 are
                            // skipped.
                            if (inputItem2.Input == item)
                            {
                                this.Select(item2);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Übernimmt ein Item von der linken in die rechte Liste
        /// </summary>
        /// <param name="item">Einzelnes Listitem</param>
        private void Select(object item)
        {
            this.listBox1.Items.Remove(item);
            this.listBox2.Items.Add(item);
        }

        /// <summary>
        /// Übernimmt ein Item von der rechten in die linke Liste
        /// </summary>
        /// <param name="item">Einzelnes Listitem</param>
        private void Unselect(object item)
        {
            this.listBox2.Items.Remove(item);
            int i = 0;
            int k = 0;

            // Walks _allItems in master order up to the item being returned and counts how many of
            // the earlier items are still in listBox1; that count is the insert position, so the
            // left list keeps the original order. It relies on listBox1 holding its items in the
            // same relative order as _allItems, and the loop does not stop on its own if the item
            // is absent from _allItems.
            while (this._allItems[i] != item)
            {
                if (k < this.listBox1.Items.Count)
                {
                    if (this._allItems[i] == this.listBox1.Items[k])
                    {
                        k++;
                    }
                }

                i++;
            }

            // Example: with _allItems = A,B,C,D and listBox1 = A,D, returning C counts A only (B
            // is not in listBox1), so k = 1 and the result is A,C,D.
            this.listBox1.Items.Insert(k, item);
        }

        /// <summary>
        /// Alle Items von der linken in die rechte Liste übernehmen
        /// </summary>
        private void SelectAll()
        {
            // This moves every item from _allItems, so the right list takes the master order; it
            // does not apply the binary-data filter that RebuildList uses.
            this.listBox1.Items.Clear();
            this.listBox2.Items.Clear();

            this.listBox2.Items.AddRange(this._allItems.ToArray());
        }

        /// <summary>
        /// Alle Items von der rechten in die linke Liste übernehmen
        /// </summary>
        private void UnselectAll()
        {
            this.listBox1.Items.Clear();
            this.listBox1.Items.AddRange(this._allItems.ToArray());
            this.listBox2.Items.Clear();
        }

        /// <summary>
        /// ausgewählte Items von der linken in die rechte Liste übernehmen
        /// </summary>
        private void AddListBoxSelection()
        {
            var col1 = this.listBox1.SelectedItems;

            // The selection is copied first because Select and Unselect change the list boxes
            // while the loop runs.
            var items = new object[col1.Count];
            col1.CopyTo(items, 0);

            foreach (var item in items)
            {
                this.Select(item);
            }

            this.EnableButtons();
        }

        /// <summary>
        /// ausgewählte Items von der rechten in die linke Liste übernehmen
        /// </summary>
        private void RemoveListBoxSelection()
        {
            var col2 = this.listBox2.SelectedItems;

            var items = new object[col2.Count];
            col2.CopyTo(items, 0);

            foreach (var item in items)
            {
                this.Unselect(item);
            }

            this.EnableButtons();
        }

        /// <summary>
        /// Buttons aller freigeben/ sperren
        /// je nach dem ob die Listen Items ausgewählt haben
        /// </summary>
        private void EnableButtons()
        {
            this.button1.Enabled = this.listBox1.SelectedItems.Count >= 1;
            this.button3.Enabled = this.listBox2.SelectedItems.Count >= 1;
        }

        /// <summary>
        /// Initialisierung der Datenexport-DLL
        /// </summary>
        private void InitFileExport()
        {
            if (_fileExport != null)
            {
                this.AddSpecialControl();

                // The settings are pushed into the format before InitControl, so the special
                // control that was just created starts with the stored values.
                var exportSettings = ExternalExportElements.GetFileExportSettings(_fileExport.Info.Key);
                _fileExport.SetSettings(exportSettings);
                this.FileExport.InitControl();

                // Called after the format is known because the left list depends on
                // NeedsBinaryData.
                this.RebuildList(this.FileExport.NeedsBinaryData);
            }
        }

        /// <summary>
        /// Counterpart of InitFileExport: it pulls the current values from the active format into
        /// its stored settings, keyed by Info.Key, then drops its control. It is used both on
        /// format change and in Dispose.
        /// </summary>
        private void DoneFileExport()
        {
            if (this._fileExport != null)
            {
                var exportSettings = ExternalExportElements.GetFileExportSettings(_fileExport.Info.Key);
                _fileExport.GetSettings(exportSettings);

                _fileExport.DeleteSpecialControl();
            }
        }

        /// <summary>
        /// Füllen der vorhandenen Zielformat Dlls in die Dropdown box
        /// je nach ausgewählter Dll Dateitypenvorauswahl setzen
        /// </summary>
        private void FillList()
        {
            var fileType = this.ExternalExportElements.LastFileExportType;

            this.comboBoxFileFormat.Items.Clear();

            int indexSelection = -1;
            foreach (var item in this.ExternalExportElements.FileExportFormats)
            {
                FileFormatItem fileFormatItem = new FileFormatItem(item);
                this.comboBoxFileFormat.Items.Add(fileFormatItem);
                if (fileType == item.Info.Name)
                {
                    indexSelection = this.comboBoxFileFormat.Items.Count - 1;
                }
            }

            if (indexSelection >= 0)
            {
                this.comboBoxFileFormat.SelectedIndex = indexSelection;
            }

            if (indexSelection < 0)
            {
                if (this.comboBoxFileFormat.Items.Count > 0)
                {
                    this.comboBoxFileFormat.SelectedIndex = 0;
                }
            }
        }

        private void UpdateNrOfPointsExported()
        {
            if (_waveformDisplay == null) return;
            long samples = 0;

            double min = double.NegativeInfinity;
            double max = double.PositiveInfinity;

            // Everything keeps the infinite bounds, so GetNrOfVisibleSamples is asked for the
            // whole range; the other two modes narrow it to the cursors or to the visible x-axis
            // domain.
            switch (this.SaveType)
            {
                case FileSaveType.BetweenCursors:
                    min = _waveformDisplay?.MainDrawing.CrsA ?? 0;
                    max = _waveformDisplay?.MainDrawing.CrsB ?? 0;
                    break;
                case FileSaveType.VisibleSection:
                    min = _waveformDisplay?.MainDrawing.XAxisDomainValueHolder.Value.First ?? 0;
                    max = _waveformDisplay?.MainDrawing.XAxisDomainValueHolder.Value.Last ?? 0;
                    break;
            }

            // The count is only an estimate for the title bar. Any exception from a data source is
            // swallowed, so the title then shows the partial sum counted up to that point.
            try
            {

                foreach (var item in this.listBox2.Items)
                {
                    if (item is Tpc5FileDef)
                    {
                        var hdf = item as Tpc5FileDef;

                        if (_waveformDisplay != null)
                        {
                            samples += _waveformDisplay.GetNrOfVisibleSamples(hdf.DataSource, min, max);
                        }
                        else if (hdf.DataSource != null)
                        {
                            samples += hdf.DataSource.TotalBlockLength;

                        }
                    }
                    if (item is InputItem)
                    {
                        var inputItem = item as InputItem;

                        if (inputItem.Input != null)
                        {
                            // A fresh data source is opened and disposed for each input on every
                            // tick, so nothing is held open between updates.
                            using (var source = new TpcInputDataSource(inputItem.Input))
                            {
                                if (_waveformDisplay != null)
                                {
                                    samples += _waveformDisplay.GetNrOfVisibleSamples(source, min, max);
                                }
                                else
                                {
                                    samples += source.TotalBlockLength;

                                }
                            }
                        }
                    }
                }
            }
            catch { }
            // Example: 10,000 samples at factor 10 give 1,000 for Cut or Average and 2,000 for
            // MinMax, since MinMax keeps two points per block. A factor of 1 leaves the count
            // unchanged.
            if (this.ReductionFactor > 1)
            {
                switch (this.DataReductionType)
                {
                    case DataReductionType.Cut:
                    case DataReductionType.Average:
                        samples = samples / this.ReductionFactor;
                        break;
                    case DataReductionType.MinMax:
                        samples = (samples / this.ReductionFactor) * 2;
                        break;
                }
            }

            this.Text = _title + string.Format(" ({0:N0} Samples)", Math.Abs(samples));

        }

        #region Klasse und Interface für Listbox links und rechts

        /// <summary>
        /// Liste rechts (und links bei Inputs) anzeigeklasse
        /// (da Inputs von TransPC unbekannt in interface)
        /// </summary>
        private class InputItem
        {
            private string _text;
            private Input _input;

            public InputItem(string text, Input item)
            {
                this._text = text;
                this._input = item;
            }

            public Input Input
            {
                get
                {
                    return this._input;
                }
            }

            public override string ToString()
            {
                return this._text;
            }
        }

        #endregion

        /// <summary>
        /// Container für die Liste der Exportfilter
        /// und deren Anzeige
        /// </summary>
        public class FileFormatItem
        {
            public FileFormatItem(IFileExport fileFormat)
            {
                this.FileFormat = fileFormat;
            }

            public IFileExport FileFormat { get; private set; }


            public string Extension
            {
                get
                {
                    if (this.FileFormat != null)
                    {
                        return this.FileFormat.Info.Key;
                    }
                    return "";
                }
            }

            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            /// <returns>
            /// A string that represents the current object.
            /// </returns>
            public override string ToString()
            {
                return this.FileFormat.Info.Name;
            }
        }
    }
}
