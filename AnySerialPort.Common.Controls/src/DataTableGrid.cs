#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using AnySerialPort.Localization;
using AnySerialPort.Data;

#endregion

namespace AnySerialPort.Common.Controls
{
		/// <summary>
		/// DataGridView kept in sync by hand with an AnySerialPort DataTable: edits, deletions and
		/// column moves are pushed into that table.
		/// </summary>
		public class DataTableGrid : DataGridView
		{
				private DataTable dataTable;

				public DataTableGrid () : base()
				{
						AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
						AllowUserToOrderColumns = true;
						RowHeadersWidth = 21;
						RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
	
						CellEndEdit += new DataGridViewCellEventHandler (DataTableGrid_CellEndEdit);
						ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler (DataTableGrid_ColumnDisplayIndexChanged);
						ColumnAdded += new DataGridViewColumnEventHandler (DataTableGrid_ColumnAdded);
						UserDeletingRow += new DataGridViewRowCancelEventHandler (DataTableGrid_UserDeletingRow);
						KeyDown += new KeyEventHandler (DataTableGrid_KeyDown);
				}
				
				private string _T (string name)
				{
						return Locale.GetString (name);
				}
				
				void DataTableGrid_KeyDown(object sender, KeyEventArgs e)
				{
						// Ctrl+Delete removes the current row from both the table and the grid
						// after a confirmation whose default button is No. The new-row line has
						// no table row and cannot be removed.
						if (e.Control && e.KeyCode == Keys.Delete && CurrentRow != null && !CurrentRow.IsNewRow) {
								if (MessageBox.Show (this, _T ("IDQ_DELETE_RECORD"), _T ("ID_CONFIRM"), MessageBoxButtons.YesNo, 
											MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
										== DialogResult.Yes) {
											// The table row goes first while CurrentRow.Index
											// still refers to it.
											dataTable.RemoveRowAt (CurrentRow.Index);
											Rows.Remove (CurrentRow);
								}	
						}						
				}
				
				void DataTableGrid_UserDeletingRow (object sender, DataGridViewRowCancelEventArgs  e)
				{
						if (dataTable == null)
								return;
								
						// The grid removes its own row after this event, so only the table row is
						// deleted here.
						dataTable.RemoveRowAt (e.Row.Index);		
				}
				
				void DataTableGrid_ColumnAdded (object sender, DataGridViewColumnEventArgs  e)
				{
						e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
				}

				void DataTableGrid_ColumnDisplayIndexChanged (object sender, DataGridViewColumnEventArgs  e)
				{
						// Grid columns are named after ColumnName, so the table column is found by
						// the grid column's name and gets its display order.
						DataColumn column = dataTable.Columns[e.Column.Name];
						column.Index = e.Column.DisplayIndex;
				}

				void DataTableGrid_CellEndEdit (object sender, DataGridViewCellEventArgs  e)
				{
						// An edit in the new-row line (index at or beyond the table's row count)
						// first appends a table row so the index below exists.
						if ((dataTable.Rows.Count == 0 && e.RowIndex <= 0)
						    ||
						    e.RowIndex >= dataTable.Rows.Count)
								dataTable.NewRow ();

						// The table column is found by name: after a column drag its index follows the
						// display order, not the grid's ColumnIndex. Mono hides the value typed into
						// the new-row line from Value until after this event; a copy of the cell has it.
						DataGridViewCell cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
						dataTable.Rows[e.RowIndex][Columns[e.ColumnIndex].Name] = cell.OwningRow.IsNewRow ? ((DataGridViewCell)cell.Clone ()).Value : cell.Value;
				}
				
				public void SetDataTable (DataTable dataTable)
				{
						this.dataTable = dataTable;
						RefreshDataGridView ();
				}
				
				/// <summary>
				/// Rebuilds the grid from the table. A table with no columns leaves the grid empty,
				/// and its rows are not added.
				/// </summary>
				void RefreshDataGridView ()
				{
						// A current cell in the new-row line would keep the last added row as the new row.
						CurrentCell = null;
						Columns.Clear ();
						
						if (dataTable.Columns.Count > 0) {
					foreach (DataColumn column in dataTable.Columns)
						Columns.Add(column.ColumnName, column.ColumnName);
					
					Rows.Clear ();
					
					foreach (AnySerialPort.Data.DataRow row in dataTable.Rows) {
						Rows.Add (row.ItemArray);
					}
			}
				}
						
		}
}
