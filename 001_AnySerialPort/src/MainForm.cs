using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AnySerialPort
{
    /// <summary>
    /// The program's main window: menus, tool bar and status bar.
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip menuStrip;
        private ToolStripMenuItem miFile;
        private ToolStripMenuItem miExit;
        private ToolStripMenuItem miDriver;
        private ToolStripMenuItem miTools;
        private ToolStrip toolStrip;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblStatus;
        private IContainer components = null;

        public MainForm()
        {
            InitializeComponent();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.menuStrip = new MenuStrip();
            this.miFile = new ToolStripMenuItem();
            this.miExit = new ToolStripMenuItem();
            this.miDriver = new ToolStripMenuItem();
            this.miTools = new ToolStripMenuItem();
            this.toolStrip = new ToolStrip();
            this.statusStrip = new StatusStrip();
            this.lblStatus = new ToolStripStatusLabel();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.miFile, this.miDriver, this.miTools });
            this.menuStrip.Name = "menuStrip";
            // 
            // miFile
            // 
            this.miFile.DropDownItems.AddRange(new ToolStripItem[] { this.miExit });
            this.miFile.Name = "miFile";
            this.miFile.Text = "&File";
            // 
            // miExit
            // 
            this.miExit.Name = "miExit";
            this.miExit.Text = "E&xit";
            this.miExit.Click += new EventHandler(this.miExit_Click);
            // 
            // miDriver
            // 
            this.miDriver.Name = "miDriver";
            this.miDriver.Text = "&Driver";
            // 
            // miTools
            // 
            this.miTools.Name = "miTools";
            this.miTools.Text = "&Tools";
            // 
            // toolStrip
            // 
            this.toolStrip.Name = "toolStrip";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.lblStatus });
            this.statusStrip.Name = "statusStrip";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Spring = true;
            this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            this.lblStatus.Text = "Ready";
            // 
            // MainForm
            // 
            this.ClientSize = new Size(800, 560);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.statusStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "AnySerialPort";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
