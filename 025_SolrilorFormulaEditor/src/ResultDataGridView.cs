/*
 * Shows the scalar values of a calculation context in a three-column virtual-mode grid: variable
 * name, formatted value and data type. Setting CalculationContext, FormulaEditorManager or
 * SortAlphabetically calls UpdateResults, which only sets the row count and repaints. The grid
 * then raises CellValueNeeded for each visible cell, and that handler rebuilds the scalar list
 * from the context, sorts it if asked, and formats the one requested cell. Number formatting reads
 * NumberFormat, NumberOfDigits and ShowUnit from the manager, and the Scalar Options dialog edits
 * those settings. Nested lists, dictionaries and arrays are rendered recursively through
 * RenderDataType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Windows.Forms;
using Solrilor.FormulaInterface;
using Solrilor.Licenses;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Color = System.Drawing.Color;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Point = System.Drawing.Point;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using Control = System.Windows.Forms.Control;
using Icon = System.Drawing.Icon;
using DataGridView = System.Windows.Forms.DataGridView;
using FontStyle = System.Drawing.FontStyle;
using Bitmap = System.Drawing.Bitmap;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// User control around one read-only grid that has no stored rows; every cell's text is
    /// computed on demand from CalculationContext.
    /// </summary>
    public class ResultDataGridView : UserControl
    {
        /// <summary>
        /// Backs Id; nothing else in this class reads it.
        /// </summary>
        private string _id;
        /// <summary>
        /// Source of the rows. While it is null, the cell handler and UpdateResults return without
        /// touching the grid.
        /// </summary>
        private IpContext _calculationContext;
        /// <summary>
        /// Supplies the number format, digit count and unit flag used for every numeric rendering,
        /// and is passed to the options dialog.
        /// </summary>
        private FormulaEditorManager _formulaEditorManager;

        private IContainer components;
        private DataGridView dataGridView1;
        /// <summary>
        /// Header menu for the Variable column, holding the Scalar Options item.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        /// <summary>
        /// Header menu for the other columns, holding the sort toggle.
        /// </summary>
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem scalarOptionsToolStripMenuItem;
        /// <summary>
        /// Its Checked state is the only storage for the sort setting; CheckOnClick flips it before
        /// Click fires.
        /// </summary>
        private ToolStripMenuItem sortAlphabeticallyToolStripMenuItem;
        private DataGridViewTextBoxColumn ColumnVariable;
        private DataGridViewTextBoxColumn ColumnValue;
        private DataGridViewTextBoxColumn ColumnDataType;

        /// <summary>
        /// The grid is created inside InitializeComponent, so double buffering can only be enabled
        /// after that call.
        /// </summary>
        public ResultDataGridView()
        {
            InitializeComponent();

            ControlHelper.SetDoubleBuffered(dataGridView1);
        }

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Exposes the inner grid directly, so callers can change its columns or styles from
        /// outside.
        /// </summary>
        public DataGridView GridView
        {
            get { return dataGridView1; }
        }

        #region SortAlphabetically

        /// <summary>
        /// Reads and writes the menu item's Checked flag. The setter calls UpdateResults to
        /// repaint, and the cell handler picks up the new order when it next asks for values.
        /// </summary>
        public bool SortAlphabetically
        {
            get { return sortAlphabeticallyToolStripMenuItem.Checked; }
            set
            {
                sortAlphabeticallyToolStripMenuItem.Checked = value;
                UpdateResults();
            }
        }

        #endregion

        #region CalculationContext

        /// <summary>
        /// Setting a context sizes the grid to its scalar count and repaints. Setting null leaves
        /// the existing rows in place; ClearResults exists to empty them.
        /// </summary>
        public IpContext CalculationContext
        {
            get { return _calculationContext; }
            set
            {
                _calculationContext = value;
                UpdateResults();
            }
        }
        #endregion

        /// <summary>
        /// Must be set before numeric cells render. If it is null, formatting throws inside the
        /// cell handler and the exception is caught, so the cell stays blank.
        /// </summary>
        public FormulaEditorManager FormulaEditorManager
        {
            get { return _formulaEditorManager; }
            set
            {
                _formulaEditorManager = value;
                UpdateResults();
            }
        }

        #region DataGridView Events

        /// <summary>
        /// Only header cells (RowIndex -1) get a menu. Column 0 gets the Scalar Options menu and
        /// columns 1 and 2 get the sort menu. The top-left position (ColumnIndex -1) gets the sort
        /// menu only when the grid has at most one column.
        /// </summary>
        private void dataGridView1_CellContextMenuStripNeeded(object sender, DataGridViewCellContextMenuStripNeededEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                if (e.ColumnIndex > 0 || dataGridView1.Columns.Count <= 1)
                    e.ContextMenuStrip = contextMenuStrip2;
                if (e.ColumnIndex == 0)
                    e.ContextMenuStrip = contextMenuStrip1;
            }
        }

        /// <summary>
        /// In virtual mode this event is the only way cell text reaches the grid, and it fires
        /// again for each visible cell on every repaint or invalidate.
        /// </summary>
        private void dataGridView1_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            UpdateResults(e);
        }

        /// <summary>
        /// PreviewKeyDown runs before the grid handles the copy keystroke, so Ctrl+Shift+C copies
        /// with header text. Any other key, including plain Ctrl+C, switches the mode back to
        /// copying values only.
        /// </summary>
        private void dataGridView1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Shift && e.Control && e.KeyCode == Keys.C)
                dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            else
                dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
        }

        /// <summary>
        /// Opens the options dialog modally, centered on this control. On OK, the three settings
        /// are copied into the shared manager, and only column 1 (Value) is invalidated, because
        /// names and type names do not depend on them.
        /// </summary>
        private void sIPrefixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var options = new ScalarValueOptions(FormulaEditorManager))
            {
                options.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = options.ShowDialog(this);

                if (result == DialogResult.OK)
                {
                    FormulaEditorManager.NumberFormat = options.Format;
                    FormulaEditorManager.NumberOfDigits = options.NumberOfDigits;
                    FormulaEditorManager.ShowUnit = options.ShowUnit;
                    dataGridView1.InvalidateColumn(1);
                }
            }

        }

        /// <summary>
        /// CheckOnClick has already toggled Checked by the time this runs, so the repaint triggered
        /// here sorts by the new state.
        /// </summary>
        private void sortAlphabeticallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateResults();
        }

        #endregion

        #region UpdateResults
        
        /// <summary>
        /// Fills e.Value for one cell. Both the scalar list and the sort are rebuilt on each call,
        /// so the row index always maps into the current context and ordering. Any exception inside
        /// either try block is caught, and the cell then keeps whatever value e held on entry.
        /// </summary>
        private void UpdateResults(DataGridViewCellValueEventArgs e)
        {
            try
            {
                IpContext context = CalculationContext;
                if (context == null)
                {
                    return;
                }
                List<ScalarValueWrapper> list = new List<ScalarValueWrapper>(context.ScalarValues());
                // OrderBy sorts by Name with the default string comparer, and it is stable, so
                // equal names keep their context order.
                if (SortAlphabetically)
                {
                    IEnumerable<ScalarValueWrapper> orderBy = list.OrderBy(s => s.Name);
                    list = new List<ScalarValueWrapper>(orderBy);
                }
                // Covers a row index beyond the current list, for example when the context shrank
                // after RowCount was set; such a cell is left without a value.
                if (e.RowIndex < list.Count)
                {
                    int index = e.RowIndex;
                    ScalarValueWrapper val = list[index];
                    try
                    {
                        if (e.ColumnIndex == 0)
                        {
                            e.Value = val.Name;
                        }
                        else if (e.ColumnIndex == 1)
                        {
                            switch (val.DataType)
                            {
                                case TDataType.dtNumber:
                                    {
                                        string str = "";
                                        // A unit is appended after one space only when ShowUnit is
                                        // on and the unit is non-empty. For example, 2.5 with unit
                                        // "V" renders as the formatted 2.5 followed by " V".
                                        if (FormulaEditorManager.ShowUnit && !string.IsNullOrEmpty(val.Unit))
                                        {
                                            str = " " + val.Unit;
                                        }
                                        e.Value = StringUtils.NumberToString((double)val.Value, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + str;
                                        break;
                                    }
                                case TDataType.dtComplexPair:
                                    {
                                        // A negative imaginary part gets only a space, so the
                                        // formatted negative number supplies its own sign. For
                                        // example, real 1 and imaginary -2 give "1 -2j", and
                                        // imaginary 2 gives "1 + 2j", depending on NumberToString
                                        // output.
                                        string str2 = (val.Complex < 0.0) ? " " : " + ";
                                        e.Value = StringUtils.NumberToString(val.Real, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + str2 + StringUtils.NumberToString(val.Complex, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + "j";
                                        break;
                                    }
                                case TDataType.dtString:
                                    e.Value = val.Value.ToString();
                                    break;
                                case TDataType.dtArray:
                                    {
                                        StringBuilder arrayString = new StringBuilder();
                                        if (val.IsDoubleArray)
                                        {
                                            VirtualArray<double> virtualArray = (VirtualArray<double>)val.Value;
                                            // Shows at most 50 elements, counted from LowerBound.
                                            // For example, LowerBound 1 and Length 120 render
                                            // indices 1 to 50 and then ", ...".
                                            long maxLength = Math.Min(50L, virtualArray.Length);
                                            for (long i = virtualArray.LowerBound; i < virtualArray.LowerBound + maxLength; i++)
                                            {
                                                double value = virtualArray[i];
                                                arrayString.Append(StringUtils.NumberToString(value, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits));
                                                // Puts a separator between elements but not after
                                                // the last one shown.
                                                if (i < virtualArray.LowerBound + maxLength - 1)
                                                {
                                                    arrayString.Append(", ");
                                                }
                                            }
                                            if (maxLength < virtualArray.Length)
                                            {
                                                arrayString.Append(", ...");
                                            }
                                        }
                                        else if (val.IsComplexArray)
                                        {
                                            VirtualArray<Complex> virtualArray2 = (VirtualArray<Complex>)val.Value;
                                            long maxLength2 = Math.Min(50L, virtualArray2.Length);
                                            for (long j = virtualArray2.LowerBound; j < virtualArray2.LowerBound + maxLength2; j++)
                                            {
                                                Complex value2 = virtualArray2[j];
                                                string str3 = (value2.Imaginary < 0.0) ? " " : " + ";
                                                arrayString.Append(StringUtils.NumberToString(value2.Real, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + str3 + StringUtils.NumberToString(value2.Imaginary, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + "j");
                                                if (j < virtualArray2.LowerBound + maxLength2 - 1)
                                                {
                                                    // Complex elements are joined with " , ", while the
                                                    // other array kinds use ", ".
                                                    arrayString.Append(" , ");
                                                }
                                            }
                                            if (maxLength2 < virtualArray2.Length)
                                            {
                                                arrayString.Append(", ...");
                                            }
                                        }
                                        else if (val.IsStringArray)
                                        {
                                            VirtualArray<string> virtualArray3 = (VirtualArray<string>)val.Value;
                                            long maxLength3 = Math.Min(50L, virtualArray3.Length);
                                            for (long k = virtualArray3.LowerBound; k < virtualArray3.LowerBound + maxLength3; k++)
                                            {
                                                arrayString.Append(virtualArray3[k]);
                                                if (k < virtualArray3.LowerBound + maxLength3 - 1)
                                                {
                                                    arrayString.Append(", ");
                                                }
                                            }
                                            if (maxLength3 < virtualArray3.Length)
                                            {
                                                arrayString.Append(", ...");
                                            }
                                        }
                                        else if (val.IsMultidimensionalArray)
                                        {
                                            // Multidimensional arrays go through the generic Array
                                            // branch of RenderDataType.
                                            Array array = (Array)val.Value;
                                            arrayString.Append(RenderDataType(array));
                                        }
                                        e.Value = arrayString.ToString();
                                        break;
                                    }
                                case TDataType.dtList:
                                    {
                                        StringBuilder arrayString2 = new StringBuilder();
                                        List<object> list3 = (List<object>)val.Value;
                                        // Shows at most 50 items with no ellipsis when cut. Every
                                        // shown item except the last gets a trailing comma, so
                                        // three items render as "List(a, b, c)".
                                        long maxLength4 = Math.Min(50, list3.Count);
                                        arrayString2.Append("List(");
                                        for (int l = 0; l < maxLength4; l++)
                                        {
                                            object value3 = list3[l];
                                            RenderDataType(arrayString2, value3, l != maxLength4 - 1);
                                        }
                                        arrayString2.Append(")");
                                        e.Value = arrayString2.ToString();
                                        break;
                                    }
                                case TDataType.dtDictionary:
                                    {
                                        StringBuilder arrayString3 = new StringBuilder();
                                        Dictionary<object, IpValue> dictionary = (Dictionary<object, IpValue>)val.Value;
                                        int num2 = 0;
                                        arrayString3.Append("Dictionary(");
                                        foreach (object key in dictionary.Keys)
                                        {
                                            IpValue ipValue2 = dictionary[key];
                                            // Shows every entry with no cap. A null IpValue, or a
                                            // null Value inside one, renders as an empty string
                                            // through the ?? fallback. The comma goes after every
                                            // entry except the last key.
                                            arrayString3.AppendFormat("({0}, {1})", RenderDataType(key), RenderDataType(ipValue2?.Value ?? ""));
                                            if (num2 < dictionary.Keys.Count - 1)
                                            {
                                                arrayString3.Append(", ");
                                            }
                                            num2++;
                                        }
                                        arrayString3.Append(")");
                                        e.Value = arrayString3.ToString();
                                        break;
                                    }
                                case TDataType.dtDate:
                                    {
                                        DateTime dateTime = (DateTime)val.Value;
                                        // Puts the time first with seven fractional-second digits,
                                        // then the day, month and year separated by dots.
                                        e.Value = dateTime.ToString("HH:mm:ss.fffffff | dd.MM.yyyy");
                                        break;
                                    }
                                case TDataType.dtTimeSpan:
                                    {
                                        TimeSpan timeSpan = (TimeSpan)val.Value;
                                        e.Value = timeSpan.ToString();
                                        break;
                                    }
                                default:
                                    e.Value = val.Value.ToString();
                                    break;
                            }
                        }
                        else if (e.ColumnIndex == 2)
                        {
                            // The Data Type column text comes entirely from the wrapper.
                            e.Value = val.RenderDataTypeHumanized();
                        }
                    }
                    // ReSharper disable once EmptyGeneralCatchClause
#pragma warning disable 168
                    catch (Exception ex)
#pragma warning restore 168
                    {
                    }
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            }
        }

        /// <summary>
        /// Appends one rendered item and optionally a trailing separator, which lets callers decide
        /// where the last comma falls.
        /// </summary>
        private void RenderDataType(StringBuilder sb, object value, bool renderComma)
        {
            sb.Append(RenderDataType(value));
            if (renderComma)
            {
                sb.Append(", ");
            }
        }

        /// <summary>
        /// Turns any nested value into text. The checks run in order, so string and double come
        /// first, and typed VirtualArrays are caught before the generic Array branch. Unknown
        /// non-null types fall through to ToString, and null becomes "".
        /// </summary>
        private string RenderDataType(object value)
        {
            int count;
            bool cancel;
            if (value is string)
            {
                return value.ToString();
            }
            if (value is double d)
            {
                return StringUtils.NumberToString(d, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits);
            }
            if (value is VirtualArray<string>)
            {
                StringBuilder sb = new StringBuilder();
                VirtualArray<string> array = (VirtualArray<string>)value;
                // The loop bound is the absolute index min(50, UpperBound), which is not an
                // element count. LowerBound 0 and UpperBound 100 render indices 0 to 50 (51
                // items), LowerBound 1 renders 1 to 50, and no ellipsis is added.
                for (long i = Math.Min(50L, array.UpperBound), j = array.LowerBound; j <= i; j++)
                {
                    sb.Append(array[j]);
                    if (j != i)
                    {
                        sb.Append(", ");
                    }
                }
                return sb.ToString();
            }
            if (value is VirtualArray<double>)
            {
                StringBuilder sb2 = new StringBuilder();
                VirtualArray<double> array2 = (VirtualArray<double>)value;
                // Uses the same absolute-index bound as the string case, formatting each element
                // with the manager settings.
                for (long k = Math.Min(50L, array2.UpperBound), l = array2.LowerBound; l <= k; l++)
                {
                    double value2 = array2[l];
                    sb2.Append(StringUtils.NumberToString(value2, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits));
                    if (l != k)
                    {
                        sb2.Append(", ");
                    }
                }
                return sb2.ToString();
            }
            if (value is VirtualArray<Complex>)
            {
                StringBuilder sb3 = new StringBuilder();
                VirtualArray<Complex> array3 = (VirtualArray<Complex>)value;
                // Uses the same bound again, and joins with " , " as the top-level complex array
                // rendering does.
                for (long m = Math.Min(50L, array3.UpperBound), n = array3.LowerBound; n <= m; n++)
                {
                    Complex complex = array3[n];
                    string str = (complex.Imaginary < 0.0) ? " " : " + ";
                    sb3.Append(StringUtils.NumberToString(complex.Real, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + str + StringUtils.NumberToString(complex.Imaginary, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits) + "j");
                    if (n != m)
                    {
                        sb3.Append(" , ");
                    }
                }
                return sb3.ToString();
            }
            // Covers arrays not matched above, such as multidimensional ones. The delegate formats
            // each element and sets cancel once 50 elements have been visited. Because cancel is
            // captured by the closure and passed by ref, IterateArray sees the change through the
            // same variable.
            if (value is Array)
            {
                cancel = false;
                count = 0;
                string result = ((Array)value).IterateArray(delegate (object iteratorVal, int[] indices)
                {
                    if (count >= 50)
                    {
                        cancel = true;
                    }
                    count++;
                    if (iteratorVal is double)
                    {
                        return StringUtils.NumberToString((double)iteratorVal, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits);
                    }
                    if (iteratorVal is Complex)
                    {
                        Complex complex2 = (Complex)iteratorVal;
                        string arg = StringUtils.NumberToString(complex2.Real, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits);
                        string arg2 = StringUtils.NumberToString(complex2.Imaginary, FormulaEditorManager.NumberFormat, FormulaEditorManager.NumberOfDigits);
                        if (complex2.Imaginary < 0.0)
                        {
                            return string.Format("{0} {1}j", arg, arg2);
                        }
                        return string.Format("{0} + {1}j", arg, arg2);
                    }
                    // Elements that are neither double nor Complex are returned unchanged, so
                    // IterateArray converts them itself.
                    return iteratorVal;
                }, ref cancel);
                return result;
            }
            // A Waveform is shown only as the fixed word "Trace", never element by element.
            if (value is Waveform)
            {
                return "Trace";
            }
            // Unlike the other complex renderings, this one uses the default double formatting
            // instead of the manager settings, and writes a negative imaginary part as "- |x|".
            // For example, 1-2i renders as "1 - 2j".
            if (value is Complex)
            {
                Complex complex3 = (Complex)value;
                if (complex3.Imaginary < 0.0)
                {
                    return string.Format("{0} - {1}j", complex3.Real, Math.Abs(complex3.Imaginary));
                }
                return string.Format("{0} + {1}j", complex3.Real, complex3.Imaginary);
            }
            // Nested lists are wrapped in braces and rendered recursively with no item cap.
            if (value is List<object>)
            {
                StringBuilder sb4 = new StringBuilder();
                RenderListValue(sb4, value as List<object>);
                return sb4.ToString();
            }
            if (value is Dictionary<object, IpValue>)
            {
                StringBuilder sb5 = new StringBuilder();
                Dictionary<object, IpValue> dictionary = (Dictionary<object, IpValue>)value;
                RenderDictionaryValue(sb5, dictionary);
                return sb5.ToString();
            }
            
            // A DateTime nested in a collection uses the culture-default format, not the fixed
            // pattern used for top-level date values.
            if (value is DateTime)
            {
                return value.ToString();
            }
            // An IpValue is unwrapped one level and its Value converted with ToString, without
            // recursing; a null Value yields "".
            if (value is IpValue)
            {
                IpValue ipValue = (IpValue)value;
                if (ipValue.Value != null)
                {
                    return ipValue.Value.ToString();
                }
                return "";
            }
            if (value != null)
            {
                return value.ToString();
            }
            return "";
        }

        /// <summary>
        /// Wraps entries in braces as "(key, value)" pairs. The values are IpValue, so they take
        /// the IpValue branch of RenderDataType. For example, two entries render as "{(a, 1), (b,
        /// 2)}".
        /// </summary>
        private void RenderDictionaryValue(StringBuilder sb, Dictionary<object, IpValue> dictionary)
        {
            sb.Append("{");

            int count = 0;
            foreach (var key in dictionary.Keys)
            {
                var value = dictionary[key];
                sb.AppendFormat("({0}, {1})", RenderDataType(key), RenderDataType(value));

                if (count < dictionary.Keys.Count - 1)
                {
                    sb.Append(", ");
                }

                count++;
            }

            sb.Append("}");
        }

        /// <summary>
        /// Renders every item recursively inside braces, so a nested list gives nested braces, such
        /// as "{1, {2, 3}}".
        /// </summary>
        private void RenderListValue(StringBuilder sb, List<object> list)
        {
            sb.Append("{");

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                var itemValue = RenderDataType(item);

                sb.Append(itemValue);
                if (i < list.Count - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.Append("}");
        }
        
        /// <summary>
        /// Public entry point that sets the property, whose setter performs the refresh.
        /// </summary>
        public void UpdateResults(IpContext context)
        {
            CalculationContext = context;
        }

        /// <summary>
        /// Sets RowCount to the number of scalars in the context, then Refresh makes the visible
        /// cells request their values again. ResumeLayout sits in finally so layout is restored
        /// even if ScalarValues throws.
        /// </summary>
        private void UpdateResults()
        {
            if (CalculationContext == null)
                return;

            dataGridView1.SuspendLayout();
            try
            {
                var result = new List<ScalarValueWrapper>(CalculationContext.ScalarValues());
                dataGridView1.RowCount = result.Count;
                dataGridView1.Refresh();
            }
            finally
            {
                dataGridView1.ResumeLayout();
            }
        }

        /// <summary>
        /// Setting the context to null makes UpdateResults return early, so the rows are zeroed and
        /// repainted explicitly here.
        /// </summary>
        public void ClearResults()
        {
            CalculationContext = null;
            dataGridView1.RowCount = 0;
            dataGridView1.Refresh();
        }

        #endregion
        /// <summary>
        /// Lets the helper scale the grid first, then hands the same factor to the base scaling.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            WinFormsScalingHelper.ScaleDataGridView(factor, dataGridView1);
            base.ScaleControl(factor, specified);
        }

        /// <summary>
        /// The components container owns both context menus, which were created with it, so
        /// disposing it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup. VirtualMode set to true is what routes all cell text through
        /// CellValueNeeded, and the three grid event handlers plus both menu item Click handlers
        /// are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            dataGridView1 = new DataGridView();
            contextMenuStrip1 = new ContextMenuStrip(components);
            scalarOptionsToolStripMenuItem = new ToolStripMenuItem();
            contextMenuStrip2 = new ContextMenuStrip(components);
            sortAlphabeticallyToolStripMenuItem = new ToolStripMenuItem();
            ColumnVariable = new DataGridViewTextBoxColumn();
            ColumnValue = new DataGridViewTextBoxColumn();
            ColumnDataType = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)dataGridView1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            contextMenuStrip2.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { ColumnVariable, ColumnValue, ColumnDataType });
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new Point(0, 0);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.Size = new Size(214, 324);
            dataGridView1.TabIndex = 7;
            dataGridView1.VirtualMode = true;
            dataGridView1.CellContextMenuStripNeeded += dataGridView1_CellContextMenuStripNeeded;
            dataGridView1.CellValueNeeded += dataGridView1_CellValueNeeded;
            dataGridView1.PreviewKeyDown += dataGridView1_PreviewKeyDown;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { scalarOptionsToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(151, 26);
            // 
            // scalarOptionsToolStripMenuItem
            // 
            scalarOptionsToolStripMenuItem.Name = "scalarOptionsToolStripMenuItem";
            scalarOptionsToolStripMenuItem.Size = new Size(150, 22);
            scalarOptionsToolStripMenuItem.Text = "Scalar Options";
            scalarOptionsToolStripMenuItem.Click += sIPrefixToolStripMenuItem_Click;
            // 
            // contextMenuStrip2
            // 
            contextMenuStrip2.Items.AddRange(new ToolStripItem[] { sortAlphabeticallyToolStripMenuItem });
            contextMenuStrip2.Name = "contextMenuStrip2";
            contextMenuStrip2.Size = new Size(172, 26);
            // 
            // sortAlphabeticallyToolStripMenuItem
            // 
            sortAlphabeticallyToolStripMenuItem.CheckOnClick = true;
            sortAlphabeticallyToolStripMenuItem.Name = "sortAlphabeticallyToolStripMenuItem";
            sortAlphabeticallyToolStripMenuItem.Size = new Size(171, 22);
            sortAlphabeticallyToolStripMenuItem.Text = "Sort alphabetically";
            sortAlphabeticallyToolStripMenuItem.Click += sortAlphabeticallyToolStripMenuItem_Click;
            // 
            // ColumnVariable
            // 
            ColumnVariable.HeaderText = "Variable";
            ColumnVariable.Name = "ColumnVariable";
            ColumnVariable.ReadOnly = true;
            ColumnVariable.Width = 60;
            // 
            // ColumnValue
            // 
            ColumnValue.HeaderText = "Value";
            ColumnValue.Name = "ColumnValue";
            ColumnValue.ReadOnly = true;
            // 
            // ColumnDataType
            // 
            ColumnDataType.HeaderText = "Data Type";
            ColumnDataType.Name = "ColumnDataType";
            ColumnDataType.ReadOnly = true;
            // 
            // ResultDataGridView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Name = "ResultDataGridView";
            Size = new Size(214, 324);
            ((ISupportInitialize)dataGridView1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            contextMenuStrip2.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
