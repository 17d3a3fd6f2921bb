using System;

namespace AnySerialPort.Log
{
    /// <summary>
    /// One message written to a <see cref="Logger"/>.
    /// </summary>
    public class LogEntry
    {
        private readonly DateTime time;
        private readonly LogLevel level;
        private readonly string message;

        /// <summary>
        /// Creates an entry stamped with the current time.
        /// </summary>
        public LogEntry(string message, LogLevel level)
        {
            this.time = DateTime.Now;
            this.level = level;
            this.message = message;
        }

        /// <summary>
        /// Gets the time the entry was written.
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// Gets the severity of the entry.
        /// </summary>
        public LogLevel Level
        {
            get { return level; }
        }

        /// <summary>
        /// Gets the message text.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        public override string ToString()
        {
            return string.Format("{0:HH:mm:ss.fff} [{1}] {2}", time, level, message);
        }
    }
}
