using System;

namespace AnySerialPort.Data
{
	/// <summary>
	/// Table column that holds its owner and records its old index while it moves.
	/// </summary>
	[Serializable]
	public class DataColumn
	{
		private readonly DataTable table;
		private string columnName;
		
		internal int oldIndex = -1;
		
		/// <summary>
		/// Initialize a new instance of <seealso cref="DataColumn"/>.
		/// </summary>
		/// <param name="owner"><seealso cref="DataTable"/> which own for <seealso cref="DataColumn"/>.</param>
		/// <param name="columnName">Name of column.</param>
		internal DataColumn(DataTable owner, string columnName)
		{
			table = owner;
			this.columnName = columnName;
			
			// The subscription is renewed after deserialization, so oldIndex is tracked in loaded
			// tables too.
			table.ColumnIndexChanging += ColumnIndexChanging;
		}
		
		[System.Runtime.Serialization.OnDeserialized()]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			table.ColumnIndexChanging += ColumnIndexChanging;
		}
		
		/// <summary>
		/// Gets or sets column name.
		/// </summary>
		public string ColumnName
		{
			get { return columnName; }
			set {
				if (value != columnName) {
					columnName = value;
					table.OnColumnNameChanged(new DataColumnEventArgs(this));
				}
			}
		}
		
		/// <summary>
		/// Gets or sets index of this column.
		/// </summary>
		public int Index
		{
			// The index is not stored but read as the column's position in the owner's Columns, so
			// it is always current.
			get { return table.Columns.IndexOf(this); }
			set {
				if (value != Index)
					table.SetColumnIndex(Index, value);
			}
		}
		
		/// <summary>
		/// Gets instance of <seealso cref="DataTable"/> which own for this column.
		/// </summary>
		public DataTable Table
		{
			get { return table; }
		}
		
		/// <summary>
		/// Removes this column from <see cref="DataTable"/>.
		/// </summary>
		public void Remove()
		{
			table.RemoveColumnAt(Index);
		}
		
		private void ColumnIndexChanging(object sender, DataColumnCancelEventArgs e)
		{
			// oldIndex is taken before the move so rows can shift their values from it.
			if (e.Column == this)
				oldIndex = e.Column.Index;
		}
	}
}
