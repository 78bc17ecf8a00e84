using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Table of the errors of one formula (one tab of the ErrorControl). A double click on a row
    /// selects the error's text in its editor.
    /// </summary>
    public class ErrorDataGridView : DataGridView
    {
        private readonly BindingList<ErrorItem> _items = new BindingList<ErrorItem>();

        public ErrorDataGridView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            DataSource = _items;
        }

        /// <summary>
        /// Id of the editor element whose errors are shown (e.g. the file name); null for the main
        /// table.
        /// </summary>
        [DefaultValue(null)]
        public string Id { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FormulaEditorManager Manager { get; set; }

        public void AddErrorItem(ErrorItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Removes the errors; with <paramref name="leaveInterpreterErrors"/> the interpreter's
        /// errors stay.
        /// </summary>
        public void ClearErrorItems(bool leaveInterpreterErrors)
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (!leaveInterpreterErrors || !_items[i].IsInterpreterError)
                {
                    _items.RemoveAt(i);
                }
            }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (Manager != null && e.RowIndex >= 0 && e.RowIndex < _items.Count)
            {
                ErrorItem item = _items[e.RowIndex];
                Manager.SelectError(new InterpreterError(Id, item.DateTime, item.LineNr, item.Start, item.Length, item.Message,
                    item.AbsoluteFilepath, item.AdditionalSourceDescription, false));
            }
        }
    }
}
