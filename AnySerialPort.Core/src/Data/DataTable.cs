/*
 * Holds a named table whose row and column collections both point back to it, and reports
 * structural changes through events kept in a lazily built EventHandlerList. Column removal,
 * column moves and renames follow a fixed order: a cancelable "-ing" event, then the change under
 * syncRoot, then the "-ed" event, so a handler can veto before anything changes. Adding a row or a
 * column raises only an after-event, and that event fires while the lock is still held.
 * OnColumnNameChanged is internal and has no caller in this class.
 */
namespace AnySerialPort.Data
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    /// <summary>
    /// A table of rows and columns that raises events when its structure changes.
    /// </summary>
    [Serializable]
    public class DataTable
    {
        #region Member Fields
        /// <summary>
        /// Set by the constructor without raising any event; every later change goes through the
        /// TableName setter.
        /// </summary>
        private string tableName;
        /// <summary>
        /// Readonly references created once in the constructor and changed only in place, so the
        /// Rows and Columns getters always hand out the same two objects.
        /// </summary>
        private readonly DataRowCollection rows;
        private readonly DataColumnCollection cols;
        /// <summary>
        /// Handler storage is left out of serialization, so a deserialized table starts with no
        /// subscribers and a null field that the Events getter rebuilds on first use.
        /// </summary>
        [NonSerialized]
        private EventHandlerList events;
        #endregion

        #region Member Events (events)
        /// <summary>
        /// Each key is a distinct object used only for its identity in the EventHandlerList; each
        /// key is paired with a single EventArgs type in both its accessors and its On method,
        /// which keeps the cast in RaiseEvent valid.
        /// </summary>
        private static readonly Object EVENT_COLUMN_ADDED = new object();
        private static readonly Object EVENT_COLUMN_REMOVING = new object();
        private static readonly Object EVENT_COLUMN_REMOVED = new object();
        private static readonly Object EVENT_COLUMN_INDEXCHANGING = new object();
        private static readonly Object EVENT_COLUMN_INDEXCHANGED = new object();
        private static readonly Object EVENT_COLUMN_NAMECHANGED = new object();
        private static readonly Object EVENT_TABLE_NAMECHANGING = new object();
        private static readonly Object EVENT_TABLE_NAMECHANGED = new object();
        private static readonly Object EVENT_ROW_ADDED = new object();

        /// <summary>
        /// Occurs when [column added].
        /// </summary>
        public event EventHandler<DataColumnEventArgs> ColumnAdded
        {
            add { this.Events.AddHandler(EVENT_COLUMN_ADDED, value); }
            remove { this.Events.RemoveHandler(EVENT_COLUMN_ADDED, value); }
        }

        /// <summary>
        /// Occurs when [column removing].
        /// </summary>
        public event EventHandler<DataColumnCancelEventArgs> ColumnRemoving
        {
            add { this.Events.AddHandler(EVENT_COLUMN_REMOVING, value); }
            remove { this.Events.RemoveHandler(EVENT_COLUMN_REMOVING, value); }
        }

        /// <summary>
        /// Occurs when [column removed].
        /// </summary>
        public event EventHandler<DataColumnEventArgs> ColumnRemoved
        {
            add { this.Events.AddHandler(EVENT_COLUMN_REMOVED, value); }
            remove { this.Events.RemoveHandler(EVENT_COLUMN_REMOVED, value); }
        }


        /// <summary>
        /// Occurs when [column index changing].
        /// </summary>
        public event EventHandler<DataColumnCancelEventArgs> ColumnIndexChanging
        {
            add { this.Events.AddHandler(EVENT_COLUMN_INDEXCHANGING, value); }
            remove { this.Events.RemoveHandler(EVENT_COLUMN_INDEXCHANGING, value); }
        }

        /// <summary>
        /// Occurs when [column index changed].
        /// </summary>
        public event EventHandler<DataColumnEventArgs> ColumnIndexChanged
        {
            add { this.Events.AddHandler(EVENT_COLUMN_INDEXCHANGED, value); }
            remove { this.Events.RemoveHandler(EVENT_COLUMN_INDEXCHANGED, value); }
        }

        /// <summary>
        /// Occurs when [column name changed].
        /// </summary>
        public event EventHandler<DataColumnEventArgs> ColumnNameChanged
        {
            add { this.Events.AddHandler(EVENT_COLUMN_NAMECHANGED, value); }
            remove { this.Events.RemoveHandler(EVENT_COLUMN_NAMECHANGED, value); }
        }

        /// <summary>
        /// Occurs when [table name changing].
        /// </summary>
        public event EventHandler<DataTableCancelEventArgs> TableNameChanging
        {
            add { this.Events.AddHandler(EVENT_TABLE_NAMECHANGING, value); }
            remove { this.Events.RemoveHandler(EVENT_TABLE_NAMECHANGING, value); }
        }

        /// <summary>
        /// Occurs when [table name changed].
        /// </summary>
        public event EventHandler<DataTableEventArgs> TableNameChanged
        {
            add { this.Events.AddHandler(EVENT_TABLE_NAMECHANGED, value); }
            remove { this.Events.RemoveHandler(EVENT_TABLE_NAMECHANGED, value); }
        }
        /// <summary>
        /// Occurs when [row added].
        /// </summary>
        public event EventHandler<DataRowEventArgs> RowAdded
        { 
            add { this.Events.AddHandler(EVENT_ROW_ADDED, value); }
            remove { this.Events.RemoveHandler(EVENT_ROW_ADDED, value); }
        }
        #endregion

        /// <summary>
        /// Guards the row and column collections while they change; because it is private, outside
        /// code cannot join these critical sections.
        /// </summary>
        private readonly object syncRoot = new object();

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTable"/> class.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        public DataTable(string tableName)
        {
            // The collections receive this table in their constructors; the name is stored as
            // given, with no check for null or empty.
            this.tableName = tableName;
            cols = new DataColumnCollection(this);
            rows = new DataRowCollection(this);
        }
        #endregion

        #region Properties

        private EventHandlerList Events
        {
            get
            {
                // Created on first subscribe or raise rather than in the constructor, which also
                // covers a deserialized instance whose non-serialized field is null.
                if (this.events == null)
                    this.events = new EventHandlerList();

                return this.events;
            }
        }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>The name of the table.</value>
        public string TableName
        {
            get
            {
                return this.tableName;
            }

            set
            {
                // Handlers receive args built from this table while tableName still holds the old
                // value.
                DataTableCancelEventArgs e = new DataTableCancelEventArgs(this);
                this.OnTableNameChanging(e);

                // If any handler sets Cancel, the name stays unchanged and TableNameChanged is not
                // raised; unlike the collection operations, the setter takes no lock.
                if (!e.Cancel)
                {
                    this.tableName = value;
                    this.OnTableNameChanged(new DataTableEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Gets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public DataRowCollection Rows
        {
            get 
            {
                // The lock covers only the read of the reference; callers that enumerate or change
                // the returned collection do so outside syncRoot.
                lock (this.syncRoot)
                {
                    return rows;
                }
            }
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public DataColumnCollection Columns
        {
            get 
            {
                lock (this.syncRoot)
                {
                    return cols;
                }
            }
        }
        #endregion

        #region Member Methods

        /// <summary>
        /// News the row.
        /// </summary>
        /// <returns></returns>
        public DataRow NewRow()
        {
            // The row is built outside the lock but added and announced inside it, so RowAdded
            // handlers run while syncRoot is held. Another thread calling NewRow, AddColumn or the
            // Rows getter waits until they return, while the same thread may re-enter because
            // Monitor locks are reentrant.
            DataRow row = new DataRow(this);
            lock (this.syncRoot)
            {
                rows.Add(row);
                this.OnRowAdded(new DataRowEventArgs(row));
            }

            return row;
        }

        /// <summary>
        /// Adds the column.
        /// </summary>
        /// <returns></returns>
        public bool AddColumn(string columnName)
        {
            bool ret = false;

            DataColumn col;

            lock (this.syncRoot)
            {
                // The column object is always constructed, but ColumnAdded fires only when the
                // collection's Add returns true; a false result raises nothing and is passed back
                // to the caller.
                col = new DataColumn(this, columnName);
                ret = this.cols.Add(col);
                if (ret)
                    this.OnColumnAdded(new DataColumnEventArgs(col));
            }

            return ret;
        }

        /// <summary>
        /// Removes at.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveRowAt(int index)
        {
            lock (this.syncRoot)
            {
                // Out-of-range indexes, including negatives, are ignored without error, and no
                // event is raised when a row is removed.
                if (index >= 0 && index < this.rows.Count)
                    this.rows.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes at.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveColumnAt(int index)
        {
            // The column is read first so that ColumnRemoving handlers get the exact object about
            // to go and can cancel through e.Cancel before the collection changes.
            DataColumn col = this.cols[index];

            DataColumnCancelEventArgs e = new DataColumnCancelEventArgs(col);
            this.OnColumnRemoving(e);

            if (!e.Cancel)
            {
                lock (this.syncRoot)
                {
                    cols.RemoveAt(index);
                }
                // oldIndex is written after the removal so that ColumnRemoved handlers can still
                // learn the position the column held; this event is raised outside the lock.
                col.oldIndex = index;
                this.OnColumnRemoved(new DataColumnEventArgs(col));
            }
        }


        /// <summary>
        /// Sets the index of the column.
        /// </summary>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="newIndex">The new index.</param>
        internal void SetColumnIndex(int oldIndex, int newIndex)
        {
            // Moves a column by removing it and inserting it again, so newIndex counts positions
            // in the list after the removal. With columns A, B, C, SetColumnIndex(0, 2) first
            // leaves B, C, then inserts A at 2, giving B, C, A. ColumnIndexChanging can cancel the
            // move, and both events run outside the lock.
            DataColumn col = this.cols[oldIndex];
            
            DataColumnCancelEventArgs e = new DataColumnCancelEventArgs(col);
            OnColumnIndexChanging(e);

            if (!e.Cancel)
            {
                lock (this.syncRoot)
                {
                    this.cols.RemoveAt(oldIndex);
                    this.cols.Insert(newIndex, col);
                }

                OnColumnIndexChanged(new DataColumnEventArgs(col));
            }
        }

        #endregion

        #region EventMethods
        /// <summary>
        /// Raises the event registered under the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the event data.</typeparam>
        /// <param name="eventKey">The event key.</param>
        /// <param name="e">The event data.</param>
        private void RaiseEvent<T>(object eventKey, T e) where T : EventArgs
        {
            // Events returns null for a key that has no handlers, which is why the null check is
            // needed. Handlers run synchronously on the caller's thread, with this table as the
            // sender.
            EventHandler<T> eventDelegate = (EventHandler<T>)this.Events[eventKey];
            if (eventDelegate != null)
                eventDelegate(this, e);
        }

        /// <summary>
        /// Called when [column added].
        /// </summary>
        /// <param name="e">The <see cref="DataColumnEventArgs"/> instance containing the event data.</param>
        internal void OnColumnAdded(DataColumnEventArgs e)
        {
            this.RaiseEvent<DataColumnEventArgs>(EVENT_COLUMN_ADDED, e);
        }

        /// <summary>
        /// Called when [column removing].
        /// </summary>
        /// <param name="e">The <see cref="DataColumnCancelEventArgs"/> instance containing the event data.</param>
        internal void OnColumnRemoving(DataColumnCancelEventArgs e)
        {
            this.RaiseEvent<DataColumnCancelEventArgs>(EVENT_COLUMN_REMOVING, e);
        }

        /// <summary>
        /// Called when [column removed].
        /// </summary>
        /// <param name="e">The <see cref="DataColumnEventArgs"/> instance containing the event data.</param>
        internal void OnColumnRemoved(DataColumnEventArgs e)
        {
            this.RaiseEvent<DataColumnEventArgs>(EVENT_COLUMN_REMOVED, e);
        }

        /// <summary>
        /// Called when [column index changing].
        /// </summary>
        /// <param name="e">The <see cref="DataColumnCancelEventArgs"/> instance containing the event data.</param>
        internal void OnColumnIndexChanging(DataColumnCancelEventArgs e)
        {
            this.RaiseEvent<DataColumnCancelEventArgs>(EVENT_COLUMN_INDEXCHANGING, e);
        }

        /// <summary>
        /// Called when [column index changed].
        /// </summary>
        /// <param name="e">The <see cref="DataColumnEventArgs"/> instance containing the event data.</param>
        internal void OnColumnIndexChanged(DataColumnEventArgs e)
        {
            this.RaiseEvent<DataColumnEventArgs>(EVENT_COLUMN_INDEXCHANGED, e);
        }

        /// <summary>
        /// Called when [column name changed].
        /// </summary>
        /// <param name="e">The <see cref="DataColumnEventArgs"/> instance containing the event data.</param>
        internal void OnColumnNameChanged(DataColumnEventArgs e)
        {
            this.RaiseEvent<DataColumnEventArgs>(EVENT_COLUMN_NAMECHANGED, e);
        }

        /// <summary>
        /// Called when [table name changing].
        /// </summary>
        /// <param name="e">The <see cref="DataTableCancelEventArgs"/> instance containing the event data.</param>
        private void OnTableNameChanging(DataTableCancelEventArgs e)
        {
            this.RaiseEvent<DataTableCancelEventArgs>(EVENT_TABLE_NAMECHANGING, e);
        }

        /// <summary>
        /// Called when [table name changed].
        /// </summary>
        /// <param name="e">The <see cref="DataTableEventArgs"/> instance containing the event data.</param>
        private void OnTableNameChanged(DataTableEventArgs e)
        {
            this.RaiseEvent<DataTableEventArgs>(EVENT_TABLE_NAMECHANGED, e);
        }

        private void OnRowAdded(DataRowEventArgs e)
        {
            this.RaiseEvent<DataRowEventArgs>(EVENT_ROW_ADDED, e);
        }
        #endregion
    }
}
