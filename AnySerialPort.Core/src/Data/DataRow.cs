/*
 * Holds one row's cell values for an owning DataTable as an object array, sized to the table's
 * column count when the row is created. Cells are reached by position or by column name, and the
 * name is resolved through the table's column collection. Positional access and whole-array swaps
 * take a private lock. Removing a row is handed to the owning table's row collection.
 */
using System;
using System.Collections.Generic;

namespace AnySerialPort.Data
{
    [Serializable]
    public class DataRow
    {
        private readonly object syncRoot = new object();
        private readonly DataTable table;
        /// <summary>
        /// Indexed in column order; the ItemArray getter hands out this same array object, so
        /// writes through it change the row directly.
        /// </summary>
        private object[] itemArray;

        internal DataRow(DataTable owner)
        {
            this.table = owner;
            this.itemArray = new object[this.table.Columns.Count];
        }

        public object this[int index]
        {
            get
            {
                lock (syncRoot)
                {
                    return this.itemArray[index];
                }
            }
            set
            {
                lock (syncRoot)
                {
                    this.itemArray[index] = value;
                }
            }
        }

        public object this[string columnName]
        {
            get
            {
                // A result of -1 from GetColumnIndex means no such column; the exception then
                // names the parameter "column".
                int columnIndex = table.Columns.GetColumnIndex(columnName);
                if (columnIndex == -1)
                    throw new ArgumentOutOfRangeException("column", "column does not exist");
                return this.itemArray[columnIndex];
            }
            set
            {
                int columnIndex = table.Columns.GetColumnIndex(columnName);
                if (columnIndex == -1)
                    throw new ArgumentOutOfRangeException("column", "column does not exist");
                this.itemArray[columnIndex] = value;
            }
        }

        public object[] ItemArray
        {
            get
            {
                lock (syncRoot)
                {
                    return this.itemArray;
                }
            }
            internal set
            {
                lock (syncRoot)
                {
                    this.itemArray = value;
                }
            }
        }

        public DataTable Table
        {
            get { return table; }
        }

        public void Remove()
        {
            this.table.Rows.Remove(this);
        }
    }
}
