/*
 * A resizable window listing one script array from the debugger's context, one row per element
 * with its index and its text. SetVariable fills it and can be called again to refill it.
 */
using System;
using System.Windows.Forms;

namespace AnySerialPort.IDE
{
	/// <summary>
	/// Lists a script array's items with their indexes.
	/// </summary>
	public class ArrayViewer : Form
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		
		public ArrayViewer()
		{
			InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeader1,
									this.columnHeader2});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Name = "listView1";
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Index";
			this.columnHeader1.Width = 60;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 380;
			// 
			// ArrayViewer
			// 
			this.ClientSize = new System.Drawing.Size(460, 320);
			this.Controls.Add(this.listView1);
			this.Name = "ArrayViewer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Array Viewer";
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// A null item is shown as (Null), as in the locals window.
		/// </summary>
		public void SetVariable(Debugger debugger, string name) {
			Text = "Array Viewer - " + name;
			// The variable must hold an array, or the cast throws. Elements are read with a single
			// index, so the array must be one-dimensional.
			Array array = (Array)debugger.StateMachine.Context.Lookup(name);
			listView1.Items.Clear();
			for (int i = 0; i < array.Length; i++) {
				object obj = array.GetValue(i);
				listView1.Items.Add(new ListViewItem(new string[] {
				                                     	i.ToString(),
				                                     	obj == null ? "(Null)" : obj.ToString()
				                                     }));
			}
		}
	}
}
