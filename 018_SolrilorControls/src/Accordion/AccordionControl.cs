/*
 * Arranges a list of Expander controls in a docked TableLayoutPanel: one column for Top or Bottom,
 * one row for Left or Right. A change to the list, a new Direction or a new ExpanderCount leads to
 * ConfigureTable, which rebuilds the table from the current list. ExpanderCount replaces the whole
 * list with new expanders. The list is also exposed for direct edits, which reach the table
 * through its change event.
 */
using Solrilor.Controls.Containers;
using Solrilor.Utils.Collections;
using System.Windows.Forms;

namespace Solrilor.Controls.Accordion
{
    [System.ComponentModel.Designer(typeof(AccordionDesigner))]
    public class AccordionControl : Control
    {
        int _expanderCount = 0;
        TableLayoutPanel _tableLayout = new TableLayoutPanel();
        ExpanderDirection _direction = ExpanderDirection.Left;
        ListWithEvents<Expander> _expanders = new ListWithEvents<Expander>();

        public AccordionControl()
            :base()
        {
            // Subscribed first so that edits to the list, whether from this class or from callers,
            // cause the table to be rebuilt.
            Expanders.SuspendableListChanged += Expanders_ListChanged;

            Direction = ExpanderDirection.Left;
            TableLayout.Dock = DockStyle.Fill;
            Controls.Add(TableLayout);
        }

        void Expanders_ListChanged(object sender, Utils.Collections.ListChangedEventArgs<Expander> e)
        {
            ConfigureTable();
        }

        /// <summary>
        /// Rebuilds from scratch instead of patching: styles and cells are cleared first, so the
        /// table matches the list's current order and count. With an empty list, no expanders are
        /// placed.
        /// </summary>
        private void ConfigureTable()
        {
            TableLayout.ColumnStyles.Clear();
            TableLayout.RowStyles.Clear();
            TableLayout.Controls.Clear();

            switch (Direction)
            {
                // Down has the same value as Top, so it also lands here. For example, three
                // expanders give one full-width column and three AutoSize rows, placed at (0,0),
                // (0,1) and (0,2).
                case ExpanderDirection.Top:
                case ExpanderDirection.Bottom:
                    TableLayout.ColumnCount = 1;
                    TableLayout.RowCount = Expanders.Count;

                    TableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

                    for (int i = 0; i < TableLayout.RowCount; i++)
                    {
                        var style = new RowStyle(SizeType.AutoSize, 0);
                        TableLayout.RowStyles.Add(style);

                        var expander = Expanders[i];
                        TableLayout.Controls.Add(expander, 0, i);
                    }
                    break;
                case ExpanderDirection.Left:
                case ExpanderDirection.Right:
                    // The mirror of the vertical case: one full-height row and one AutoSize column
                    // per expander, so each expander takes only its own width.
                    TableLayout.RowCount = 1;
                    TableLayout.ColumnCount = Expanders.Count;
                    TableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

                    for (int i = 0; i < TableLayout.ColumnCount; i++)
                    {
                        var style = new ColumnStyle(SizeType.AutoSize, 0);
                        TableLayout.ColumnStyles.Add(style);

                        var expander = Expanders[i];
                        TableLayout.Controls.Add(expander, i, 0);
                    }
                    break;
            }
        }

        public TableLayoutPanel TableLayout
        {
            get { return _tableLayout; }
        }

        public ExpanderDirection Direction
        {
            get { return _direction; }
            set
            {
                if (_direction == value)
                    return;

                _direction = value;
                ConfigureTable();
            }
        }

        public int ExpanderCount
        {
            get { return _expanderCount; }
            set
            {
                if (_expanderCount == value)
                    return;

                // A new count throws away every current expander and builds that many new ones,
                // each with the default header text and the current Direction. A count of zero or
                // less leaves none.
                _expanderCount = value;
                Expanders.Clear();
                TableLayout.Controls.Clear();

                for (int i = 0; i < _expanderCount; i++)
                {
                    var expander = new Expander();
                    expander.Text = "Header";
                    expander.Direction = Direction;
                    expander.Dock = DockStyle.Fill;
                    Expanders.Add(expander);
                }

                ConfigureTable();
            }
        }

        public ListWithEvents<Expander> Expanders
        {
            get { return _expanders; }
        }
    }
}
