/*
 * Shows a debugger's variable bindings as rows of name, value and runtime type name, rebuilt each
 * time the debugger hooks a command while attached. SetDebugger subscribes to Attached and
 * Detached, and those add and remove the HookCommand handler. Each refresh compares values with a
 * snapshot kept from the previous refresh and colours changed ones red. A right-click stores the
 * variable's name in a field that the menu click handlers read when they open a text, node tree or
 * array viewer for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using AnySerialPort.ExpressionLibrary;

namespace AnySerialPort.IDE
{
	public class LocalsWindow : UserControl
	{
		public LocalsWindow()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Stays null until SetDebugger runs, and the handlers below use it without a null check,
		/// so SetDebugger must come first.
		/// </summary>
		Debugger debugger;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmTextViewer = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmNodeViewer = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip3 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmArrayViewer = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.contextMenuStrip2.SuspendLayout();
			this.contextMenuStrip3.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeader1,
									this.columnHeader2,
									this.columnHeader3});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(522, 170);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 240;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 300;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Type";
			this.columnHeader3.Width = 80;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.cmTextViewer});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(143, 26);
			// 
			// cmTextViewer
			// 
			this.cmTextViewer.Name = "cmTextViewer";
			this.cmTextViewer.Size = new System.Drawing.Size(142, 22);
			this.cmTextViewer.Text = "Text Viewer";
			this.cmTextViewer.Click += new System.EventHandler(this.cmTextViewer_Click);
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.cmNodeViewer});
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new System.Drawing.Size(146, 26);
			// 
			// cmNodeViewer
			// 
			this.cmNodeViewer.Name = "cmNodeViewer";
			this.cmNodeViewer.Size = new System.Drawing.Size(145, 22);
			this.cmNodeViewer.Text = "Node Viewer";
			this.cmNodeViewer.Click += new System.EventHandler(this.cmNodeViewer_Click);
			// 
			// contextMenuStrip3
			// 
			this.contextMenuStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.cmArrayViewer});
			this.contextMenuStrip3.Name = "contextMenuStrip3";
			this.contextMenuStrip3.Size = new System.Drawing.Size(153, 48);
			// 
			// cmArrayViewer
			// 
			this.cmArrayViewer.Name = "cmArrayViewer";
			this.cmArrayViewer.Size = new System.Drawing.Size(152, 22);
			this.cmArrayViewer.Text = "Array Viewer";
			this.cmArrayViewer.Click += new System.EventHandler(this.cmArrayViewer_Click);
			// 
			// LocalsWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listView1);
			this.Name = "LocalsWindow";
			this.Size = new System.Drawing.Size(522, 170);
			this.contextMenuStrip1.ResumeLayout(false);
			this.contextMenuStrip2.ResumeLayout(false);
			this.contextMenuStrip3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#region Var

		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem cmTextViewer;
		/// <summary>
		/// Null until the first refresh, so nothing is flagged red on the first step after
		/// attaching.
		/// </summary>
		IContext prevContext;
		private ContextMenuStrip contextMenuStrip2;
		private ToolStripMenuItem cmNodeViewer;
		private ContextMenuStrip contextMenuStrip3;
		private ToolStripMenuItem cmArrayViewer;
		/// <summary>
		/// Written by the right-click handler and read later by whichever viewer menu item is
		/// clicked.
		/// </summary>
		string ctxMenuSelectedVariable;
		private System.ComponentModel.IContainer components = null;
		#endregion
		/// <summary>
		/// Only attach and detach are subscribed here; the list stays empty until the debugger
		/// raises Attached and a command is hooked.
		/// </summary>
		public void SetDebugger(Debugger debugger) {
			this.debugger = debugger;
			debugger.Attached += new EventHandler<EventArgs>(debugger_Attached);
			debugger.Detached += new EventHandler<EventArgs>(debugger_Detached);
		}

		void debugger_Attached(object sender, EventArgs e) {
			debugger.HookCommand += new EventHandler<DebuggerEventArgs>(debugger_HookCommand);
		}

		void debugger_Detached(object sender, EventArgs e) {
			debugger.HookCommand -= new EventHandler<DebuggerEventArgs>(debugger_HookCommand);
		}
		
		/// <summary>
		/// Raised for each executed command; values are refreshed here unless CurrentSync is 3,
		/// then stored as the baseline for the next step's change check.
		/// </summary>
		void debugger_HookCommand(object sender, DebuggerEventArgs e) {
			
			// The debugger may raise this off the UI thread, so the handler re-enters itself
			// through Invoke before touching the list.
			if(InvokeRequired) {
				Invoke(new EventHandler<DebuggerEventArgs>(debugger_HookCommand), sender, e);
				return;
			}

			if(debugger.CurrentSync == 3)
				return;
			
			// Rows are rebuilt from scratch so bindings that no longer exist drop out of the list.
			listView1.Items.Clear();
			
			foreach (string key in debugger.StateMachine.Context.Bindings.Keys) {
				// A null binding shows "(Null)" with an empty type, so it matches neither the
				// String nor the Node menu case.
				string val = "(Null)", type = "";
				object obj = debugger.StateMachine.Context.Bindings[key];

				if (obj != null) {
					val = obj.ToString();
					type = obj.GetType().Name;
				}
				
				ListViewItem item = new ListViewItem(new string[] {
					                                     key,
					                                     val,
					                                     type
				                                     });
				
				// A value is flagged red only when it had a non-null earlier value that differs; a
				// variable that was null or newly bound is never flagged.
				if (prevContext != null) {
					object oldVal = prevContext.Lookup(key);
					
					if (oldVal != null && !oldVal.Equals(obj)) {
						// Without this the sub-item colour is ignored and the row style wins.
						item.UseItemStyleForSubItems = false;
						item.SubItems[1].ForeColor = Color.Red;
					}
				}

				listView1.Items.Add(item);

			}
			SaveContext();
		}

		/// <summary>
		/// Copies the current bindings into a fresh context so the next step compares against this
		/// snapshot rather than a live reference.
		/// </summary>
		private void SaveContext() {
			prevContext = new ExpressionContext();
			foreach (string key in debugger.StateMachine.Context.Bindings.Keys)
				prevContext.Bind(key, debugger.StateMachine.Context.Lookup(key));
		}
		
		/// <summary>
		/// The menu is picked from the Type column text, so only values whose runtime type name is
		/// exactly String or Node get those viewers.
		/// </summary>
		private void listView1_MouseClick(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				// GetItemAt returns null for a click below the last row, so no menu opens there.
				ListViewItem lvi = listView1.GetItemAt(e.X, e.Y);
				if (lvi == null)
					return;
				string name = lvi.SubItems[0].Text;
				string type = lvi.SubItems[2].Text;
			

				// Reset first so a row that matches no case leaves no name from an earlier click.
				ctxMenuSelectedVariable = "";
				switch(type)
				{
					case "String":
						ctxMenuSelectedVariable = name;
						contextMenuStrip1.Show(this.PointToScreen(e.Location));
						break;
						
					case "Node":
						ctxMenuSelectedVariable = name;
						contextMenuStrip2.Show(this.PointToScreen(e.Location));
						break;
				}
				// Checked after the switch so array values get the array viewer whatever their
				// type name.
				if (debugger.StateMachine.Context.Lookup(name) is Array) {
					ctxMenuSelectedVariable = name;
					contextMenuStrip3.Show(this.PointToScreen(e.Location));
					
				}
			}
		}
		
		private void cmTextViewer_Click(object sender, EventArgs e) {
			TextViewer v = new TextViewer();
			v.SetVariable(debugger,ctxMenuSelectedVariable);
			// Shown modally, so the viewer is disposed only after the user closes it.
			v.ShowDialog();
			v.Dispose();
		}

		private void cmNodeViewer_Click(object sender, EventArgs e) {
			NodeTreeViewer v = new NodeTreeViewer();
			v.SetVariable(debugger,ctxMenuSelectedVariable);
			// Shown modeless and left open, so it can stay up next to the locals list while
			// stepping continues.
			v.Show();
		}
		
		private void cmArrayViewer_Click(object sender, EventArgs e) {
			ArrayViewer v = new ArrayViewer();
			v.SetVariable(debugger,ctxMenuSelectedVariable);
			v.ShowDialog();
			v.Dispose();
		}
	}
}
