/*
 * Describes one table column: its name, its .NET type and whether it is an autoincrement key.
 * CreateTable and ReadTableStructure use it to build SQL, and DefaultValue supplies the
 * placeholder parameter value for prepared inserts.
 */
using System;


namespace Solrilor.Sqlite
{
    public class SqlColumn
    {
        public SqlColumn(string columnName, Type dataType)
        {
            Name = columnName;
            DataType = dataType;
        }

        /// <summary>
        /// Fixes the type to long, so passing false gives a plain long column.
        /// </summary>
        public SqlColumn(string columnName, bool useAutoincrementPrimaryKey)
            : this(columnName, typeof (long))
        {
            UseAutoincrementPrimaryKey = useAutoincrementPrimaryKey;
        }

        public string Name { get; private set; }

        public bool UseAutoincrementPrimaryKey { get; private set; }

        public Type DataType { get; private set; }

        /// <summary>
        /// Returns the same placeholders CreateTable binds: "-", 0, 0.0 or an empty array. An
        /// autoincrement column reports 0, and any other type throws NotSupportedException.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if(DataType == typeof(string))
                    return "-";
                if (DataType == typeof(long))
                    return 0;
                if (DataType == typeof (double))
                    return 0.0d;
                if (DataType == typeof (byte[]))
                    return new byte[0];
                throw new NotSupportedException("Data type not supported");
            }  
        }

        public override string ToString()
        {
            if (UseAutoincrementPrimaryKey)
                return Name + " -> Primary Key Autoincrement";
            return Name;
        }
    }
}
