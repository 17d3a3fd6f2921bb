/*
 * Ties the driver list to the views on the right. When the panel adds a driver, the form
 * subscribes to that driver's events. When the active driver changes, it refills the property
 * grid, data history, log, node grid and script views from that driver. Driver events arrive on
 * other threads and are marshalled to the UI thread. Menu and tool bar commands act on the panel's
 * active driver, and UpdateDriverCommands recomputes which commands are enabled after each change.
 * Plugins are loaded when the form loads and unloaded when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AnySerialPort.Common.Controls;
using AnySerialPort.Common.Controls.OptionsUI;
using AnySerialPort.Data;
using AnySerialPort.IDE;
using AnySerialPort.Log;
using AnySerialPort.PluginFramework;
using AnySerialPort.UIComponents;

namespace AnySerialPort
{
    /// <summary>
    /// The program's main window: the driver list, the active driver's properties, data history,
    /// log, script and variables, menus, tool bar and status bar.
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip menuStrip;
        private ToolStripMenuItem miFile;
        private ToolStripMenuItem miOpen;
        private ToolStripMenuItem miSave;
        private ToolStripSeparator miFileSeparator;
        private ToolStripMenuItem miExit;
        private ToolStripMenuItem miDriver;
        private ToolStripMenuItem miStart;
        private ToolStripMenuItem miStop;
        private ToolStripMenuItem miManualUpload;
        private ToolStripSeparator miDriverSeparator;
        private ToolStripMenuItem miDatabase;
        private ToolStripMenuItem miLicence;
        private ToolStripMenuItem miLookupTables;
        private ToolStripMenuItem miDebug;
        private ToolStripMenuItem miAttach;
        private ToolStripMenuItem miDetach;
        private ToolStripSeparator miDebugSeparator;
        private ToolStripMenuItem miStep;
        private ToolStripMenuItem miContinue;
        private ToolStripMenuItem miPause;
        private ToolStripMenuItem miTools;
        private ToolStripMenuItem miOptions;
        private ToolStrip toolStrip;
        private ToolStripButton btnOpen;
        private ToolStripButton btnStart;
        private ToolStripButton btnStop;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblStatus;
        private IndicatorPanel indicatorPanel;
        private TabControl tabControl;
        private TabPage tabProperties;
        private TabPage tabData;
        private TabPage tabLog;
        private TabPage tabNodes;
        private TabPage tabScript;
        private PropertyGrid propertyGrid;
        private TextBox txtHistory;
        private ListBox lstLog;
        private NodeGridViewer nodeGridViewer;
        private CodeEditor codeEditor;
        private LocalsWindow localsWindow;
        private OpenFileDialog openFileDialog;
        private IContainer components = null;

        /// <summary>
        /// Plugins whose Load returned; each is unloaded and the list is cleared when the form
        /// closes.
        /// </summary>
        private readonly List<IPlugin> plugins = new List<IPlugin>();
        /// <summary>
        /// Created for the active driver's state machine in ShowScript and replaced on every driver
        /// change.
        /// </summary>
        private Debugger debugger;
        /// <summary>
        /// True between Attach and Detach. It enables the Debug commands and makes ShowScript
        /// detach before it replaces the debugger.
        /// </summary>
        private bool debugging;

        public MainForm()
        {
            InitializeComponent();
            // Sets the starting enabled state of the commands and the status text from the panel's
            // active driver.
            UpdateDriverCommands();
        }

        /// <summary>
        /// Loads each plugin assembly in the Plugins folder beside the program and hands it the
        /// main menu, the tool bar and the driver list. A file that holds no plugin is skipped.
        /// </summary>
        private void LoadPlugins()
        {
            CommandBarManager commandBarManager = new CommandBarManager();
            commandBarManager.CommandBars.Add(new CommandBar("MainMenu", menuStrip.Items));
            commandBarManager.CommandBars.Add(new CommandBar("ToolBar", toolStrip.Items));

            // Plugins get exactly two services: the command bars, and the indicator panel acting
            // as the IDriverManager.
            PluginServiceProvider services = new PluginServiceProvider();
            services.AddService(typeof(ICommandBarManager), commandBarManager);
            services.AddService(typeof(IDriverManager), indicatorPanel);

            // The folder is found from this assembly's location, not from the working directory.
            // When the folder does not exist, no plugin loads and the method returns quietly.
            string folder = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Plugins");
            if (!Directory.Exists(folder))
                return;

            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                IPlugin plugin = Plugin.TryGetInstance(file);
                if (plugin == null)
                    continue;

                // The plugin is added to the list only after Load returns, so only loaded plugins
                // are unloaded at close.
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
            // Plugins are unloaded before the drivers stop, and Terminate is called on every
            // driver in the panel, whether or not it is running.
            foreach (IPlugin plugin in plugins)
                plugin.Unload(UnloadReason.Disable);
            plugins.Clear();

            foreach (Driver driver in indicatorPanel.Drivers)
                driver.Terminate();
        }

        /// <summary>
        /// Runs once for each added driver. Stopped goes straight to the command update, while
        /// Started first clears the views.
        /// </summary>
        private void indicatorPanel_DriverAdded(object sender, DriverEventArgs e)
        {
            e.Driver.DataHandled += driver_DataHandled;
            e.Driver.Logger.EntryWritten += driver_LogEntryWritten;
            e.Driver.Started += driver_Started;
            e.Driver.Stopped += driver_StartedOrStopped;
            e.Driver.NodeCreated += driver_NodeCreated;
        }

        /// <summary>
        /// Refills every view from the new active driver, rebuilding the log from the logger's
        /// stored entries. ShowScript runs before UpdateDriverCommands, so the Debug commands see
        /// the debugging flag already cleared by any detach.
        /// </summary>
        private void indicatorPanel_ActiveDriverChanged(object sender, DriverEventArgs e)
        {
            propertyGrid.SelectedObject = e.Driver;
            ShowHistory();
            lstLog.Items.Clear();
            foreach (LogEntry entry in e.Driver.Logger.Entries)
                lstLog.Items.Add(entry);
            nodeGridViewer.TreeNotation = e.Driver.TreeParserTemplates[Driver.GRIDVIEW_TREEPARSER_TEMPLATENAME];
            nodeGridViewer.ActiveDriver = e.Driver;
            ShowScript(e.Driver);
            UpdateDriverCommands();
        }

        /// <summary>
        /// Shows the driver's script and variables through a new debugger; the one attached to the
        /// previous driver is detached first, so its script runs on.
        /// </summary>
        private void ShowScript(Driver driver)
        {
            if (debugging)
                miDetach_Click(this, EventArgs.Empty);
            debugger = new Debugger(driver.StateMachine);
            codeEditor.SetDebugger(debugger);
            localsWindow.SetDebugger(debugger);
        }

        // The driver events come from the port and script threads.
        private void driver_DataHandled(object sender, SerialDataEventArgs e)
        {
            // Only the active driver's data is shown. ShowHistory reads the active driver again on
            // the UI thread, so a switch in between shows the newly active driver's history.
            if (sender == indicatorPanel.ActiveDriver)
                BeginInvoke(new MethodInvoker(ShowHistory));
        }

        private void driver_LogEntryWritten(object sender, LogEntryEventArgs e)
        {
            // Reads the active driver once, so the null check and the comparison use the same
            // driver. Entries from inactive drivers are dropped here; they appear from
            // Logger.Entries when that driver becomes active.
            Driver active = indicatorPanel.ActiveDriver;
            if (active != null && sender == active.Logger)
                BeginInvoke(new MethodInvoker(delegate { lstLog.Items.Add(e.Entry); }));
        }

        private void driver_NodeCreated(object sender, NodeEventArgs e)
        {
            // Rows are added for every driver, not only the active one, and the sending driver is
            // passed along with each row.
            BeginInvoke(new MethodInvoker(delegate { nodeGridViewer.AddRow((Driver)sender, e.Node); }));
        }

        // Run starts with an empty log and history; the entries it wrote before Started are
        // still queued for the log view, so the views are emptied before they are added.
        private void driver_Started(object sender, EventArgs e)
        {
            // Invoke makes the driver's thread wait until the log is emptied and the history
            // reloaded.
            if (sender == indicatorPanel.ActiveDriver)
                Invoke(new MethodInvoker(delegate { lstLog.Items.Clear(); ShowHistory(); }));
            driver_StartedOrStopped(sender, e);
        }

        private void driver_StartedOrStopped(object sender, EventArgs e)
        {
            // Queued rather than run directly, because this runs on a driver thread and
            // UpdateDriverCommands changes controls.
            BeginInvoke(new MethodInvoker(UpdateDriverCommands));
        }

        /// <summary>
        /// Replaces the whole text with the driver's DataHistory each time, then moves the caret to
        /// the end so the latest data is in view. With no active driver, the box is emptied.
        /// </summary>
        private void ShowHistory()
        {
            Driver driver = indicatorPanel.ActiveDriver;
            txtHistory.Text = driver == null ? "" : driver.DataHistory;
            txtHistory.SelectionStart = txtHistory.TextLength;
            txtHistory.ScrollToCaret();
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Refreshes the selected indicator's description and the status text, both of which
            // show the driver's Description.
            indicatorPanel.SelectedIndicator.ShowDescription();
            UpdateDriverCommands();
        }

        /// <summary>
        /// Derives every command state from the active driver and the debugging flag. With no
        /// driver, only Open and Exit stay usable. Start and Stop exclude each other, and Manual
        /// upload needs a running driver that supports it. Example: a stopped driver turns Start on
        /// and Stop off, and the status shows its Description without " - running".
        /// </summary>
        private void UpdateDriverCommands()
        {
            Driver driver = indicatorPanel.ActiveDriver;
            bool running = driver != null && driver.IsRunning;
            miSave.Enabled = driver != null;
            miStart.Enabled = btnStart.Enabled = driver != null && !running;
            miStop.Enabled = btnStop.Enabled = running;
            // running is false when driver is null, so IsManualUploadSupported is never read on
            // null.
            miManualUpload.Enabled = running && driver.IsManualUploadSupported;
            miDatabase.Enabled = miLicence.Enabled = miLookupTables.Enabled = miOptions.Enabled = driver != null;
            miAttach.Enabled = driver != null && !debugging;
            miDetach.Enabled = miStep.Enabled = miContinue.Enabled = miPause.Enabled = debugging;
            lblStatus.Text = driver == null ? "Ready" : driver.Description + (running ? " - running" : "");
        }

        private void miOpen_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Each selected file becomes one driver in the panel.
                foreach (string fileName in openFileDialog.FileNames)
                    indicatorPanel.AddDriver(fileName);
            }
        }

        private void miSave_Click(object sender, EventArgs e)
        {
            // Reached only with an active driver, because UpdateDriverCommands disables Save
            // otherwise.
            indicatorPanel.ActiveDriver.Save();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void miStart_Click(object sender, EventArgs e)
        {
            // Updates the commands at once; the driver's Started event queues another update
            // later.
            indicatorPanel.ActiveDriver.Run();
            UpdateDriverCommands();
        }

        private void miStop_Click(object sender, EventArgs e)
        {
            indicatorPanel.ActiveDriver.Terminate();
            UpdateDriverCommands();
        }

        private void miManualUpload_Click(object sender, EventArgs e)
        {
            string barcode = AskBarcode();
            // Cancel returns null and uploads nothing; an empty text is still sent as the barcode.
            if (barcode == null)
                return;

            bool uploaded = indicatorPanel.ActiveDriver.ManualUpload(barcode);
            MessageBox.Show(this, uploaded ? "Manual upload succeeded." : "Manual upload failed.", Text);
        }

        /// <summary>
        /// Builds a small modal prompt in code. The text is read in the return statement, before
        /// the using blocks dispose the form and its controls.
        /// </summary>
        private string AskBarcode()
        {
            using (Form prompt = new Form())
            using (TextBox txtBarcode = new TextBox())
            using (Button btnOK = new Button())
            using (Button btnCancel = new Button())
            {
                prompt.Text = "Manual upload";
                prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
                prompt.StartPosition = FormStartPosition.CenterParent;
                prompt.ClientSize = new Size(300, 70);
                txtBarcode.SetBounds(10, 10, 280, 20);
                btnOK.SetBounds(134, 40, 75, 23);
                btnOK.Text = "OK";
                btnOK.DialogResult = DialogResult.OK;
                btnCancel.SetBounds(215, 40, 75, 23);
                btnCancel.Text = "Cancel";
                btnCancel.DialogResult = DialogResult.Cancel;
                prompt.Controls.AddRange(new Control[] { txtBarcode, btnOK, btnCancel });
                prompt.AcceptButton = btnOK;
                prompt.CancelButton = btnCancel;
                return prompt.ShowDialog(this) == DialogResult.OK ? txtBarcode.Text : null;
            }
        }

        private void miDatabase_Click(object sender, EventArgs e)
        {
            indicatorPanel.ActiveDriver.ShowDataConnectionDialog();
        }

        private void miLicence_Click(object sender, EventArgs e)
        {
            using (ApplyDriverLicence dialog = new ApplyDriverLicence())
            {
                // The dialog works on the active driver.
                dialog.Driver = indicatorPanel.ActiveDriver;
                dialog.ShowDialog(this);
            }
        }

        private void miLookupTables_Click(object sender, EventArgs e)
        {
            using (DataTableViewer viewer = new DataTableViewer())
            {
                viewer.SetDataSource(indicatorPanel.ActiveDriver);
                viewer.ShowDialog(this);
            }
        }

        private void miOptions_Click(object sender, EventArgs e)
        {
            using (OptionsWindow window = new OptionsWindow())
            {
                // Registers the serial port and data logging pages, then shows the active driver's
                // settings. Only OK refreshes the property grid so that it shows changed values.
                window.RegisterControl(window.NODE_SERIALPORT, new SerialPortSettings());
                window.RegisterControl(window.NODE_GENERAL, new DataLogging());
                window.SetDriver(indicatorPanel.ActiveDriver);
                if (window.ShowDialog(this) == DialogResult.OK)
                    propertyGrid.Refresh();
            }
        }

        /// <summary>
        /// Attaching pauses the script at its next command (its first when the driver is started
        /// afterwards).
        /// </summary>
        private void miAttach_Click(object sender, EventArgs e)
        {
            // Switches to the Script tab so the code editor and locals are in view when the script
            // pauses.
            tabControl.SelectedTab = tabScript;
            // Sends the same value that Pause uses, before attaching.
            debugger.SetSync(0);
            debugger.Attach();
            debugging = true;
            UpdateDriverCommands();
        }

        private void miDetach_Click(object sender, EventArgs e)
        {
            // The debugger object is kept, so a later Attach reuses it for the same driver.
            debugger.Detach();
            debugging = false;
            UpdateDriverCommands();
        }

        private void miStep_Click(object sender, EventArgs e)
        {
            // Step, Continue and Pause are enabled only while debugging, so debugger is set
            // whenever these handlers run.
            debugger.SetSync(1);
        }

        private void miContinue_Click(object sender, EventArgs e)
        {
            debugger.SetSync(2);
        }

        private void miPause_Click(object sender, EventArgs e)
        {
            debugger.SetSync(0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tool bar buttons reuse the menu items' Click handlers, so Open, Start and Stop
        /// behave the same from either place. The panel's DriverAdded and ActiveDriverChanged
        /// events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.menuStrip = new MenuStrip();
            this.miFile = new ToolStripMenuItem();
            this.miOpen = new ToolStripMenuItem();
            this.miSave = new ToolStripMenuItem();
            this.miFileSeparator = new ToolStripSeparator();
            this.miExit = new ToolStripMenuItem();
            this.miDriver = new ToolStripMenuItem();
            this.miStart = new ToolStripMenuItem();
            this.miStop = new ToolStripMenuItem();
            this.miManualUpload = new ToolStripMenuItem();
            this.miDriverSeparator = new ToolStripSeparator();
            this.miDatabase = new ToolStripMenuItem();
            this.miLicence = new ToolStripMenuItem();
            this.miLookupTables = new ToolStripMenuItem();
            this.miDebug = new ToolStripMenuItem();
            this.miAttach = new ToolStripMenuItem();
            this.miDetach = new ToolStripMenuItem();
            this.miDebugSeparator = new ToolStripSeparator();
            this.miStep = new ToolStripMenuItem();
            this.miContinue = new ToolStripMenuItem();
            this.miPause = new ToolStripMenuItem();
            this.miTools = new ToolStripMenuItem();
            this.miOptions = new ToolStripMenuItem();
            this.toolStrip = new ToolStrip();
            this.btnOpen = new ToolStripButton();
            this.btnStart = new ToolStripButton();
            this.btnStop = new ToolStripButton();
            this.statusStrip = new StatusStrip();
            this.lblStatus = new ToolStripStatusLabel();
            this.indicatorPanel = new IndicatorPanel();
            this.tabControl = new TabControl();
            this.tabProperties = new TabPage();
            this.tabData = new TabPage();
            this.tabLog = new TabPage();
            this.tabNodes = new TabPage();
            this.tabScript = new TabPage();
            this.propertyGrid = new PropertyGrid();
            this.txtHistory = new TextBox();
            this.lstLog = new ListBox();
            this.nodeGridViewer = new NodeGridViewer();
            this.codeEditor = new CodeEditor();
            this.localsWindow = new LocalsWindow();
            this.openFileDialog = new OpenFileDialog();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.miFile, this.miDriver, this.miDebug, this.miTools });
            this.menuStrip.Name = "menuStrip";
            // 
            // miFile
            // 
            this.miFile.DropDownItems.AddRange(new ToolStripItem[] { this.miOpen, this.miSave, this.miFileSeparator, this.miExit });
            this.miFile.Name = "miFile";
            this.miFile.Text = "&File";
            // 
            // miOpen
            // 
            this.miOpen.Name = "miOpen";
            this.miOpen.ShortcutKeys = Keys.Control | Keys.O;
            this.miOpen.Text = "&Open driver...";
            this.miOpen.Click += new EventHandler(this.miOpen_Click);
            // 
            // miSave
            // 
            this.miSave.Name = "miSave";
            this.miSave.ShortcutKeys = Keys.Control | Keys.S;
            this.miSave.Text = "&Save";
            this.miSave.Click += new EventHandler(this.miSave_Click);
            // 
            // miExit
            // 
            this.miExit.Name = "miExit";
            this.miExit.Text = "E&xit";
            this.miExit.Click += new EventHandler(this.miExit_Click);
            // 
            // miDriver
            // 
            this.miDriver.DropDownItems.AddRange(new ToolStripItem[] { this.miStart, this.miStop, this.miManualUpload, this.miDriverSeparator, this.miDatabase, this.miLicence, this.miLookupTables });
            this.miDriver.Name = "miDriver";
            this.miDriver.Text = "&Driver";
            // 
            // miStart
            // 
            this.miStart.Name = "miStart";
            this.miStart.ShortcutKeys = Keys.F5;
            this.miStart.Text = "&Start";
            this.miStart.Click += new EventHandler(this.miStart_Click);
            // 
            // miStop
            // 
            this.miStop.Name = "miStop";
            this.miStop.ShortcutKeys = Keys.Shift | Keys.F5;
            this.miStop.Text = "S&top";
            this.miStop.Click += new EventHandler(this.miStop_Click);
            // 
            // miManualUpload
            // 
            this.miManualUpload.Name = "miManualUpload";
            this.miManualUpload.Text = "&Manual upload...";
            this.miManualUpload.Click += new EventHandler(this.miManualUpload_Click);
            // 
            // miDatabase
            // 
            this.miDatabase.Name = "miDatabase";
            this.miDatabase.Text = "&Database connection...";
            this.miDatabase.Click += new EventHandler(this.miDatabase_Click);
            // 
            // miLicence
            // 
            this.miLicence.Name = "miLicence";
            this.miLicence.Text = "Apply &licence...";
            this.miLicence.Click += new EventHandler(this.miLicence_Click);
            // 
            // miLookupTables
            // 
            this.miLookupTables.Name = "miLookupTables";
            this.miLookupTables.Text = "Look&up tables...";
            this.miLookupTables.Click += new EventHandler(this.miLookupTables_Click);
            // 
            // miDebug
            // 
            this.miDebug.DropDownItems.AddRange(new ToolStripItem[] { this.miAttach, this.miDetach, this.miDebugSeparator, this.miStep, this.miContinue, this.miPause });
            this.miDebug.Name = "miDebug";
            this.miDebug.Text = "De&bug";
            // 
            // miAttach
            // 
            this.miAttach.Name = "miAttach";
            this.miAttach.Text = "&Attach";
            this.miAttach.Click += new EventHandler(this.miAttach_Click);
            // 
            // miDetach
            // 
            this.miDetach.Name = "miDetach";
            this.miDetach.Text = "&Detach";
            this.miDetach.Click += new EventHandler(this.miDetach_Click);
            // 
            // miStep
            // 
            this.miStep.Name = "miStep";
            this.miStep.Text = "&Step";
            this.miStep.Click += new EventHandler(this.miStep_Click);
            // 
            // miContinue
            // 
            this.miContinue.Name = "miContinue";
            this.miContinue.Text = "&Continue to breakpoint";
            this.miContinue.Click += new EventHandler(this.miContinue_Click);
            // 
            // miPause
            // 
            this.miPause.Name = "miPause";
            this.miPause.Text = "&Pause";
            this.miPause.Click += new EventHandler(this.miPause_Click);
            // 
            // miTools
            // 
            this.miTools.DropDownItems.AddRange(new ToolStripItem[] { this.miOptions });
            this.miTools.Name = "miTools";
            this.miTools.Text = "&Tools";
            // 
            // miOptions
            // 
            this.miOptions.Name = "miOptions";
            this.miOptions.Text = "&Options...";
            this.miOptions.Click += new EventHandler(this.miOptions_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.btnOpen, this.btnStart, this.btnStop });
            this.toolStrip.Name = "toolStrip";
            // 
            // btnOpen
            // 
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new EventHandler(this.miOpen_Click);
            // 
            // btnStart
            // 
            this.btnStart.Name = "btnStart";
            this.btnStart.Text = "Start";
            this.btnStart.Click += new EventHandler(this.miStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Name = "btnStop";
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new EventHandler(this.miStop_Click);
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
            // indicatorPanel
            // 
            this.indicatorPanel.AutoScroll = true;
            this.indicatorPanel.BorderStyle = BorderStyle.Fixed3D;
            this.indicatorPanel.Dock = DockStyle.Left;
            this.indicatorPanel.Name = "indicatorPanel";
            this.indicatorPanel.Width = 220;
            this.indicatorPanel.DriverAdded += new EventHandler<DriverEventArgs>(this.indicatorPanel_DriverAdded);
            this.indicatorPanel.ActiveDriverChanged += new EventHandler<DriverEventArgs>(this.indicatorPanel_ActiveDriverChanged);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabProperties);
            this.tabControl.Controls.Add(this.tabData);
            this.tabControl.Controls.Add(this.tabLog);
            this.tabControl.Controls.Add(this.tabNodes);
            this.tabControl.Controls.Add(this.tabScript);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.propertyGrid);
            this.tabProperties.Name = "tabProperties";
            this.tabProperties.Text = "Properties";
            // 
            // tabData
            // 
            this.tabData.Controls.Add(this.txtHistory);
            this.tabData.Name = "tabData";
            this.tabData.Text = "Data";
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.lstLog);
            this.tabLog.Name = "tabLog";
            this.tabLog.Text = "Log";
            // 
            // tabNodes
            // 
            this.tabNodes.Controls.Add(this.nodeGridViewer);
            this.tabNodes.Name = "tabNodes";
            this.tabNodes.Text = "Nodes";
            // 
            // tabScript
            // 
            this.tabScript.Controls.Add(this.codeEditor);
            this.tabScript.Controls.Add(this.localsWindow);
            this.tabScript.Name = "tabScript";
            this.tabScript.Text = "Script";
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = DockStyle.Fill;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // txtHistory
            // 
            this.txtHistory.Dock = DockStyle.Fill;
            this.txtHistory.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.txtHistory.Multiline = true;
            this.txtHistory.Name = "txtHistory";
            this.txtHistory.ReadOnly = true;
            this.txtHistory.ScrollBars = ScrollBars.Both;
            this.txtHistory.WordWrap = false;
            // 
            // lstLog
            // 
            this.lstLog.Dock = DockStyle.Fill;
            this.lstLog.IntegralHeight = false;
            this.lstLog.Name = "lstLog";
            // 
            // nodeGridViewer
            // 
            this.nodeGridViewer.Dock = DockStyle.Fill;
            this.nodeGridViewer.Name = "nodeGridViewer";
            // 
            // codeEditor
            // 
            this.codeEditor.Dock = DockStyle.Fill;
            this.codeEditor.Name = "codeEditor";
            // 
            // localsWindow
            // 
            this.localsWindow.Dock = DockStyle.Bottom;
            this.localsWindow.Height = 160;
            this.localsWindow.Name = "localsWindow";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Drivers (*.drv)|*.drv|All files (*.*)|*.*";
            this.openFileDialog.Multiselect = true;
            // 
            // MainForm
            // 
            this.ClientSize = new Size(900, 600);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.indicatorPanel);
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
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
