using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AnySerialPort.PluginFramework;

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

        private readonly List<IPlugin> plugins = new List<IPlugin>();

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads each plugin assembly in the Plugins folder beside the program and hands it the
        /// main menu and tool bar. A file that holds no plugin is skipped.
        /// </summary>
        private void LoadPlugins()
        {
            CommandBarManager commandBarManager = new CommandBarManager();
            commandBarManager.CommandBars.Add(new CommandBar("MainMenu", menuStrip.Items));
            commandBarManager.CommandBars.Add(new CommandBar("ToolBar", toolStrip.Items));

            PluginServiceProvider services = new PluginServiceProvider();
            services.AddService(typeof(ICommandBarManager), commandBarManager);

            string folder = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Plugins");
            if (!Directory.Exists(folder))
                return;

            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                IPlugin plugin = Plugin.TryGetInstance(file);
                if (plugin == null)
                    continue;

                plugin.Load(services);
                plugins.Add(plugin);
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            LoadPlugins();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (IPlugin plugin in plugins)
                plugin.Unload(UnloadReason.Disable);
            plugins.Clear();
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
            this.Load += new EventHandler(this.MainForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
