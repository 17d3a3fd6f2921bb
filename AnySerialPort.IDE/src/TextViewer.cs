/*
 * A read-only, unwrapped, monospace window showing one string variable that SetVariable looks up
 * in the debugger's context.
 */
using System;
using System.Windows.Forms;

namespace AnySerialPort.IDE
{
	/// <summary>
	/// Shows a script variable's text in full.
	/// </summary>
	public class TextViewer : Form
	{
		private System.Windows.Forms.TextBox textBox1;
		
		public TextViewer()
		{
			InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox1.Font = new System.Drawing.Font("Courier New", 9.75F);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.WordWrap = false;
			// 
			// TextViewer
			// 
			this.ClientSize = new System.Drawing.Size(480, 320);
			this.Controls.Add(this.textBox1);
			this.Name = "TextViewer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text Viewer";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		public void SetVariable(Debugger debugger, string name) {
			Text = "Text Viewer - " + name;
			textBox1.Text = (string)debugger.StateMachine.Context.Lookup(name);
		}
	}
}
