using System.ComponentModel;

namespace AnySerialPort.Data
{
	/// <summary>
	/// Cancellable event data that carries one DataTable.
	/// </summary>
	public class DataTableCancelEventArgs : CancelEventArgs
	{
		readonly DataTable table;
		
		/// <summary>
		/// Gets <seealso cref="DataTable"/>.
		/// </summary>
		public DataTable Table {
			get { return table; }
		}
		
		/// <summary>
		/// Creates new instance of <seealso cref="DataTableCancelEventArgs"/>.
		/// </summary>
		public DataTableCancelEventArgs(DataTable table)
		{
			this.table = table;
		}
	}
}
