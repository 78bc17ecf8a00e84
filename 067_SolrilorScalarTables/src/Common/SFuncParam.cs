/*
 * Three types live here. SFuncParam holds a name, unit and value for a scalar function argument,
 * with virtual hooks that return empty defaults. ConditionalBackColor keeps three index-aligned
 * lists (comparison, threshold, colour) and picks a background colour for a numeric result.
 * ConditionalBackColorDialog edits a ConditionalBackColor: assigning its ConditionalBackColor
 * property fills the rows, and OK rebuilds the conditions from those rows in row order. The dialog
 * tracks each row's controls in four parallel lists, where list index i sits in table row i + 1,
 * below the header row.
 */
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils.Win32.Dialog;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Solrilor.ScalarTables.Common
{
    /// <summary>
    /// Scalar functions arguments has one or more number of arguments.
    /// By default if they are static classes and not user-defined , this always works fine.
    /// But in case user make own dynamic library with scalar function, it does not always contain default SFuncParam derived class,
    /// or it creates an entire new derived class.
    /// To easy the function argument validation and establish them communication with the main program, SFuncParam should know
    /// a little about client's arguments, hence GetControl, CheckControl, UpdateValue functions are made virtual.
    /// To support Clone also added.
    /// </summary>
    public class SFuncParam
    {
        /// <summary>
        /// SFuncParam are used to store user scalar function input as a constants.
        /// </summary>
        protected string _name;
        /// <summary>
        /// Unit name of the value.
        /// </summary>
        protected string _unit;
        /// <summary>
        /// Value in unit protected variable.
        /// </summary>
        protected object _value;

        /// <summary>
        /// Stores the three arguments as given; the value is not checked or converted here.
        /// </summary>
        public SFuncParam(string name, string unit, object value)
        {
            _name = name;   
            _unit = unit;
            _value = value;
        }

        /// <summary>
        /// Parameter name.
        /// </summary>
        public virtual string Name 
        { 
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Parameter unit.
        /// </summary>
        public virtual string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// Parameter value.
        /// </summary>
        [XmlElement("DoubleValue", typeof(double))]
        [XmlElement("CursorValue", typeof(int))]
        [XmlElement("TraceDescValue", typeof(TraceDescription))]
        public virtual object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Returns a description of the SFuncParam.
        /// </summary>
        public virtual ScalarFunctionParameterDesc GetDescription()
        {
            // Copies the three fields into a new description, so SetDescription on the result
            // restores the same name, unit and value.
            ScalarFunctionParameterDesc ret = new ScalarFunctionParameterDesc();
            ret.Name = _name;
            ret.Unit = _unit;
            ret.Value = _value;
            return ret;
        }

        /// <summary>
        /// Loads SFuncParam from a description.
        /// </summary>
        /// <param name="desc"></param>
        public virtual void SetDescription(ScalarFunctionParameterDesc desc)
        {
            _name = desc.Name;
            _unit = desc.Unit;
            _value = desc.Value;
        }

        /// <summary>
        /// Converts value to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null value makes this throw a NullReferenceException.
            return _value.ToString();
        }

        /// <summary>
        /// Returns user defined control which used for input of the function arguments.
        /// </summary>
        /// <returns></returns>
        public virtual Control GetControl(WaveformDisplay referenceWfD)
        {
            // The base class supplies no input control and returns null; a derived parameter type
            // has to override this to offer one.
            return null;
        }

        /// <summary>
        /// Function used to check whether the control is valid by WfD, and the recent input for the function value.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public virtual bool CheckControl(Control control)
        {
            // The base implementation reports every control as invalid.
            return false;
        }

        /// <summary>
        /// Convert WfD input into a function internal argument representation. 
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public virtual bool UpdateValue(Control control)
        {
            // The base implementation changes nothing and returns false.
            return false;
        }

        public virtual SFuncParam Clone()
        {
            // The base class returns null rather than a copy, so callers get a real copy only from
            // a type that overrides this.
            return null;
        }
    }
    
    /// <summary>
    /// Holds an ordered list of conditions. Entry i of _comparisons, _values and _backColors
    /// together form one condition, so the three lists must keep equal lengths.
    /// </summary>
    [Serializable]
    public class ConditionalBackColor
    {
        private List<ComparisonType> _comparisons;
        private List<double> _values;                                                   // variables to compare to
        private List<Solrilor.DataSources.ColorDescription> _backColors;
        private bool _masterEnable;

        /// <summary>
        /// A new instance has no conditions and is enabled, so GetBackColor returns the default
        /// colour until conditions are added.
        /// </summary>
        public ConditionalBackColor()
        {
            _comparisons = new List<ComparisonType>();
            _values = new List<double>();
            _backColors = new List<Solrilor.DataSources.ColorDescription>();
            _masterEnable = true;
        }

        /// <summary>
        /// Appends to all three lists together, which keeps index i pointing at the same condition
        /// in each.
        /// </summary>
        public void AddCondition(ComparisonType comparison, double value, System.Drawing.Color backColor)
        {
            _comparisons.Add(comparison);
            _values.Add(value);
            _backColors.Add((Solrilor.DataSources.ColorDescription)backColor);
        }

        /// <summary>
        /// Replaces the lists with new ones instead of clearing them, so a list obtained earlier
        /// through Comparisons, Values or BackColors keeps its old entries.
        /// </summary>
        public void ClearConditions()
        {
            _comparisons = new List<ComparisonType>();
            _values = new List<double>();
            _backColors = new List<Solrilor.DataSources.ColorDescription>();
        }

        /// <summary>
        /// Walks the conditions from last to first and lets every match overwrite the result, so
        /// the lowest-index matching condition wins. Example: [IsAbove 5 → red, Always → blue]
        /// gives red for 7 (blue at i = 1, then red at i = 0) and blue for 3. Disabled and unknown
        /// types fall to default and never match; with MasterEnable false the default colour is
        /// returned at once.
        /// </summary>
        public System.Drawing.Color GetBackColor(double value, System.Drawing.Color defaultColor)
        {
            System.Drawing.Color toReturn = defaultColor;

            if (!_masterEnable)
                return toReturn;

            for (int i = _comparisons.Count - 1; i >= 0; --i)
            {
                switch (_comparisons[i])
                {
                    case ComparisonType.IsAbove:
                        if (value > _values[i])
                            toReturn = (System.Drawing.Color)_backColors[i];
                        break;
                    case ComparisonType.IsBelow:
                        if (value < _values[i])
                            toReturn = (System.Drawing.Color)_backColors[i];
                        break;
                    case ComparisonType.HasError:
                        // A NaN result counts as an error; NaN also fails both IsAbove and IsBelow
                        // comparisons, so only HasError or Always conditions can colour it.
                        if (double.IsNaN(value))
                            toReturn = (System.Drawing.Color)_backColors[i];
                        break;
                    case ComparisonType.Always:
                        toReturn = (System.Drawing.Color)_backColors[i];
                        break;
                    default:
                        break;
                }
            }

            return toReturn;
        }

        public ConditionalBackColor Copy()
        {
            // The copy gets its own three lists filled from this instance, so adding or clearing
            // conditions on one does not change the other.
            ConditionalBackColor toReturn = new ConditionalBackColor();
            toReturn.Comparisons.AddRange(_comparisons);
            toReturn.BackColors.AddRange(_backColors);
            toReturn.Values.AddRange(_values);
            toReturn.MasterEnable = _masterEnable;
            return toReturn;
        }

        public List<ComparisonType> Comparisons
        {
            get { return _comparisons; }
            set { _comparisons = value; }
        }

        public List<double> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        public List<Solrilor.DataSources.ColorDescription> BackColors
        {
            get { return _backColors; }
            set { _backColors = value; }
        }

        public bool MasterEnable
        {
            get { return _masterEnable; }
            set { _masterEnable = value; }
        }

    }

    public class ConditionalBackColorDialog : Form
    {
        /// <summary>
        /// The four lists below are parallel: element i of each belongs to the same condition row,
        /// shown in table row i + 1.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Forms.Button> _btnRemoveList;
        private System.Collections.Generic.List<System.Windows.Forms.ComboBox> _cBoxConditionList;
        private System.Collections.Generic.List<System.Windows.Forms.TextBox> _tBoxValueList;
        private System.Collections.Generic.List<Owf.Controls.Office2007ColorPicker> _clrBackColorList;
        private ConditionalBackColor _conditionalBackColor;

        #region windows
        private System.ComponentModel.IContainer components = null;
        private Owf.Controls.Office2007ColorPicker clrBackColor1;
        private System.Windows.Forms.TableLayoutPanel tableLayout;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblCondition;
        private System.Windows.Forms.Label lblBackColor;
        private System.Windows.Forms.ComboBox cBoxCondition1;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button dummyButton;
        private System.Windows.Forms.Panel scrollPanel;
        private System.Windows.Forms.Label lblValue;
        private System.Windows.Forms.TextBox tBoxValue1;
        private System.Windows.Forms.CheckBox chkBoxMasterEnable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        #endregion

        
        /// <summary>
        /// The designer-built first row is registered as list index 0. dummyButton stands in for
        /// that row's remove button, and no Click handler is attached to it, so the first row is
        /// never removed through btnRemove_Click.
        /// </summary>
        public ConditionalBackColorDialog()
        {
            InitializeComponent();
            
            _btnRemoveList = new System.Collections.Generic.List<System.Windows.Forms.Button>();
            _btnRemoveList.Add(dummyButton); // add a dummy because the first row is the one with the add button
            
            _cBoxConditionList = new System.Collections.Generic.List<System.Windows.Forms.ComboBox>();
            _cBoxConditionList.Add(cBoxCondition1);

            _tBoxValueList = new System.Collections.Generic.List<System.Windows.Forms.TextBox>();
            _tBoxValueList.Add(tBoxValue1);

            _clrBackColorList = new System.Collections.Generic.List<Owf.Controls.Office2007ColorPicker>();
            _clrBackColorList.Add(clrBackColor1);
        }

        public ConditionalBackColor ConditionalBackColor
        {
            get { return _conditionalBackColor; }
            // Setting the property fills the rows at once, so it is meant to be assigned while the
            // dialog still has only its designer-built row.
            set { _conditionalBackColor = value; InitializeControls(); }
        }

        /// <summary>
        /// Fill form with ConditionalBackColor
        /// </summary>
        private void InitializeControls()
        {
            // Row i must already exist when it is filled; each pass except the last adds the next
            // row. With zero conditions nothing is filled, the first row keeps its designer
            // defaults and only the master checkbox is set.
            int count = _conditionalBackColor.Comparisons.Count;
            for (int i = 0; i < count; ++i)
            {
                // Uses the enum value as the combo index, which matches FillConditionsComboBox
                // adding the types in numeric order 0 to 4.
                _cBoxConditionList[i].SelectedIndex = (int)_conditionalBackColor.Comparisons[i];
                _tBoxValueList[i].Text = _conditionalBackColor.Values[i].ToString();
                _clrBackColorList[i].Color = (System.Drawing.Color)_conditionalBackColor.BackColors[i];
                //if it's the last row, don't add a new line
                if (i != count - 1)
                    AddNewConditionLine();
            }
            chkBoxMasterEnable.Checked = _conditionalBackColor.MasterEnable;
        }

        private void AddNewConditionLine()
        {
            // Layout is suspended while the row count, the add button's row and four new controls
            // change, then resumed and laid out once at the end.
            tableLayout.SuspendLayout();
            
            //add new row
            tableLayout.RowCount += 1;
            tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            
            // move add button to a new row
            int newRowIndex = tableLayout.GetCellPosition(btnAdd).Row;
            // The new controls go into the row the add button just left. Example: with the add
            // button in row 2, it moves to row 3 and the new controls fill row 2, which becomes
            // list index 1.
            tableLayout.SetRow(btnAdd, newRowIndex + 1);

            //create new controls
            System.Windows.Forms.Button btnRemove = new System.Windows.Forms.Button();
            btnRemove.Anchor = System.Windows.Forms.AnchorStyles.None;
            btnRemove.BackgroundImage = ResScalarFunctions.remove;
            btnRemove.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnRemove.Size = new System.Drawing.Size(21, 21);
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += new System.EventHandler(btnRemove_Click);

            System.Windows.Forms.ComboBox cBoxCondition = new System.Windows.Forms.ComboBox();
            cBoxCondition.Anchor = System.Windows.Forms.AnchorStyles.None;
            cBoxCondition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cBoxCondition.FormattingEnabled = true;
            cBoxCondition.Size = cBoxCondition1.Size;
            FillConditionsComboBox(cBoxCondition);
            // Five items are added, so a new row starts on index 4, the ComparisonType with value
            // 4.
            cBoxCondition.SelectedIndex = cBoxCondition.Items.Count - 1; //select the last item

            System.Windows.Forms.TextBox tBoxValue = new System.Windows.Forms.TextBox();
            tBoxValue.Anchor = System.Windows.Forms.AnchorStyles.None;
            tBoxValue.Size = tBoxValue1.Size;
            tBoxValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            Owf.Controls.Office2007ColorPicker clrBackColor = new Owf.Controls.Office2007ColorPicker();
            clrBackColor.Anchor = System.Windows.Forms.AnchorStyles.None;
            clrBackColor.Color = System.Drawing.Color.White;
            clrBackColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            clrBackColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            clrBackColor.FormattingEnabled = true;
            clrBackColor.Items.AddRange(new object[] {"Color"});
            clrBackColor.Size = new System.Drawing.Size(43, 21);

            //add controls to tablelayout
            tableLayout.Controls.Add(btnRemove, 0, newRowIndex);//index organized for changing the "Add" Button
            // The new controls take columns 0 to 3, the same layout as the designer-built first
            // row.
            tableLayout.Controls.Add(cBoxCondition, 1, newRowIndex);
            tableLayout.Controls.Add(tBoxValue, 2, newRowIndex);
            tableLayout.Controls.Add(clrBackColor, 3, newRowIndex);
            
            // add new items to lists - they should correspond to the row they are inserted into
            _btnRemoveList.Add(btnRemove);
            _cBoxConditionList.Add(cBoxCondition);
            _tBoxValueList.Add(tBoxValue);
            _clrBackColorList.Add(clrBackColor);

            
            tableLayout.ResumeLayout();
            tableLayout.PerformLayout();
        }

        private void FillConditionsComboBox(System.Windows.Forms.ComboBox cBox)
        {
            // Item index equals the ComparisonType value; btnOk_Click casts SelectedIndex back to
            // the enum and depends on this order.
            for (int i = 0; i < 5; ++i)
            {
                string type = GetComparisonTypeString((ComparisonType)i);
                cBox.Items.Add(type);
            }
        }


        /// <summary>
        /// Gets the standard strings for the combobox
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetComparisonTypeString(ComparisonType type)
        {
            switch (type)
            {
                case ComparisonType.IsAbove:
                    return ResScalarFunctions.ElseIfResultIsAbove;
                case ComparisonType.IsBelow:
                    return ResScalarFunctions.ElseIfResultIsBelow;
                case ComparisonType.Always:
                    return ResScalarFunctions.Else;
                case ComparisonType.Disabled:
                    return ResScalarFunctions.Disabled;
                case ComparisonType.HasError:
                    return ResScalarFunctions.FunctionHasError;
                default:
                    // Only shown for an integer that matches none of the handled ComparisonType
                    // values.
                    return "Error, Type Not Found";
            }

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and returns Cancel to the caller.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Conditions are rebuilt from scratch in row order, so the top row gets the highest
            // priority in GetBackColor.
            _conditionalBackColor.ClearConditions();

            for (int i = 0; i < _cBoxConditionList.Count; ++i)
            {
                ComparisonType type = (ComparisonType)_cBoxConditionList[i].SelectedIndex;
                // SelectedIndex -1 means the combo has no selection; such a row is skipped rather
                // than saved.
                if (type == (ComparisonType)(-1))
                    continue;

                System.Drawing.Color backColor = _clrBackColorList[i].Color;

                double value;
                // For Disabled, Always and HasError the text is ignored; a failed double.TryParse
                // leaves value at 0 and the condition is still added. TryParse uses the current
                // culture's number format.
                if (!double.TryParse(_tBoxValueList[i].Text, out value) &&
                     type != ComparisonType.Disabled &&
                    type != ComparisonType.Always &&
                    type != ComparisonType.HasError)
                {
                    // The dialog stays open, but the conditions were already cleared, so at this
                    // point the object holds only the rows read before the bad one.
                    MsgBox.Show("Invalid entry.");
                    return;
                }
                _conditionalBackColor.AddCondition(type, value, backColor);
            }

            _conditionalBackColor.MasterEnable = chkBoxMasterEnable.Checked;

            // Only reached when every row parsed, so OK means the object now mirrors the rows and
            // the checkbox.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddNewConditionLine();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            //get the row that the sender is in
            //the row is +1 because the row 0 contains the headers
            int indexToRemove = tableLayout.GetRow((Control)sender) - 1;

            //remove all those controls from lists and tablelayout and dispose them
            Owf.Controls.Office2007ColorPicker clr = _clrBackColorList[indexToRemove];
            // Each control is taken out of its list and the table, then disposed, because removing
            // it from the table alone does not dispose it.
            _clrBackColorList.Remove(clr);
            tableLayout.Controls.Remove(clr);
            clr.Dispose();

            System.Windows.Forms.TextBox txt = _tBoxValueList[indexToRemove];
            _tBoxValueList.Remove(txt);
            tableLayout.Controls.Remove(txt);
            txt.Dispose();

            System.Windows.Forms.ComboBox cBox = _cBoxConditionList[indexToRemove];
            _cBoxConditionList.Remove(cBox);
            tableLayout.Controls.Remove(cBox);
            cBox.Dispose();

            System.Windows.Forms.Button btn = _btnRemoveList[indexToRemove];
            _btnRemoveList.Remove(btn);
            tableLayout.Controls.Remove(btn);
            btn.Dispose();

            //move down all remaining controls 1 row
            for (int i = indexToRemove; i < _cBoxConditionList.Count; ++i)
            {
                // After the removal, the rows below the gap move up one, so list index i again
                // sits in table row i + 1.
                tableLayout.SetRow(_btnRemoveList[i], i + 1); //the +1 here is to be consistent with the visual index and the rowstyles index
                tableLayout.SetRow(_cBoxConditionList[i], i + 1);//same reason
                tableLayout.SetRow(_tBoxValueList[i], i + 1);//same
                tableLayout.SetRow(_clrBackColorList[i], i + 1);//and same again
            }

            //move up the add button 1 row
            tableLayout.SetRow(btnAdd, tableLayout.RowCount - 2);//the -2 here is to be consistent with the visual index and the rowstyles index(remove the dummy button and the header row count)

            //remove the last row
            tableLayout.RowStyles.RemoveAt(tableLayout.RowCount - 1);
            // RowCount and RowStyles shrink together, matching the one row and one style that
            // AddNewConditionLine adds.
            tableLayout.RowCount -= 1;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only what the designer registered, such as clrBackColor1; rows
            // added at runtime are children of tableLayout and are disposed along with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the initial layout: headers in row 0, the first condition row (dummy button,
        /// condition, value, colour) in row 1 and the add button in row 2, with texts and sizes
        /// taken from resources. OK is the accept button and Cancel the cancel button, and the
        /// master checkbox starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalBackColorDialog));
            this.clrBackColor1 = new Owf.Controls.Office2007ColorPicker(this.components);
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblCondition = new System.Windows.Forms.Label();
            this.lblValue = new System.Windows.Forms.Label();
            this.lblBackColor = new System.Windows.Forms.Label();
            this.cBoxCondition1 = new System.Windows.Forms.ComboBox();
            this.tBoxValue1 = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.dummyButton = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.scrollPanel = new System.Windows.Forms.Panel();
            this.chkBoxMasterEnable = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayout.SuspendLayout();
            this.scrollPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // clrBackColor1
            // 
            resources.ApplyResources(this.clrBackColor1, "clrBackColor1");
            this.clrBackColor1.Color = System.Drawing.Color.White;
            this.clrBackColor1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.clrBackColor1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.clrBackColor1.FormattingEnabled = true;
            this.clrBackColor1.Items.AddRange(new object[] {
            resources.GetString("clrBackColor1.Items")});
            this.clrBackColor1.Name = "clrBackColor1";
            // 
            // tableLayout
            // 
            resources.ApplyResources(this.tableLayout, "tableLayout");
            this.tableLayout.Controls.Add(this.clrBackColor1, 3, 1);
            this.tableLayout.Controls.Add(this.lblCondition, 1, 0);
            this.tableLayout.Controls.Add(this.lblValue, 2, 0);
            this.tableLayout.Controls.Add(this.lblBackColor, 3, 0);
            this.tableLayout.Controls.Add(this.cBoxCondition1, 1, 1);
            this.tableLayout.Controls.Add(this.tBoxValue1, 2, 1);
            this.tableLayout.Controls.Add(this.btnAdd, 0, 2);
            this.tableLayout.Controls.Add(this.dummyButton, 0, 1);
            this.tableLayout.Name = "tableLayout";
            // 
            // lblCondition
            // 
            resources.ApplyResources(this.lblCondition, "lblCondition");
            this.lblCondition.Name = "lblCondition";
            // 
            // lblValue
            // 
            resources.ApplyResources(this.lblValue, "lblValue");
            this.lblValue.Name = "lblValue";
            // 
            // lblBackColor
            // 
            resources.ApplyResources(this.lblBackColor, "lblBackColor");
            this.lblBackColor.Name = "lblBackColor";
            // 
            // cBoxCondition1
            // 
            resources.ApplyResources(this.cBoxCondition1, "cBoxCondition1");
            this.cBoxCondition1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxCondition1.FormattingEnabled = true;
            this.cBoxCondition1.Items.AddRange(new object[] {
            resources.GetString("cBoxCondition1.Items"),
            resources.GetString("cBoxCondition1.Items1"),
            resources.GetString("cBoxCondition1.Items2"),
            resources.GetString("cBoxCondition1.Items3"),
            resources.GetString("cBoxCondition1.Items4")});
            this.cBoxCondition1.Name = "cBoxCondition1";
            // 
            // tBoxValue1
            // 
            resources.ApplyResources(this.tBoxValue1, "tBoxValue1");
            this.tBoxValue1.Name = "tBoxValue1";
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.BackgroundImage = global::Solrilor.ScalarTables.ResScalarFunctions.add;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // dummyButton
            // 
            resources.ApplyResources(this.dummyButton, "dummyButton");
            this.dummyButton.Name = "dummyButton";
            this.dummyButton.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // scrollPanel
            // 
            resources.ApplyResources(this.scrollPanel, "scrollPanel");
            this.scrollPanel.Controls.Add(this.tableLayout);
            this.scrollPanel.Name = "scrollPanel";
            // 
            // chkBoxMasterEnable
            // 
            resources.ApplyResources(this.chkBoxMasterEnable, "chkBoxMasterEnable");
            this.chkBoxMasterEnable.Checked = true;
            this.chkBoxMasterEnable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBoxMasterEnable.Name = "chkBoxMasterEnable";
            this.chkBoxMasterEnable.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.scrollPanel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.chkBoxMasterEnable);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Name = "panel1";
            // 
            // ConditionalBackColorDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ConditionalBackColorDialog";
            this.ShowIcon = false;
            this.tableLayout.ResumeLayout(false);
            this.tableLayout.PerformLayout();
            this.scrollPanel.ResumeLayout(false);
            this.scrollPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }

}
