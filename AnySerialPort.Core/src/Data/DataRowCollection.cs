/*
 * Keeps each row's item array in step with the owning table's columns. It subscribes to the
 * table's column-added, column-removed and column-index-changed events and rebuilds every row's
 * ItemArray to match. Removal and moves read the column's oldIndex, which DataColumn records when
 * the table raises ColumnIndexChanging. The handlers are attached again after deserialization.
 */
using System;
using System.Collections.Generic;

namespace AnySerialPort.Data
{
	[Serializable]
	public class DataRowCollection : List<DataRow>
	{
		readonly DataTable table;
		
		internal DataRowCollection(DataTable owner)
		{
			table = owner;
			
			table.ColumnAdded += ColumnAdded;
			table.ColumnRemoved += ColumnRemoved;
			table.ColumnIndexChanged += ColumnIndexChanged;
		}
		
		[System.Runtime.Serialization.OnDeserialized()]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			table.ColumnAdded += ColumnAdded;
			table.ColumnRemoved += ColumnRemoved;
			table.ColumnIndexChanged += ColumnIndexChanged;
		}
		
		private void ColumnAdded(object sender, DataColumnEventArgs e)
		{
			foreach (var row in this)
			{
				List<object> items = new List<object>(row.ItemArray);
				items.Add(null);
				
				row.ItemArray = items.ToArray();
			}
		}
		
		private void ColumnRemoved(object sender, DataColumnEventArgs e)
		{
			// When the last column goes, the rows are dropped rather than left with empty arrays.
			if (table.Columns.Count == 0) {
				this.Clear();
			}
			else {
				foreach (var row in this)
				{
					List<object> items = new List<object>(row.ItemArray);
					items.RemoveAt(e.Column.oldIndex);
					
					row.ItemArray = items.ToArray();
				}
			}
		}
		
		private void ColumnIndexChanged(object sender, DataColumnEventArgs e)
		{
			int oldIndex = e.Column.oldIndex;
			int newIndex = e.Column.Index;
			
			foreach (var row in this)
			{	
				List<object> items = new List<object>(row.ItemArray);
				
				// Example: moving column 0 to index 2 in [a,b,c] removes a, giving [b,c], then
				// inserts it at 2, giving [b,c,a].
				object moved = items[oldIndex];
				items.RemoveAt(oldIndex);
				items.Insert(newIndex, moved);
				
				row.ItemArray = items.ToArray();
			}
		}
	}
}
