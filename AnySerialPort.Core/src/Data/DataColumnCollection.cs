/*
 * Holds the DataColumns of a DataTable. Add keeps column names unique by exact, case-sensitive
 * comparison, and the name indexer and GetColumnIndex are built on List's Find and IndexOf.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace AnySerialPort.Data
{
    [Serializable()]
    public class DataColumnCollection : List<DataColumn>
    {
        private readonly DataTable table;

        internal DataColumnCollection(DataTable owner)
        {
            this.table = owner;
        }

        public bool Add(DataColumn column)
        {
            // A duplicate name leaves the list unchanged and returns false rather than throwing.
            if (this.Exists(p => p.ColumnName == column.ColumnName))
                return false;
            base.Add(column);
            return true;
        }

        public DataColumn this[string columnName]
        {
            get
            {
                // Find returns null when no column has that name.
                return this.Find(p => p.ColumnName == columnName);
            }
        }

        public int GetColumnIndex(string columnName)
        {
            // An unknown name gives null from the indexer, which the other overload turns into -1.
            return this.GetColumnIndex(this[columnName]);
        }

        public int GetColumnIndex(DataColumn column)
        {
            if (column == null)
                return -1;
            return this.IndexOf(column);
        }
    }
}
