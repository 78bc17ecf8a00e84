/*
 * Stores a table side and table name, and resolves the name to a live table once an external
 * element source is attached. After resolution, the name it reports is the table's Title rather
 * than the stored string.
 */
using System;

namespace Solrilor.Plots.Printing
{
    [Serializable]
    public class SplitSaveInfoItem
    {
        private IExternDisplayElements _externDisplayElements;
        private TableSide _side;
        private IGenericScalarTable _table;
        private string _tableName;

        public SplitSaveInfoItem()
        {
        }

        public void SetExternDisplayElement(IExternDisplayElements externDisplayElement)
        {
            _externDisplayElements = externDisplayElement;

            SetTableName();
        }

        /// <summary>
        /// Does nothing until both a source and a non-empty name exist; if a table is found, the
        /// stored name is overwritten with its Title.
        /// </summary>
        private void SetTableName()
        {
            if (_externDisplayElements == null) return;
            if (!String.IsNullOrEmpty(TableName))
            {
                _table = GetTable();
                if (_table != null) _tableName = _table.Title;
            }
        }

        private IGenericScalarTable GetTable()
        {
            if (!String.IsNullOrEmpty(TableName) && _externDisplayElements != null)
                return _externDisplayElements.GetScalarTableByName(TableName);
            return null;
        }

        /// <summary>
        /// Сторона размещения таблицы.
        /// </summary>
        public TableSide Side { get { return _side; } set { _side = value; } }

        /// <summary>
        /// The setter discards any previous table and looks up the new name; without an attached
        /// source the lookup yields null, so the getter returns the raw stored name.
        /// </summary>
        public string TableName { get { return _table == null ? _tableName : _table.Title; } set { _tableName = value; _table = null; _table = GetTable(); } }
    }
}
