/*
 * Lets the user pick scalar functions (measurements) for a waveform table, set up to four numeric
 * or cursor parameters, up to four check box options and a reference waveform, and returns them as
 * ColDescr objects. SetModel must be called first: it fills the grouped function list for the
 * waveform mode, fills the waveform combo box and, when editing, restores the stored function into
 * the controls. Selecting a function shows only the controls its parameters need and loads its
 * HTML help. Parameter text is validated on every edit, and GetSelectedFunction reads the controls
 * back into a ColDescr. OK either edits the given function in place or returns the functions
 * gathered with Add.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Help;
using Solrilor.Help.ScalarFunction;
using Solrilor.Plots;
using static Solrilor.Plots.WaveformDisplay;
using Solrilor.ScalarTables.Common;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;
using MsgBox = Solrilor.Utils.Win32.Dialog.MsgBox;
using SFuncID = Solrilor.ScalarTables.Common.SFuncID;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public partial class ScalarFunctionDialog : Form
    {
        /// <summary>
        /// Static, so every dialog instance shares it; it holds the value set by the last
        /// InitializeFunctionList run: None for Normal and Zoom modes, FFT for FFT mode.
        /// </summary>
        public static ScalarFunctionDescription.ScalarType type;

        /// <summary>
        /// Null when adding new functions; when set, OK writes the chosen settings into this same
        /// object rather than creating a new one.
        /// </summary>
        private ColDescr _funcForUpdate;
        /// <summary>
        /// Kept parallel with the rows of lstAddedFunctions: row n describes element n, which
        /// btnRemove relies on.
        /// </summary>
        private List<ColDescr> _newFunctions = new List<ColDescr>();

        /// <summary>
        /// Index i here matches item i of comboBoxWaveform, so a combo selection maps straight to a
        /// waveform.
        /// </summary>
        private List<TpcWaveformBase> _relatedWaveforms;
        /// <summary>
        /// Number of cursor labels allowed beyond A and B; with 2, labels A to D pass validation.
        /// </summary>
        private int _additionalCursors;

        /// <summary>
        /// Slot i of these four arrays belongs to the i-th value parameter or the i-th check box
        /// parameter of the selected function.
        /// </summary>
        private Label[] _paramNameLabels;
        private Label[] _paramUnitLabels;
        private TextBox[] _paramValueTextBoxes;
        private CheckBox[] _paramValueCheckBoxes;
        private List<Control> _allParamControls;

        /// <summary>
        /// Chooses which function list InitializeFunctionList builds.
        /// </summary>
        private WfmSlaveMode _mode;

        private readonly ScalarFunctionComparer _sfComparer = new ScalarFunctionComparer();
        private readonly ScalarFunctionItemComparer _sfItemComparer = new ScalarFunctionItemComparer();

        private readonly SqliteHelpContent _content = new SqliteHelpContent();

        public ScalarFunctionDialog(WfmSlaveMode mode)
        {
            InitializeComponent();
            // The combo box holds enum names as strings, and the NumberFormat property maps them
            // back by name.
            foreach (
                var item in
                    Enum.GetNames(typeof (NumberFormattingMode))
                )
            {
                cbNumberFormat.Items.Add(item);
            }
            _mode = mode; 
            _paramNameLabels = new[] {lblParam1, lblParam2, lblParam3, lblParam4};
            _paramUnitLabels = new[] {lblParam1Unit, lblParam2Unit, lblParam3Unit, lblParam4Unit};
            _paramValueTextBoxes = new[] {txtParam1, txtParam2, txtParam3, txtParam4};
            _paramValueCheckBoxes = new[] {cbParam1, cbParam2, cbParam3, cbParam4};

            // Collected so UpdateFieldsVisibility can hide every parameter control before it shows
            // the ones the function needs.
            _allParamControls = new List<Control>(_paramNameLabels);
            _allParamControls.AddRange(_paramUnitLabels);
            _allParamControls.AddRange(_paramValueTextBoxes);
            _allParamControls.AddRange(_paramValueCheckBoxes);
            _allParamControls.Add(lblWaveformParam);
            _allParamControls.Add(comboBoxWaveform);

            // Loads an empty page so the browser holds a document before any help text is written.
            webBrowser1.Navigate("about:blank");
        }

        public List<ColDescr> NewFunctions
        {
            get { return _newFunctions; }
        }

        public ColDescr UpdatedFunction
        {
            get { return _funcForUpdate; }
        }

        public int NDigits
        {
            get { return (int) numUpDownDigits.Value; }
            set { numUpDownDigits.Value = value; }
        }

        public NumberFormattingMode NumberFormat
        {
            get
            {
                foreach (var item in Enum.GetNames(typeof(NumberFormattingMode)))
                {
                    if (cbNumberFormat.SelectedItem.ToString().Equals(item))
                    {
                         return (NumberFormattingMode) Enum.Parse(typeof (NumberFormattingMode), item);
                    }
                }
                return NumberFormattingMode.NDigitsFloat;
            }
            // The item is found by name, as the enum has several names for one value.
            set
            {
                cbNumberFormat.SelectedItem = value.ToString();
            }
        }

        #region Handling UI events

        /// <summary>
        /// Any change rechecks all four boxes, not just the sender, so each box's error icon
        /// matches the current function's rules.
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            foreach (var textBox in _paramValueTextBoxes)
            {
                CheckText(textBox);
            }
        }

        /// <summary>
        /// With functions already gathered by Add, OK returns only those and the current selection
        /// is not added. A failure in GetSelectedFunction shows a message and leaves DialogResult
        /// unset, so the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (_newFunctions.Count == 0)
                {
                    var scFunc = GetSelectedFunction();
                    // In the Viewer version, a disabled function closes the dialog as Cancel, so
                    // nothing is added or changed.
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Viewer && !ScalarFunctionDescription.IsFunctionEnabled(scFunc.SFuncID))
                    {

                        DialogResult = DialogResult.Cancel;
                        return;
                    }

                    if (_funcForUpdate != null)
                    {
                        // Fields are copied into the existing object so holders of that reference
                        // see the edit; the name is copied only for user-specific functions, whose
                        // name comes from the description.
                        _funcForUpdate.SFuncID = scFunc.SFuncID;
                        _funcForUpdate.Params = scFunc.Params;
                        _funcForUpdate.ParamsCheckbox = scFunc.ParamsCheckbox;
                        _funcForUpdate.RefWaveform = scFunc.RefWaveform;
                        _funcForUpdate.NDigits = scFunc.NDigits;
                        _funcForUpdate.EngineeringMode = scFunc.EngineeringMode;
                        _funcForUpdate.NumberFormat = scFunc.NumberFormat;
                        if (scFunc.SFuncID == SFuncID.UserSpecific)
                        {
                            _funcForUpdate.Name = scFunc.Name;
                        }
                    }
                    else
                    {
                        _newFunctions.Add(scFunc);
                    }
                }

                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            catch (Exception exc)
            {
                MsgBox.Show(exc.Message, "Error");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// The list row shows header text, digits and number format; the same ColDescr is appended
        /// to _newFunctions at the same index.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                var scFunc = GetSelectedFunction();
                lstAddedFunctions.Items.Add(scFunc.HeaderText+ "\tDigits: " + scFunc.NDigits+ "\tNumber Format: " + scFunc.NumberFormat);
                _newFunctions.Add(scFunc);
            }
            catch (Exception exc)
            {
                MsgBox.Show(exc.Message, "Error");
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when no row is selected, and then nothing is removed.
                var index = lstAddedFunctions.SelectedIndex;
                if (index >= 0)
                {
                    lstAddedFunctions.Items.RemoveAt(index);
                    _newFunctions.RemoveAt(index);
                }
            }
            catch (Exception exc)
            {
                MsgBox.Show(exc.Message, "Error");
            }
        }

        /// <summary>
        /// Visibility is set first because it writes each visible box's default value; the boxes
        /// are then checked against the newly selected function's rules.
        /// </summary>
        private void lstScalarFunctions_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFieldsVisibility();

            foreach (var textBox in _paramValueTextBoxes)
            {
                CheckText(textBox);
            }
        }

        /// <summary>
        /// http and https links open outside the dialog and navigation is cancelled. If
        /// Process.Start throws, the error is ignored and Cancel stays false, so the browser loads
        /// the link itself. Other addresses, such as the page created by setting DocumentText, load
        /// normally.
        /// </summary>
        private void WebBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {

            
            String url = e.Url.ToString();
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                try
                {
                    Process.Start(url);
                    e.Cancel = true;
                }
                catch (Exception)
                {

                }
            }

            
        }

        #endregion

        #region Initializing and working with UI

        /// <summary>
        /// Order matters: the function list must exist before UpdateControl searches it for the
        /// edited function. A null waveform sequence counts as empty. InitializeFunctionList
        /// appends to the list without clearing it.
        /// </summary>
        public void SetModel(ColDescr funcDescr, IEnumerable<TpcWaveformBase> waveforms, int nAddCrs)
        {
            if (waveforms == null) waveforms = new List<TpcWaveformBase>();

            _relatedWaveforms = new List<TpcWaveformBase>(waveforms);
            // Only waveforms with ShowColorBox are offered as a reference.
            _relatedWaveforms.RemoveAll(w => !w.ShowColorBox);
            _funcForUpdate = funcDescr;
            _additionalCursors = nAddCrs;
            InitializeFunctionList();
            UpdateFieldsVisibility();
            UpdateControl(_relatedWaveforms);
        }


        private void InitializeFunctionList()
        {
            // Normal and Zoom modes get an "All Functions" group plus one group per named function
            // group. FFT mode gets only the "All Functions" group. Any other mode leaves the list
            // empty and type unchanged.
            if (_mode == WfmSlaveMode.Normal || _mode == WfmSlaveMode.Zoom)
            {
                type = ScalarFunctionDescription.ScalarType.None;
                // Sorted by each description's ToString text with a culture-aware string
                // comparison.
                object[] ytFunctions = ScalarFunctionDescription.FunctionListYT;
                Array.Sort(ytFunctions, _sfComparer);

                var allFunctionsItems = new List<ListBoxItem>();
                foreach (ScalarFunctionDescription ytFunction in ScalarFunctionDescription.FunctionListYT)
                {
                    if (ytFunction.ID != SFuncID.None)
                    {
                        // Functions that are not enabled are still listed, carrying their enabled
                        // flag.
                        allFunctionsItems.Add(new ListBoxItem(ytFunction, ScalarFunctionDescription.IsFunctionEnabled(ytFunction.ID)));
                    }
                }
                // The None entry is placed first in the group after None is skipped in the loop,
                // so it appears once, at the top.
                allFunctionsItems.Insert(0, new ListBoxItem(ScalarFunctionDescription.NoneFunc));

                var groupAllFunctions = new ListBoxGroup("All Functions", allFunctionsItems);
                lstScalarFunctions.Items.Add(groupAllFunctions);

                List<SFuncGroup> groups = new List<SFuncGroup>(ScalarFunctionDescription.Groups);
                // Groups are ordered by name with culture-aware CompareTo.
                groups.Sort((x, y) => x.Name.CompareTo(y.Name));
                foreach (SFuncGroup group in groups)
                {
                    var listGroup = new ListBoxGroup(group.Name);
                    foreach (var itemID in group.Items)
                    {
                        ScalarFunctionDescription ytFunction = ScalarFunctionDescription.FromId(itemID);
                        // IDs that FromId cannot resolve are skipped, so a group can show fewer
                        // items than it lists.
                        if (ytFunction != null)
                        {
                            listGroup.Items.Add(new ListBoxItem(ytFunction, ScalarFunctionDescription.IsFunctionEnabled(ytFunction.ID)));
                        }
                    }
                    listGroup.Items.Sort(_sfItemComparer);
                    lstScalarFunctions.Items.Add(listGroup);
                }
            }
            else if (_mode == WfmSlaveMode.FFT)
            {
                type = ScalarFunctionDescription.ScalarType.FFT;
                object[] fftFunctions = ScalarFunctionDescription.FunctionListFFT;
                Array.Sort(fftFunctions, _sfComparer);

                var allFunctionsItems = new List<ListBoxItem>();
                foreach (ScalarFunctionDescription fftFunction in ScalarFunctionDescription.FunctionListFFT)
                {
                    if (fftFunction.ID != SFuncID.None)
                    {
                        allFunctionsItems.Add(new ListBoxItem(fftFunction, ScalarFunctionDescription.IsFunctionEnabled(fftFunction.ID)));
                    }
                }
                allFunctionsItems.Insert(0, new ListBoxItem(ScalarFunctionDescription.NoneFunc));

                var groupAllFunctions = new ListBoxGroup("All Functions", allFunctionsItems);
                lstScalarFunctions.Items.Add(groupAllFunctions);
            }
        }
        
        /// <summary>
        /// The waveforms are offered as a reference, shown by legend text.
        /// </summary>
        private void UpdateControl(IEnumerable<TpcWaveformBase> waveforms)
        {
            // Entries are added in the order of the given list, which SetModel passes as
            // _relatedWaveforms, keeping the indices aligned.
            comboBoxWaveform.Items.Clear();
            foreach (var waveform in waveforms)
            {
                comboBoxWaveform.Items.Add(waveform.LegendText);
            }

            if (_funcForUpdate != null)
            {
                int currentIndex = -1;

                // For None only the first group, "All Functions", is searched. A None item at
                // position 0 gives row 1.
                if (_funcForUpdate.SFuncID == SFuncID.None)
                {
                    var groupAllFunctions = lstScalarFunctions.Items[0] as ListBoxGroup;
                    if (groupAllFunctions != null)
                        for (int i = 0; i < groupAllFunctions.Items.Count; ++i)
                        {
                            var scFunc = groupAllFunctions.Items[i].Item as ScalarFunctionDescription;
                            if (scFunc != null && scFunc.ID == _funcForUpdate.SFuncID)
                            {
                                lstScalarFunctions.SwitchGroupExpandedState(0);
                                currentIndex = i + 1;
                                break;
                            }
                        }
                }
                else
                {
                    // The search runs from the last group backwards, so a function that is also in
                    // a named group is selected there rather than in "All Functions". The row is
                    // group index plus item index plus one: item 3 of group 2 gives 6.
                    for (int i = lstScalarFunctions.Items.Count - 1; i >= 0; --i)
                    {
                        var group = lstScalarFunctions.Items[i] as ListBoxGroup;
                        if (group != null)
                        {
                            for (int j = 0; j < group.Items.Count; ++j)
                            {
                                var scFunc = group.Items[j].Item as ScalarFunctionDescription;
                                if (scFunc != null && scFunc.ID == _funcForUpdate.SFuncID)
                                {
                                    lstScalarFunctions.SwitchGroupExpandedState(i);
                                    currentIndex = i + j + 1;
                                    break;
                                }
                            }

                            if (currentIndex != -1)
                                break;
                        }
                    }
                }

                lstScalarFunctions.SelectedIndex = currentIndex;

                // Runs before the stored values are written, because it fills each visible box
                // with the parameter's default; reversed, the defaults would overwrite the stored
                // values.
                UpdateFieldsVisibility();

                // Assumes Params and ParamsCheckbox each hold at least four entries, one for each
                // slot.
                txtParam1.Text = _funcForUpdate.Params[0].ToString();
                txtParam2.Text = _funcForUpdate.Params[1].ToString();
                txtParam3.Text = _funcForUpdate.Params[2].ToString();
                txtParam4.Text = _funcForUpdate.Params[3].ToString();

                cbParam1.Checked = _funcForUpdate.ParamsCheckbox[0];
                cbParam2.Checked = _funcForUpdate.ParamsCheckbox[1];
                cbParam3.Checked = _funcForUpdate.ParamsCheckbox[2];
                cbParam4.Checked = _funcForUpdate.ParamsCheckbox[3];

                // Matched by Equals on the waveform description; if nothing matches, the combo box
                // keeps no selection.
                if (_funcForUpdate.RefWaveform != null)
                {
                    for (int i = 0; i < _relatedWaveforms.Count; ++i)
                    {
                        if (_funcForUpdate.RefWaveform.Equals(_relatedWaveforms[i].GetDescription()))
                        {
                            comboBoxWaveform.SelectedIndex = i;
                            break;
                        }
                    }
                }

                // NumericUpDown throws if the stored digit count lies outside its range, whose
                // Maximum is 16.
                numUpDownDigits.Value = _funcForUpdate.NDigits;

                NumberFormat = _funcForUpdate.NumberFormat;
            }
        }

        /// <summary>
        /// A leading letter is taken as the label in upper case: "b2" gives 'B'. Otherwise a whole
        /// string between 0 and 255 is read as a 1-based cursor number: "3" gives char 3, plus 'A'
        /// minus 1, which is 'C'. Results outside A to Z, such as "0" or "27", and empty input give
        /// defaultValue.
        /// </summary>
        private char StrToCursorChar(string s, char defaultValue)
        {
            if (s == null || string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }

            char readable = s.ToUpperInvariant().ToCharArray()[0];
            if ('A' <= readable && readable <= 'Z')
            {
                return readable;
            }

            byte value = 0;
            if (Byte.TryParse(s, out value))
            {
                var ascii = new System.Text.ASCIIEncoding();
                char[] asciiChars = ascii.GetChars(new byte[] { value });
                readable = (char)(asciiChars[0] + 'A' - 1);
                if ('A' <= readable && readable <= 'Z')
                {
                    return readable;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Parses with the current culture, like CheckText, so text that passed validation is read
        /// back as the same number; null or unparsable text gives defaultValue.
        /// </summary>
        private double StrToDouble(string s, double defaultValue)
        {
            if (s == null) return defaultValue;

            double value;
            if (!Double.TryParse(s, out value)) return defaultValue;
            return value;
        }

        #region Validate

        /// <summary>
        /// For cursor functions only the first character counts: with _additionalCursors 1, "c"
        /// passes and "E" or an empty box fails. Other functions need text that parses as a double
        /// in the current culture. An empty error string clears the box's icon.
        /// </summary>
        private void CheckText(TextBox textBox)
        {
            var listBoxItem = lstScalarFunctions.SelectedItem as ListBoxItem;
            ScalarFunctionDescription scFuncDescr = null;
            if (listBoxItem != null)
            {
                scFuncDescr = listBoxItem.Item as ScalarFunctionDescription;
            }

            bool isCorrect = false;
            if (scFuncDescr != null && scFuncDescr.IsCursorFunction)
            {
                if (textBox.Text.Length >= 1)
                {
                    var cursorLabel = textBox.Text.ToUpperInvariant().ToCharArray()[0];
                    if (('A' <= cursorLabel) && (cursorLabel <= ('B' + _additionalCursors)))
                    {
                        isCorrect = true;
                    }
                }
            }
            else
            {
                double d;
                isCorrect = System.Double.TryParse(textBox.Text, out d);
            }

            errorProvider1.SetError(textBox, isCorrect ? "" : "Invalid parameter.");
        }

        private ColDescr GetSelectedFunction()
        {
            // Последняя проверка введенных значений
            foreach (Control control in tableLayoutPanel1.Controls)
            {
                if (control.Visible && !String.IsNullOrEmpty(errorProvider1.GetError(control)))
                    throw new Exception("Invalid parameter.");
            }

            var listBoxItem = lstScalarFunctions.SelectedItem as ListBoxItem;
            if (listBoxItem == null)
                throw new Exception("Invalid function.");
            var scFuncDescr = listBoxItem.Item as ScalarFunctionDescription;
            if (scFuncDescr == null)
                throw new Exception("Invalid function.");

            ColDescr func;
            if (scFuncDescr.ID != SFuncID.UserSpecific)
                func = new ColDescr(scFuncDescr.ID);
            else
                func = new ColDescr(scFuncDescr.ID, scFuncDescr.Name);

            // Slots the function does not use stay at 0 and false. Values are boxed ints by
            // default, but chars or doubles once filled.
            var funcParams = new object[] { 0, 0, 0, 0 }; // Params Array
            var checkboxParams = new[] { false, false, false, false }; // Params Checkbox Array

            int paramI = 0;
            int checkboxI = 0;

            // Waveform, check box and value parameters have separate counters, so parameters
            // [value, checkbox, value] read txtParam1, cbParam1 and txtParam2.
            // UpdateFieldsVisibility uses the same slot order and must stay in step.
            foreach (SFuncParam param in scFuncDescr.Parameters)
            {
                if (param is SFuncWaveformParam)
                {
                    var selectedIndex = comboBoxWaveform.SelectedIndex;
                    if (selectedIndex >= 0)
                    {
                        // Stores the waveform's description, which UpdateControl later matches
                        // against each waveform to restore the selection.
                        func.RefWaveform = _relatedWaveforms[selectedIndex].GetDescription();
                    }
                    else
                    {
                        func.RefWaveform = null;
                    }
                }
                else if (param is SFuncCheckBoxParam)
                {
                    checkboxParams[checkboxI] = _paramValueCheckBoxes[checkboxI].Checked;
                    checkboxI++;
                }
                else
                {
                    // Cursor indexation
                    if (scFuncDescr.IsCursorFunction)
                        funcParams[paramI] = StrToCursorChar(_paramValueTextBoxes[paramI].Text, (char)param.Value);
                    else
                        funcParams[paramI] = StrToDouble(_paramValueTextBoxes[paramI].Text, (double)param.Value);

                    paramI++;
                }
            }

            func.Params = funcParams;
            func.ParamsCheckbox = checkboxParams;
            func.NDigits = (int)numUpDownDigits.Value;
            func.NumberFormat = NumberFormat;

            return func;
        }

        #endregion

        /// <summary>
        /// Every parameter control is hidden first, so only the selected function's parameters end
        /// up visible. Group headers or no selection clear the help page and leave Add enabled as
        /// before.
        /// </summary>
        private void UpdateFieldsVisibility()
        {
            foreach (var control in _allParamControls)
            {
                control.Visible = false;
            }

            var listBoxItem = lstScalarFunctions.SelectedItem as ListBoxItem;
            if (listBoxItem == null)
            {
                SetHtmlHelp(null);
                return;
            }

            var scFuncDescr = listBoxItem.Item as ScalarFunctionDescription;
            if (scFuncDescr == null)
            {
                SetHtmlHelp(null);
                return;
            }

            SetHtmlHelp(scFuncDescr.ID.ToString());

            btnAdd.Enabled = true;

            // A disabled function shows its help but no parameter controls, and Add is turned off.
            if (!ScalarFunctionDescription.IsFunctionEnabled(scFuncDescr.ID))
            {
                btnAdd.Enabled = false;
                return;
            }

            int paramI = 0;
            int checkboxI = 0;

            foreach (SFuncParam param in scFuncDescr.Parameters)
            {
                if (param is SFuncWaveformParam)
                {
                    lblWaveformParam.Visible = true;
                    comboBoxWaveform.Visible = true;
                    lblWaveformParam.Text = param.Name;
                }
                else if (param is SFuncCheckBoxParam)
                {
                    _paramValueCheckBoxes[checkboxI].Visible = true;
                    _paramValueCheckBoxes[checkboxI].Text = param.Name;
                    checkboxI++;
                }
                else
                {
                    _paramNameLabels[paramI].Visible = true;
                    _paramUnitLabels[paramI].Visible = true;
                    _paramValueTextBoxes[paramI].Visible = true;
                    _paramNameLabels[paramI].Text = param.Name;
                    _paramUnitLabels[paramI].Text = param.Unit;
                    // Writing the default fires TextChanged, which revalidates the boxes.
                    _paramValueTextBoxes[paramI].Text = param.Value.ToString();

                    // Pads the error icon past the unit label width plus 6 pixels so the icon is
                    // not drawn over the unit text.
                    errorProvider1.SetIconPadding(
                        _paramValueTextBoxes[paramI],
                        _paramUnitLabels[paramI].Width + 6);
                    paramI++;
                }
            }
        }

        private void SetHtmlHelp(string name)
        {
            // Help is looked up by the function ID's enum name; a null name or a missing entry
            // shows an empty page.
            var key = new SourceContentKey(name);
            if (name != null && _content.ScalarFunctions.ContainsKey(key))
            {
                ScalarfunctionDescription scalarFunction = _content.ScalarFunctions[key];
                String htmlText = HtmlHelper.CreateScalarHtml(scalarFunction);
                // Opens the document afresh and replaces the history entry, so switching functions
                // does not build up back navigation. The encoding is set to UTF-8 before the new
                // HTML is loaded. Without a browser engine (Mono) there is no Document; the
                // browser then shows the text itself.
                if (webBrowser1.Document != null)
                {
                    var documentStream = webBrowser1.Document.OpenNew(replaceInHistory: true);
                    documentStream.Encoding = "utf-8";
                }
                webBrowser1.DocumentText = htmlText;
            }
            else
            {
                webBrowser1.DocumentText = "<html><body></body></html>";
            }
        }
        #endregion


        #region ScalarFunctionComparer
        /// <summary>
        /// Компаратор для сортировки списка функций по имени
        /// </summary>
        internal sealed class ScalarFunctionComparer : IComparer<object>
        {
            public int Compare(object a, object b)
            {
                return string.Compare(a.ToString(), b.ToString());
            }
        }

        /// <summary>
        /// Orders items inside each named group by ToString text, using the same culture-aware
        /// comparison as the comparer above.
        /// </summary>
        internal sealed class ScalarFunctionItemComparer : IComparer<ListBoxItem>
        {
            public int Compare(ListBoxItem a, ListBoxItem b)
            {
                return string.Compare(a.ToString(), b.ToString());
            }
        }
        #endregion
    }
}
