/*
 * Wraps a List<LogEntry> behind the IList<LogEntry> interface, taking a private lock around every
 * read and write so that log entries can be added and read from different threads. Each call is
 * atomic by itself, but a sequence such as reading Count and then indexing can still see the list
 * change between the two calls. Enumeration works on a copy taken under the lock, so the lock is
 * never held while the caller iterates.
 */
namespace AnySerialPort.Log
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using AnySerialPort.Log;

    /// <summary>
    /// LogEntry list.
    /// </summary>
    public class LogEntryCollection : IList<LogEntry>
    {
        /// <summary>
        /// Accessed only inside syncRoot, and assigned once in the constructor.
        /// </summary>
        private List<LogEntry> items;
        /// <summary>
        /// Private, so callers cannot hold this lock across several calls; any compound operation
        /// needs its own coordination.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="LogEntryCollection"/> class.
        /// </summary>
        public LogEntryCollection()
        {
            this.items = new List<LogEntry>();
        }

        #region IList<LogEntry> Members

        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public int IndexOf(LogEntry item)
        {
            lock (this.syncRoot)
            {
                return this.items.IndexOf(item);
            }
        }

        /// <summary>
        /// Inserts the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        public void Insert(int index, LogEntry item)
        {
            lock (this.syncRoot)
            {
                // Index checks and their exceptions come from List<T>; the lock is released when
                // one is thrown.
                this.items.Insert(index, item);
            }
        }

        /// <summary>
        /// Removes at.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            lock (this.syncRoot)
            {
                this.items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="LogEntry"/> at the specified index.
        /// </summary>
        /// <value></value>
        public LogEntry this[int index]
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.items[index];
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.items[index] = value;
                }
            }
        }

        #endregion

        #region ICollection<LogEntry> Members


        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(LogEntry item)
        {
            lock (this.syncRoot)
            {
                this.items.Add(item);
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            lock (this.syncRoot)
            {
                this.items.Clear();
            }
        }

        /// <summary>
        /// Determines whether [contains] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(LogEntry item)
        {
            lock (this.syncRoot)
            {
                return this.items.Contains(item);
            }
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(LogEntry[] array, int arrayIndex)
        {
            lock (this.syncRoot)
            {
                // Copies under the lock, so the count at the moment of copying decides how much
                // room the array needs.
                this.items.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.items.Count;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly
        {
            // Always false; every mutating member is supported.
            get { return false; }
        }


        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public bool Remove(LogEntry item)
        {
            lock (this.syncRoot)
            {
                return this.items.Remove(item);
            }
        }

        #endregion

        #region IEnumerable<LogEntry> Members

        /// <summary>
        /// Gets the enumerator over a copy taken under the lock, so entries added meanwhile do not
        /// break the enumeration.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<LogEntry> GetEnumerator()
        {
            lock (this.syncRoot)
            {
                // The copy is shallow: the LogEntry objects themselves are shared, and changes
                // made to the collection after this call are not seen by the returned enumerator.
                return new List<LogEntry>(this.items).GetEnumerator();
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic path returns the same snapshot enumerator.
            return this.GetEnumerator();
        }

        #endregion
    }
}
