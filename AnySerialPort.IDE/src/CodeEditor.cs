/*
 * Shows the code generated from the debugger's state machine in a read-only rich text box with
 * syntax coloring, beside a narrow left panel where a click toggles a breakpoint on a command
 * line. SetDebugger must be called first: it hooks Attached and Detached and calls
 * LoadEntryPoints, which fills the text, the command list and the table of color passes. While
 * attached, each hooked command gets a yellow highlight and an arrow, and the previous command
 * goes back to breakpoint or plain coloring. Panel marks are drawn straight onto the panel at 16
 * pixels per line and are redrawn on paint and on vertical scroll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using AnySerialPort.StateMachine.Commands;

namespace AnySerialPort.IDE
{
	public class CodeEditor : UserControl
	{
		#region Var
		
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RichTextBox rbCodeEditor;
		private System.Windows.Forms.Panel bpIndicator;
		Debugger debugger;
		/// <summary>
		/// Every command reported during code generation, in generation order; clicks in the panel
		/// search it by line number.
		/// </summary>
		List<ICommand> entryPoints;
		/// <summary>
		/// Commands the user marked as breakpoints; LoadEntryPoints replaces the list, so a reload
		/// drops all of them.
		/// </summary>
		List<ICommand> breakPoints;
		Color BREAKPOINT_COLOR = Color.FromArgb(150, 58, 70);
		/// <summary>
		/// Command that currently carries the arrow and yellow highlight, or null when none does.
		/// </summary>
		CommandBase currCmd;
		private System.ComponentModel.IContainer components = null;
		
		public event EventHandler<EventArgs> CursorPositionChanged;
		#endregion
		
		public CodeEditor()
		{
			InitializeComponent();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel2 = new System.Windows.Forms.Panel();
			this.rbCodeEditor = new System.Windows.Forms.RichTextBox();
			this.bpIndicator = new System.Windows.Forms.Panel();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.rbCodeEditor);
			this.panel2.Controls.Add(this.bpIndicator);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(621, 143);
			this.panel2.TabIndex = 3;
			// 
			// rbCodeEditor
			// 
			this.rbCodeEditor.BackColor = System.Drawing.SystemColors.Window;
			this.rbCodeEditor.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rbCodeEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rbCodeEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
			this.rbCodeEditor.Location = new System.Drawing.Point(18, 0);
			this.rbCodeEditor.Name = "rbCodeEditor";
			this.rbCodeEditor.ReadOnly = true;
			this.rbCodeEditor.Size = new System.Drawing.Size(603, 143);
			this.rbCodeEditor.TabIndex = 0;
			this.rbCodeEditor.Text = "Source Code Editor";
			this.rbCodeEditor.WordWrap = false;
			this.rbCodeEditor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rbCodeEditor_KeyDown);
			this.rbCodeEditor.VScroll += new System.EventHandler(this.codeEditor_VScroll);
			this.rbCodeEditor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rbCodeEditor_MouseDown);
			// 
			// bpIndicator
			// 
			this.bpIndicator.Dock = System.Windows.Forms.DockStyle.Left;
			this.bpIndicator.Location = new System.Drawing.Point(0, 0);
			this.bpIndicator.Name = "bpIndicator";
			this.bpIndicator.Size = new System.Drawing.Size(18, 143);
			this.bpIndicator.TabIndex = 1;
			this.bpIndicator.MouseClick += new System.Windows.Forms.MouseEventHandler(this.bpIndicator_MouseClick);
			// 
			// CodeEditor
			// 
			this.Controls.Add(this.panel2);
			this.Name = "CodeEditor";
			this.Size = new System.Drawing.Size(621, 143);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		public void SetDebugger(Debugger debugger) {
			this.debugger = debugger;
			// HookCommand is subscribed only while attached, so hooked commands are handled only
			// between Attached and Detached.
			debugger.Attached += new EventHandler<EventArgs>(debugger_Attached);
			debugger.Detached += new EventHandler<EventArgs>(debugger_Detached);
			LoadEntryPoints();
		}

		void debugger_Attached(object sender, EventArgs e) {
			debugger.HookCommand += new EventHandler<DebuggerEventArgs>(debugger_HookCommand);
		}

		void debugger_Detached(object sender, EventArgs e) {
			// A new delegate for the same target and method compares equal, so this removes the
			// handler added on attach.
			debugger.HookCommand -= new EventHandler<DebuggerEventArgs>(debugger_HookCommand);
			// Runs before currCmd is cleared, because ResetPreviousCommand needs it to erase the
			// arrow and restore that command's colors.
			ResetPreviousCommand();
			RefreshEditor();
			currCmd = null;
		}
		
		void debugger_HookCommand(object sender, DebuggerEventArgs e) {
			if(InvokeRequired) {
				// Invoke blocks the debugger's thread until the UI thread has handled the command.
				Invoke(new EventHandler<DebuggerEventArgs>(debugger_HookCommand), sender, e);
				return;
			}

			// When the sync value is 2 or 3, a command that is not a breakpoint is ignored, so
			// nothing moves and the sync is not reset.
			if((debugger.CurrentSync == 3 || debugger.CurrentSync == 2) && !breakPoints.Contains(e.Cmd))
				return;
			
			ResetPreviousCommand();
			
			HighLight((CommandBase)e.Cmd,Color.Yellow,Color.Black);
			DrawArrow((CommandBase)e.Cmd,Color.Yellow);
			currCmd = (CommandBase)e.Cmd;
			
			// Resets the debugger's sync value after the command has been marked.
			debugger.SetSync(0);
		}
		
		void LoadEntryPoints() {
			entryPoints = new List<ICommand>();
			breakPoints = new List<ICommand>();
			
			using(ITextWriter writer = new IndentedTextWriter(2)) {
			
				// The callback adds each generated command to entryPoints in the order it is
				// produced.
				debugger.StateMachine.GenerateCode(writer, CodeGenerationCallback);
				// Commands count a line break as one character; Mono's box keeps "\r\n" as two.
				rbCodeEditor.Text = writer.Output.Replace("\r\n", "\n");
			}
			
			// Cleared before the passes below add to it again, so a reload does not keep entries
			// from an earlier load.
			codeColorTable.Clear();
			// Redraw stays off during all the passes and is switched back on before Invalidate
			// repaints once.
			NativeMethods.BeginUpdate(rbCodeEditor.Handle);
			
			Font bold = new Font(rbCodeEditor.Font, FontStyle.Bold);
			// Group 1 (the word state) turns blue and group 2 (the state's name) turns bold.
			CodeColoring(@"^(state)\s+(\w+)",delegate(int i) {
				switch(i) {
					case 1: rbCodeEditor.SelectionColor = Color.Blue; break;
					case 2: rbCodeEditor.SelectionFont = bold; break;
				}
			});
			CodeColoring(@"\b(send)\(",delegate(int i) {
				rbCodeEditor.SelectionColor = Color.FromArgb(150, 58, 70);
			});
			CodeColoring(@"\b(if|while|return)\(",delegate(int i) {
				rbCodeEditor.SelectionColor = Color.Blue;
			});
			
			CodeColoring(@"\b(else)\b",delegate(int i) {
				rbCodeEditor.SelectionColor = Color.Blue;
			});
			
			CodeColoring(@"\b(bool|byte|char|double|int|string|uint)\b",delegate(int i) {
				rbCodeEditor.SelectionColor = Color.Blue;
			});
			
			// Runs after the keyword passes, so a keyword inside a // comment ends up green.
			CodeColoring(@"(//.*)",delegate(int i) {
				rbCodeEditor.SelectionColor = Color.Green;
			});
			
			CodeColoring(@"(\$arg[\d]+)",delegate(int i) {
				rbCodeEditor.SelectionColor = Color.FromArgb(43, 143, 175);
			});
			
			NativeMethods.EndUpdate(rbCodeEditor.Handle);
			rbCodeEditor.Invalidate();
		}
		
		private void CodeGenerationCallback(ICommand cmd) {
			entryPoints.Add(cmd);
		}
		
		#region Handle Coding Highlight
		
		/// <summary>
		/// One color pass, kept so that later calls can re-run it over part of the text.
		/// </summary>
		class CodeColorEntry {
			internal string pattern;
			internal Action<int> callback;
			
			public CodeColorEntry(string pattern, Action<int> callback) {
				this.pattern = pattern;
				this.callback = callback;
			}
		}
		
		List<CodeColorEntry> codeColorTable = new List<CodeColorEntry>();
		
		/// <summary>
		/// Colors the whole text and stores the pass in codeColorTable for later recoloring.
		/// </summary>
		private void CodeColoring(string pattern, Action<int> callback) {
			CodeColoring(rbCodeEditor.Text, pattern, callback);
			
			CodeColorEntry entry = new CodeColorEntry(pattern,callback);
			if(!codeColorTable.Contains(entry))
				codeColorTable.Add(entry);
		}
		
		/// <summary>
		/// Each successful capture group is selected and the callback gets its group number, so it
		/// styles the current selection. Passing a prefix of the text limits recoloring to matches
		/// inside that prefix, and their indices still fit because the prefix starts at index 0.
		/// </summary>
		private void CodeColoring(string input, string pattern, Action<int> callback) {
			int currSelectionStart = rbCodeEditor.GetFirstCharIndexOfCurrentLine();
			
			// Multiline lets ^ match at each line start, as the state pattern needs.
			Regex regex = new Regex(pattern, RegexOptions.Multiline);
			
			for (Match m = regex.Match(input); m.Success; m = m.NextMatch()) {
				for(int i=1;i<m.Groups.Count;i++) {
					Group g = m.Groups[i];
					if (g.Success) {
						rbCodeEditor.Select(g.Index, g.Length);
						callback(i);
					}
				}
			}
			// Puts the caret back at the start of the line it was on before the passes moved the
			// selection.
			rbCodeEditor.Select(currSelectionStart,0);
			rbCodeEditor.ClearUndo();
		}
		#endregion
		#region Handle Breakpoints

		private void bpIndicator_MouseClick(object sender, MouseEventArgs e) {
			
			if(InvokeRequired) {
				Invoke(new MouseEventHandler(bpIndicator_MouseClick), sender, e);
				return;
			}
			
			if(debugger == null)
				return;
			
			if(e.Button == MouseButtons.Left) {
				
				// Maps a click to a line at 16 pixels per line: with LineOffset 3 and Y 40 this
				// gives 3 + 40/16 = 5.
				int line = LineOffset + e.Y / 16;
				// FindLast takes the last command on that line; State and CodeCommentCommand
				// entries cannot take a breakpoint.
				ICommand lineCommand = entryPoints.FindLast(p=>(p as CommandBase).Line == line);
				if(lineCommand != null && !(lineCommand is State) && !(lineCommand is CodeCommentCommand)) {
					CommandBase cmd = (CommandBase)lineCommand;
					if(breakPoints.Contains(lineCommand)) {
						breakPoints.Remove(lineCommand);
						HighLight(cmd,rbCodeEditor.BackColor, rbCodeEditor.ForeColor);
						DrawBall(cmd,bpIndicator.BackColor);
						NativeMethods.BeginUpdate(rbCodeEditor.Handle);
						foreach (CodeColorEntry entry in codeColorTable) {
							// Clearing the highlight wipes syntax colors, so every stored pass is
							// re-run over the text up to the end of this command.
							CodeColoring(rbCodeEditor.Text.Substring(0,cmd.CodeStartIndex + cmd.CodeLength),entry.pattern,entry.callback);
						}
						NativeMethods.EndUpdate(rbCodeEditor.Handle);
						rbCodeEditor.Invalidate();
					}
					else {
						breakPoints.Add(lineCommand);
						HighLight(cmd,BREAKPOINT_COLOR,Color.White);
						DrawBall(cmd,BREAKPOINT_COLOR);
						OnCursorPositionChanged();
					}
				}
			}
		}
		
		/// <summary>
		/// Erases the arrow by painting it in the panel's back color, then gives the command its
		/// breakpoint look or its plain colors and syntax coloring back.
		/// </summary>
		private void ResetPreviousCommand() {
			
			if(currCmd != null) {
				DrawArrow(currCmd,bpIndicator.BackColor);
				
				if(breakPoints.Contains(currCmd)) {
					DrawBall(currCmd,BREAKPOINT_COLOR);
					HighLight(currCmd,BREAKPOINT_COLOR,Color.White);
				}
				else {
					DrawBall(currCmd,bpIndicator.BackColor);
					HighLight(currCmd,rbCodeEditor.BackColor, rbCodeEditor.ForeColor);
					foreach (CodeColorEntry entry in codeColorTable) {
						CodeColoring(rbCodeEditor.Text.Substring(0,currCmd.CodeStartIndex + currCmd.CodeLength),entry.pattern,entry.callback);
					}
				}
			}
		}

		/// <summary>
		/// Colors only the first line of the command's span, without its leading whitespace. For a
		/// span "  send(x)\n…", len is 9 and prefixLen is 2, so 7 characters are colored starting 2
		/// past CodeStartIndex.
		/// </summary>
		private void HighLight(CommandBase cmd, Color backColor, Color foreColor) {
			
			NativeMethods.BeginUpdate(rbCodeEditor.Handle);
			rbCodeEditor.Select(cmd.CodeStartIndex,cmd.CodeLength);
			
			string txt = rbCodeEditor.SelectedText;
			
			int len = 0;
			for(int i=0;i<txt.Length;i++)
			{
				if(txt[i] == '\n')
					break;
				len++;
			}
			
			int prefixLen = txt.Length - txt.TrimStart().Length;
			rbCodeEditor.Select(cmd.CodeStartIndex + prefixLen, len-prefixLen);
			
			rbCodeEditor.SelectionBackColor = backColor;
			rbCodeEditor.SelectionColor = foreColor;
			rbCodeEditor.DeselectAll();
			
			NativeMethods.EndUpdate(rbCodeEditor.Handle);
			rbCodeEditor.Invalidate();
		}
		
		void DrawBall(CommandBase cmd, Color color) {
			using (Graphics g = bpIndicator.CreateGraphics())
			using (Brush brush = new SolidBrush(color))
			using (Pen pen = new Pen(brush)) {
				int x = 2;
				// A command above the visible area gives a negative y and is drawn outside the
				// panel.
				int y = (cmd.Line - LineOffset) * 16;
				int w = 14;
				int h = 14;
				g.DrawEllipse(pen, x, y, w, h);
				g.FillEllipse(brush, x, y, w, h);
			}
		}
		
		/// <summary>
		/// Draws a right-pointing arrow 12 pixels wide: a 4-pixel-high shaft from y to y+4 and a
		/// head from y-3 to y+7, placed 5 pixels into the row.
		/// </summary>
		void DrawArrow(CommandBase cmd, Color color) {
			using (Graphics g = bpIndicator.CreateGraphics())
			using (Brush brush = new SolidBrush(color))
			using (Pen pen = new Pen(brush)) {
				int x = 3;
				int y = (cmd.Line - LineOffset) * 16 + 5;
				Point[] arr = new Point[] {
					new Point(x,y),
					new Point(x+7,y),
					new Point(x+7,y-3),
					new Point(x+12,y+2),
					new Point(x+7,y+7),
					new Point(x+7,y+4),
					new Point(x,y+4),
					new Point(x,y)
				};
				g.DrawPolygon(pen,arr);
				g.FillPolygon(brush,arr);
			}
		}
		
		/// <summary>
		/// Refresh clears what was drawn on the panel, and then a ball is drawn for each breakpoint
		/// inside the visible range [LineOffset, LineOffset + LinesPerPage).
		/// </summary>
		void DrawBreakPoints() {
			ICommand[] cmds = breakPoints.FindAll(
				p => (p as CommandBase).Line >= LineOffset && (p as CommandBase).Line < LineOffset + LinesPerPage
			).ToArray();
			
			bpIndicator.Refresh();
			
			foreach (CommandBase cmd in cmds) {
				DrawBall(cmd,BREAKPOINT_COLOR);
			}
		}
		
		#endregion
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(!DesignMode)
				RefreshEditor();
		}
		
		/// <summary>
		/// Redraws the arrow and breakpoint balls, since marks drawn outside painting do not last.
		/// </summary>
		private void RefreshEditor() {
			if(debugger == null)
				return;
			if(currCmd != null) {
				// When the sync value is 3, the arrow takes the breakpoint color or the panel's
				// back color instead of yellow.
				if (debugger.CurrentSync == 3) {
					if (breakPoints.Contains(currCmd))
						DrawArrow(currCmd, BREAKPOINT_COLOR);
					else
						DrawArrow(currCmd, bpIndicator.BackColor);
				}
				else {
					DrawArrow(currCmd,Color.Yellow);
				}
			}
			
			DrawBreakPoints();
		}
		
		private void codeEditor_VScroll(object sender, EventArgs e) {
			
			if(InvokeRequired) {
				Invoke(new EventHandler(codeEditor_VScroll), sender, e);
				return;
			}

			RefreshEditor();
		}

		/// <summary>
		/// Scroll position divided by 16 and rounded up: 33 gives 2 and then 3 because 32 &lt; 33,
		/// while 32 gives exactly 2.
		/// </summary>
		private int LineOffset {
			get {
				int scrollPos = NativeMethods.GetVScrollPos(rbCodeEditor.Handle);
				int offset = scrollPos / 16;
				if(offset * 16 < scrollPos)
					offset++;
				return offset;
			}
		}

		private int LinesPerPage {
			get {
				// Whole 16-pixel rows only: a client height of 143 gives 8.
				return rbCodeEditor.ClientRectangle.Height / 16;
			}
		}
		
		public bool Readonly {
			get {
				return rbCodeEditor.ReadOnly;
			}
			set {
				rbCodeEditor.ReadOnly = value;
			}
		}
		public override string Text {
			get {
				return rbCodeEditor.Text;
			}
			set {
				rbCodeEditor.Text = value;
			}
		}
		
		private void rbCodeEditor_KeyDown(object sender, KeyEventArgs e) {
			
			if(InvokeRequired) {
				Invoke(new EventHandler<KeyEventArgs>(rbCodeEditor_KeyDown), sender, e);
				return;
			}
			// Raised on every key before shortcuts are handled, so listeners can read the new line
			// and column.
			OnCursorPositionChanged();
			if(e.Control) {
				if(e.KeyCode == Keys.A) {
					rbCodeEditor.SelectAll();
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.F) {
					// Opens a find-and-replace window owned by this control and bound to the text
					// box, without blocking.
					new FindAndReplace() { Editor = rbCodeEditor }.Show(this);
					e.Handled = true;
				}
			}
		}

		[Browsable(false)]
		public int CurrentLine {
			// One-based line of the caret.
			get { return rbCodeEditor.GetLineFromCharIndex(rbCodeEditor.SelectionStart) + 1; }
		}

		[Browsable(false)]
		public int CurrentColumn {
			// One-based column: a caret at index 12 on a line starting at index 10 gives 3.
			get { return rbCodeEditor.SelectionStart - rbCodeEditor.GetFirstCharIndexOfCurrentLine() + 1; }
		}
		
		private void rbCodeEditor_MouseDown(object sender, MouseEventArgs e) {
			if(InvokeRequired) {
				Invoke(new EventHandler<MouseEventArgs>(rbCodeEditor_MouseDown), sender, e);
				return;
			}
			OnCursorPositionChanged();
		}

		/// <summary>
		/// Sums line lengths, each with its newline, up to the given zero-based line, so the caret
		/// lands at the start of that line.
		/// </summary>
		public void GotoLine(int line) {
			int i = 0, pos = 0;
			foreach (string txt in rbCodeEditor.Lines) {
				if (i == line)
					break;
				pos += txt.Length + 1;
				i++;
			}

			rbCodeEditor.SelectionStart = pos;
			rbCodeEditor.ScrollToCaret();
			rbCodeEditor.Focus();

			OnCursorPositionChanged();
		}

		/// <summary>
		/// Does nothing when no handler is subscribed.
		/// </summary>
		void OnCursorPositionChanged() {
			if (CursorPositionChanged != null)
				CursorPositionChanged(this, EventArgs.Empty);
		}
	}
}
