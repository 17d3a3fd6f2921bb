using System;

namespace AnySerialPort.Data
{
	/// <summary>
	/// Event data that carries one DataTable.
	/// </summary>
	public class DataTableEventArgs : EventArgs
	{
		readonly DataTable table;
		
		/// <summary>
		/// Gets <seealso cref="DataTable"/>.
		/// </summary>
		public DataTable Table {
			get { return table; }
		}
		
		/// <summary>
		/// Creates new instance of <seealso cref="DataTableEventArgs"/>.
		/// </summary>
		/// <param name="table">Instance of <c><seealso cref="DataTable"/></c>, for event.</param>
		public DataTableEventArgs(DataTable table)
		{
			this.table = table;
		}
	}
}
