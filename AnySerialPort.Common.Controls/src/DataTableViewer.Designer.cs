namespace AnySerialPort.Common.Controls
{
    partial class DataTableViewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Column1");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Column2");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Column3");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Table1", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Column1");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Column2");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Table2", new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode6});
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Tables", new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode7});
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.dataTableGrid1 = new AnySerialPort.Common.Controls.DataTableGrid();
            this.cmForDataTableNode = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miNewColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miRenameTableName = new System.Windows.Forms.ToolStripMenuItem();
            this.miDeleteTable = new System.Windows.Forms.ToolStripMenuItem();
            this.cmForDataColumnNode = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miRenameColumnName = new System.Windows.Forms.ToolStripMenuItem();
            this.miDeleteColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.cmForNodeTables = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miNewTable = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miFileImport = new System.Windows.Forms.ToolStripMenuItem();
            this.miFileExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.localizedTextProvider1 = new AnySerialPort.Localization.LocalizedTextProvider(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataTableGrid1)).BeginInit();
            this.cmForDataTableNode.SuspendLayout();
            this.cmForDataColumnNode.SuspendLayout();
            this.cmForNodeTables.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel1MinSize = 180;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataTableGrid1);
            this.splitContainer1.Size = new System.Drawing.Size(631, 424);
            this.splitContainer1.SplitterDistance = 180;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 9;
            // 
            // treeView1
            // 
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.LabelEdit = true;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            treeNode1.Name = "Node2";
            treeNode1.Text = "Column1";
            treeNode2.Name = "Node4";
            treeNode2.Text = "Column2";
            treeNode3.Name = "Node5";
            treeNode3.Text = "Column3";
            treeNode4.Name = "Node1";
            treeNode4.Text = "Table1";
            treeNode5.Name = "Node7";
            treeNode5.Text = "Column1";
            treeNode6.Name = "Node8";
            treeNode6.Text = "Column2";
            treeNode7.Name = "Node6";
            treeNode7.Text = "Table2";
            treeNode8.Name = "Node0";
            treeNode8.Text = "Tables";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode8});
            this.treeView1.Size = new System.Drawing.Size(178, 422);
            this.treeView1.TabIndex = 7;
            this.treeView1.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            this.treeView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView1_KeyDown);
            // 
            // dataTableGrid1
            // 
            this.dataTableGrid1.AllowUserToOrderColumns = true;
            this.dataTableGrid1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataTableGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataTableGrid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataTableGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataTableGrid1.Location = new System.Drawing.Point(0, 0);
            this.dataTableGrid1.Name = "dataTableGrid1";
            this.dataTableGrid1.RowHeadersWidth = 21;
            this.dataTableGrid1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataTableGrid1.Size = new System.Drawing.Size(446, 422);
            this.dataTableGrid1.TabIndex = 0;
            // 
            // cmForDataTableNode
            // 
            this.cmForDataTableNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNewColumn,
            this.toolStripSeparator2,
            this.miRenameTableName,
            this.miDeleteTable});
            this.cmForDataTableNode.Name = "cmForDataTableNode";
            this.cmForDataTableNode.Size = new System.Drawing.Size(145, 76);
            // 
            // miNewColumn
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miNewColumn, "ID_NEW_COLUMN");
            this.miNewColumn.Name = "miNewColumn";
            this.miNewColumn.Size = new System.Drawing.Size(144, 22);
            this.miNewColumn.Text = "New Column";
            this.miNewColumn.Click += new System.EventHandler(this.miNewColumn_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(141, 6);
            // 
            // miRenameTableName
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miRenameTableName, "ID_RENAME");
            this.miRenameTableName.Name = "miRenameTableName";
            this.miRenameTableName.Size = new System.Drawing.Size(144, 22);
            this.miRenameTableName.Text = "Rename";
            this.miRenameTableName.Click += new System.EventHandler(this.RenameNodeLabel);
            // 
            // miDeleteTable
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miDeleteTable, "ID_DELETE");
            this.miDeleteTable.Name = "miDeleteTable";
            this.miDeleteTable.Size = new System.Drawing.Size(144, 22);
            this.miDeleteTable.Text = "Delete";
            this.miDeleteTable.Click += new System.EventHandler(this.miDeleteTable_Click);
            // 
            // cmForDataColumnNode
            // 
            this.cmForDataColumnNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRenameColumnName,
            this.miDeleteColumn});
            this.cmForDataColumnNode.Name = "cmForDataColumnNode";
            this.cmForDataColumnNode.Size = new System.Drawing.Size(125, 48);
            // 
            // miRenameColumnName
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miRenameColumnName, "ID_RENAME");
            this.miRenameColumnName.Name = "miRenameColumnName";
            this.miRenameColumnName.Size = new System.Drawing.Size(124, 22);
            this.miRenameColumnName.Text = "Rename";
            this.miRenameColumnName.Click += new System.EventHandler(this.RenameNodeLabel);
            // 
            // miDeleteColumn
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miDeleteColumn, "ID_DELETE");
            this.miDeleteColumn.Name = "miDeleteColumn";
            this.miDeleteColumn.Size = new System.Drawing.Size(124, 22);
            this.miDeleteColumn.Text = "Delete";
            this.miDeleteColumn.Click += new System.EventHandler(this.miDeleteColumn_Click);
            // 
            // cmForNodeTables
            // 
            this.cmForNodeTables.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNewTable});
            this.cmForNodeTables.Name = "cmForNodeTables";
            this.cmForNodeTables.Size = new System.Drawing.Size(136, 26);
            // 
            // miNewTable
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miNewTable, "ID_NEW_TABLE");
            this.miNewTable.Name = "miNewTable";
            this.miNewTable.Size = new System.Drawing.Size(135, 22);
            this.miNewTable.Text = "New Table";
            this.miNewTable.Click += new System.EventHandler(this.miNewTable_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menuStrip1.Size = new System.Drawing.Size(631, 24);
            this.menuStrip1.TabIndex = 10;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFileImport,
            this.miFileExport,
            this.toolStripSeparator1,
            this.miFileExit});
            this.localizedTextProvider1.SetLocalizedText(this.fileToolStripMenuItem, "ID_FILE");
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // miFileImport
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miFileImport, "ID_IMPORT");
            this.miFileImport.Name = "miFileImport";
            this.miFileImport.Size = new System.Drawing.Size(117, 22);
            this.miFileImport.Text = "Import";
            this.miFileImport.Click += new System.EventHandler(this.miFileImport_Click);
            // 
            // miFileExport
            // 
            this.miFileExport.Enabled = false;
            this.localizedTextProvider1.SetLocalizedText(this.miFileExport, "ID_EXPORT");
            this.miFileExport.Name = "miFileExport";
            this.miFileExport.Size = new System.Drawing.Size(117, 22);
            this.miFileExport.Text = "Export";
            this.miFileExport.Click += new System.EventHandler(this.miFileExport_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(114, 6);
            // 
            // miFileExit
            // 
            this.localizedTextProvider1.SetLocalizedText(this.miFileExit, "ID_EXIT");
            this.miFileExit.Name = "miFileExit";
            this.miFileExit.Size = new System.Drawing.Size(117, 22);
            this.miFileExit.Text = "Exit";
            this.miFileExit.Click += new System.EventHandler(this.miFileExit_Click);
            // 
            // DataTableViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(631, 448);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(639, 475);
            this.Name = "DataTableViewer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data Sources";
            this.Load += new System.EventHandler(this.LookupTableViewer_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataTableGrid1)).EndInit();
            this.cmForDataTableNode.ResumeLayout(false);
            this.cmForDataColumnNode.ResumeLayout(false);
            this.cmForNodeTables.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ContextMenuStrip cmForDataTableNode;
        private System.Windows.Forms.ToolStripMenuItem miNewColumn;
        private System.Windows.Forms.ToolStripMenuItem miDeleteTable;
        private System.Windows.Forms.ToolStripMenuItem miRenameTableName;
        private System.Windows.Forms.ContextMenuStrip cmForDataColumnNode;
        private System.Windows.Forms.ToolStripMenuItem miDeleteColumn;
        private System.Windows.Forms.ToolStripMenuItem miRenameColumnName;
        private System.Windows.Forms.ContextMenuStrip cmForNodeTables;
        private System.Windows.Forms.ToolStripMenuItem miNewTable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miFileImport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miFileExit;
        private DataTableGrid dataTableGrid1;
        private AnySerialPort.Localization.LocalizedTextProvider localizedTextProvider1;
        private System.Windows.Forms.ToolStripMenuItem miFileExport;

    }
}
