/*
 * Event argument classes that carry the DataColumn an event concerns. One is plain. The other
 * inherits a Cancel flag from CancelEventArgs, which a handler can set to stop the pending action.
 * Both store the column once at construction and expose it read-only.
 */
#region Using Directives

using System;
using System.ComponentModel;

#endregion

namespace AnySerialPort.Data
{
    public class DataColumnEventArgs : EventArgs
    {
        private readonly DataColumn column;

        public DataColumnEventArgs(DataColumn column)
        {
            this.column = column;
        }

        public DataColumn Column
        {
            get
            {
                return this.column;
            }
        }
    }

    public class DataColumnCancelEventArgs : CancelEventArgs
    {
        private readonly DataColumn column;

        public DataColumnCancelEventArgs(DataColumn column)
        {
            this.column = column;
        }

        public DataColumn Column
        {
            get
            {
                return this.column;
            }
        }
    }
}
