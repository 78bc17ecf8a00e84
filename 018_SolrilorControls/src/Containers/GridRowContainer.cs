using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Grid of controls in NrOfRows rows: added controls fill the first column top to bottom, then
    /// the next column (with 2 rows the 3rd control starts column 1). It sizes itself to its
    /// controls; with AutoSizeOnlyHorizontally only its width follows them.
    /// </summary>
    public class GridRowContainer : TableLayoutPanel
    {
        private int _nrOfRows = 1;
        private bool _autoSizeOnlyHorizontally;

        public GridRowContainer()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
            Arrange();
        }

        [DefaultValue(1)]
        public int NrOfRows
        {
            get { return _nrOfRows; }
            set
            {
                _nrOfRows = value < 1 ? 1 : value;
                Arrange();
            }
        }

        [DefaultValue(false)]
        public bool AutoSizeOnlyHorizontally
        {
            get { return _autoSizeOnlyHorizontally; }
            set
            {
                _autoSizeOnlyHorizontally = value;
                PerformLayout();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferred = base.GetPreferredSize(proposedSize);
            if (_autoSizeOnlyHorizontally)
                return new Size(preferred.Width, Height);
            return preferred;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            Arrange();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            Arrange();
        }

        private void Arrange()
        {
            SuspendLayout();
            int columns = (Controls.Count + _nrOfRows - 1) / _nrOfRows;
            RowCount = _nrOfRows;
            ColumnCount = System.Math.Max(1, columns);
            RowStyles.Clear();
            ColumnStyles.Clear();
            for (int row = 0; row < _nrOfRows; row++)
                RowStyles.Add(new RowStyle(SizeType.Percent, 100f / _nrOfRows));
            for (int column = 0; column < ColumnCount; column++)
                ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            for (int i = 0; i < Controls.Count; i++)
                SetCellPosition(Controls[i], new TableLayoutPanelCellPosition(i / _nrOfRows, i % _nrOfRows));
            ResumeLayout();
        }
    }
}
