using System;

namespace AnySerialPort.Log
{
	/// <summary>
	/// Event data that carries one log entry.
	/// </summary>
	public class LogEntryEventArgs : EventArgs
	{
		readonly LogEntry entry;
		
		/// <summary>
		/// Gets <seealso cref="LogEntry"/>.
		/// </summary>
		public LogEntry Entry {
			get { return entry; }
		}
		
		/// <summary>
		/// Creates new instance of <seealso cref="LogEntryEventArgs"/>.
		/// </summary>
		/// <param name="entry">Log entry.</param>
		public LogEntryEventArgs(LogEntry entry)
		{
			this.entry = entry;
		}
	}
}
