using System;

namespace AnySerialPort.Log
{
    /// <summary>
    /// A driver's log. Written from the state-machine and port threads.
    /// </summary>
    public class Logger
    {
        private readonly LogEntryCollection entries = new LogEntryCollection();

        /// <summary>
        /// Raised on the writing thread for each entry that is added.
        /// </summary>
        public event EventHandler<LogEntryEventArgs> EntryWritten;

        /// <summary>
        /// Gets the entries written since the last <see cref="Clear"/>.
        /// </summary>
        public LogEntryCollection Entries
        {
            get { return entries; }
        }

        /// <summary>
        /// Adds an entry and raises <see cref="EntryWritten"/>.
        /// </summary>
        public void Write(string message, LogLevel level)
        {
            LogEntry entry = new LogEntry(message, level);
            entries.Add(entry);

            EventHandler<LogEntryEventArgs> handler = EntryWritten;
            if (handler != null)
                handler(this, new LogEntryEventArgs(entry));
        }

        /// <summary>
        /// Removes all entries.
        /// </summary>
        public void Clear()
        {
            entries.Clear();
        }
    }
}
