/*
 * The same pattern for rows: one EventArgs and one CancelEventArgs subclass, each holding a
 * DataRow fixed at construction and exposed through a read-only property.
 */
#region Using Directives

using System;
using System.ComponentModel;

#endregion

namespace AnySerialPort.Data
{
    public class DataRowEventArgs : EventArgs
    {
        private readonly DataRow row;

        public DataRowEventArgs(DataRow row)
        {
            this.row = row;
        }

        public DataRow Row
        {
            get
            {
                return this.row;
            }
        }
    }

    public class DataRowCancelEventArgs : CancelEventArgs
    {
        private readonly DataRow row;

        public DataRowCancelEventArgs(DataRow row)
        {
            this.row = row;
        }

        public DataRow Row
        {
            get
            {
                return this.row;
            }
        }
    }
}
