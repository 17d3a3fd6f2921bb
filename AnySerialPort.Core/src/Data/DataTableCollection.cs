using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace AnySerialPort.Data
{
    /// <summary>
    /// Represents a collection of DataTable objects
    /// </summary>
    [Serializable]
    public class DataTableCollection : List<DataTable>
    {
        public DataTableCollection()
        {
        }

        /// <summary>
        /// Represents the element of the collections
        /// </summary>
        /// <param name="table">An instance of DataTable object</param>
        /// <returns>true if the element is not exists, otherwise false</returns>
        public new bool Add(DataTable table)
        {
            if (Exists(
                delegate(DataTable p) { return p.TableName == table.TableName; }
                ))
                return false;

            base.Add(table);
            return true;
        }

        /// <summary>
        /// Gets a list of table names in this collection
        /// </summary>
        public string[] TableNames
        {
            get
            {
                // Gives names in the order they were added.
                var names = from table in this select table.TableName;

                return names.ToArray<string>();
            }
        }
    }
}
