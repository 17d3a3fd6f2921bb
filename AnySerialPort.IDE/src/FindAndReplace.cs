/*
 * A tool window that searches a rich text box for the exact text in Find what, using ordinal
 * comparison. Editor must be set before any button is used, because every handler reads it.
 * Setting Editor also turns the replace controls on or off from the editor's ReadOnly flag. Find
 * Next and Replace both go through FindNext, which wraps to the top, while Replace All walks the
 * text once from the start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AnySerialPort.IDE
{
	/// <summary>
	/// Finds text in the script view from the caret on; replacing is offered only when the
	/// editor is not read-only.
	/// </summary>
	public class FindAndReplace : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbFind;
		private System.Windows.Forms.TextBox tbReplace;
		private System.Windows.Forms.Button btnFindNext;
		private System.Windows.Forms.Button btnReplace;
		private System.Windows.Forms.Button btnReplaceAll;
		RichTextBox editor;
		
		public FindAndReplace()
		{
			InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbFind = new System.Windows.Forms.TextBox();
			this.tbReplace = new System.Windows.Forms.TextBox();
			this.btnFindNext = new System.Windows.Forms.Button();
			this.btnReplace = new System.Windows.Forms.Button();
			this.btnReplaceAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Find what:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 39);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "Replace with:";
			// 
			// tbFind
			// 
			this.tbFind.Location = new System.Drawing.Point(92, 8);
			this.tbFind.Name = "tbFind";
			this.tbFind.Size = new System.Drawing.Size(200, 20);
			this.tbFind.TabIndex = 0;
			// 
			// tbReplace
			// 
			this.tbReplace.Location = new System.Drawing.Point(92, 36);
			this.tbReplace.Name = "tbReplace";
			this.tbReplace.Size = new System.Drawing.Size(200, 20);
			this.tbReplace.TabIndex = 1;
			// 
			// btnFindNext
			// 
			this.btnFindNext.Location = new System.Drawing.Point(300, 6);
			this.btnFindNext.Name = "btnFindNext";
			this.btnFindNext.Size = new System.Drawing.Size(90, 23);
			this.btnFindNext.TabIndex = 2;
			this.btnFindNext.Text = "Find Next";
			this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
			// 
			// btnReplace
			// 
			this.btnReplace.Location = new System.Drawing.Point(300, 34);
			this.btnReplace.Name = "btnReplace";
			this.btnReplace.Size = new System.Drawing.Size(90, 23);
			this.btnReplace.TabIndex = 3;
			this.btnReplace.Text = "Replace";
			this.btnReplace.Click += new System.EventHandler(this.btnReplace_Click);
			// 
			// btnReplaceAll
			// 
			this.btnReplaceAll.Location = new System.Drawing.Point(300, 62);
			this.btnReplaceAll.Name = "btnReplaceAll";
			this.btnReplaceAll.Size = new System.Drawing.Size(90, 23);
			this.btnReplaceAll.TabIndex = 4;
			this.btnReplaceAll.Text = "Replace All";
			this.btnReplaceAll.Click += new System.EventHandler(this.btnReplaceAll_Click);
			// 
			// FindAndReplace
			// 
			this.AcceptButton = this.btnFindNext;
			this.ClientSize = new System.Drawing.Size(398, 93);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbFind);
			this.Controls.Add(this.tbReplace);
			this.Controls.Add(this.btnFindNext);
			this.Controls.Add(this.btnReplace);
			this.Controls.Add(this.btnReplaceAll);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FindAndReplace";
			this.ShowInTaskbar = false;
			this.Text = "Find and Replace";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		public RichTextBox Editor {
			set {
				editor = value;
				tbReplace.Enabled = btnReplace.Enabled = btnReplaceAll.Enabled = !editor.ReadOnly;
			}
		}
		
		/// <summary>
		/// Selects the next match after the current selection, starting again from the top when
		/// none follows; returns false when the text has no match.
		/// </summary>
		bool FindNext() {
			if (tbFind.Text.Length == 0)
				return false;
			// The search starts after the current selection, so the match already selected is
			// skipped. For text "abab" with "ab" selected at 0, the search from 2 finds 2.
			int pos = editor.Text.IndexOf(tbFind.Text, editor.SelectionStart + editor.SelectionLength, StringComparison.Ordinal);
			if (pos < 0)
				pos = editor.Text.IndexOf(tbFind.Text, StringComparison.Ordinal);
			if (pos < 0)
				return false;
			editor.Select(pos, tbFind.Text.Length);
			editor.ScrollToCaret();
			return true;
		}
		
		private void btnFindNext_Click(object sender, EventArgs e) {
			FindNext();
		}
		
		/// <summary>
		/// Replaces the selected match, if any, then moves on to the next one.
		/// </summary>
		private void btnReplace_Click(object sender, EventArgs e) {
			// Replaces only when the selection is exactly the search text. So the first click on
			// text with no selected match just selects the next match.
			if (tbFind.Text.Length > 0 && editor.SelectedText == tbFind.Text)
				editor.SelectedText = tbReplace.Text;
			FindNext();
		}
		
		private void btnReplaceAll_Click(object sender, EventArgs e) {
			if (tbFind.Text.Length == 0)
				return;
			int pos = editor.Text.IndexOf(tbFind.Text, StringComparison.Ordinal);
			while (pos >= 0) {
				editor.Select(pos, tbFind.Text.Length);
				editor.SelectedText = tbReplace.Text;
				// The next search starts after the inserted text, so a replacement that contains
				// the search text is not matched again. For text "a", replacing "a" with "aa"
				// gives "aa", the search resumes at 2, finds nothing, and the loop ends.
				pos = editor.Text.IndexOf(tbFind.Text, pos + tbReplace.Text.Length, StringComparison.Ordinal);
			}
		}
	}
}
