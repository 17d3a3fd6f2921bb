/*
 * Edits a collection of lookup tables: a tree lists the tables and their columns, and a grid shows
 * the table picked in the tree. SetDataSource takes the driver's tables and scans the driver's
 * generated state-machine code for lookup calls, building the table and column lists that the
 * import wizard offers. Tree selections, label edits and context-menu commands change the
 * collection, then call RefreshTreeView or RefreshDataGridView to bring the tree and grid back in
 * step. The table last shown in the grid is kept as the export source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace AnySerialPort.Common.Controls
{
    using AnySerialPort.Localization;
    using AnySerialPort.StateMachine.Commands;

    public partial class DataTableViewer : Form
    {
        /// <summary>
        /// Collection being edited, assigned from driver.LookupTables; every add, rename and delete
        /// in this form goes through it.
        /// </summary>
        private Data.DataTableCollection dataSource;
        /// <summary>
        /// Table last loaded into the grid; export writes it, and RefreshDataGridView skips
        /// reloading it unless forced.
        /// </summary>
        private Data.DataTable selectedTable;
        /// <summary>
        /// Maps each table name found in lookup calls to its distinct column names, in the order
        /// first seen (source before target); only SetDataSource fills it, and the import wizard
        /// reads it.
        /// </summary>
        private Dictionary<string, List<string>> importTables;

        public DataTableViewer()
        {
            InitializeComponent();
            treeView1.LabelEdit = true;
        }

        /// <summary>
        /// Looks up a localized string by key; used for the root caption, prompts and the default
        /// names of new tables and columns.
        /// </summary>
        private string _T(string name)
        {
            return Locale.GetString(name);
        }

        /// <summary>
        /// Nothing is loaded in design mode; otherwise the designer's sample tree nodes are
        /// replaced by the real tables and the first table, if any, is shown with a forced refresh.
        /// </summary>
        private void LookupTableViewer_Load(object sender, EventArgs e)
        {
            if (this.DesignMode) return;

            // Clear gridview columns
            dataTableGrid1.Columns.Clear();

            RefreshTreeView();
            // With no tables the grid stays empty and Export stays disabled.
            if (dataSource.Count > 0)
                RefreshDataGridView(dataSource[0], true);
        }

        /// <summary>
        /// Generates the state machine's code as text with a do-nothing callback, only so the
        /// lookup calls in it can be found by pattern matching.
        /// </summary>
        public void SetDataSource(Driver driver)
        {
            dataSource = driver.LookupTables;

            ITextWriter writer = new IndentedTextWriter(2);
            driver.StateMachine.GenerateCode(writer, new CodeGenerationEventHandler((ICommand command) => { }));

            importTables = new Dictionary<string, List<string>>();
            // Matches lookup("TABLE", "SOURCE", arg, "TARGET" where exactly one non-quote
            // character must sit between each comma and the next quote; e.g. x = lookup("Units",
            // "Code", y, "Name") gives TABLE=Units, SOURCE=Code, TARGET=Name, and START is the
            // text before it on that line.
            Regex lookupRegex = new Regex("(?<START>.*)lookup\\(\"(?<TABLE>[^\"]+)\",[^\"]\"(?<SOURCE>[^\"]+)\",[^,]+,[^\"]\"(?<TARGET>[^\"]+)\"", RegexOptions.Multiline);
            Match match = lookupRegex.Match(writer.Output);
            while (match.Success)
            {
                string start = match.Groups["START"].Value;
                // A call whose line text starts with // after trimming is commented out and is not
                // recorded.
                if (!start.Trim().StartsWith("//"))
                {
                    string tableName = match.Groups["TABLE"].Value;
                    string source = match.Groups["SOURCE"].Value;
                    string target = match.Groups["TARGET"].Value;
                    // Repeated tables and columns are merged, so two calls on table Units with
                    // Code/Name and Code/Desc yield Units -> [Code, Name, Desc].
                    if (!importTables.ContainsKey(tableName))
                        importTables.Add(tableName, new List<string>());
                    if (!importTables[tableName].Contains(source))
                        importTables[tableName].Add(source);
                    if (!importTables[tableName].Contains(target))
                        importTables[tableName].Add(target);
                }
                match = match.NextMatch();
            }
            // Output has already been read, so the writer can be released here.
            writer.Dispose();
        }

        /// <summary>
        /// Rebuilds the whole tree from the collection under a single root node, which
        /// miNewTable_Click expects at Nodes[0]; a missing collection is replaced by an empty one
        /// first.
        /// </summary>
        private void RefreshTreeView()
        {
            if (dataSource == null)
                dataSource = new Data.DataTableCollection();

            treeView1.Nodes.Clear();
            var projectNode = treeView1.Nodes.Add(_T("ID_TABLES"));

            DataTableNode nTable;
            foreach (var table in dataSource)
            {
                nTable = new DataTableNode(table);
                projectNode.Nodes.Add(nTable);
                foreach (var column in table.Columns)
                    nTable.Nodes.Add(new DataColumnNode(column));
            }
            projectNode.Expand();
        }

        /// <summary>
        /// A null table is ignored; the same table is reloaded only when forceRefresh is set, which
        /// renames need because the table object is unchanged while its names differ. Loading any
        /// table enables Export with that table's name in its caption.
        /// </summary>
        private void RefreshDataGridView(Data.DataTable table, bool forceRefresh)
        {
            if (table != null && (table != selectedTable || forceRefresh))
            {
                selectedTable = table;
                dataTableGrid1.SetDataTable(table);

                // Update buttons
                miFileExport.Text = string.Format(_T("ID_EXPORT_FILE"),table.TableName);
                miFileExport.Enabled = true;
            }
        }

        /// <summary>
        /// Only table nodes change the grid; selecting a column or the root leaves the current
        /// table shown.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.IsSelected)
            {
                if (e.Node is IDataSourceElementContainer)
                {
                    if (e.Node is DataTableNode)
                    {
                        var table = (e.Node as DataTableNode).Table;
                        RefreshDataGridView(table, false);
                    }
                }
            }
        }

        /// <summary>
        /// F2 starts editing only on table and column nodes, so the root caption cannot be renamed
        /// this way.
        /// </summary>
        private void treeView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2 &&
                treeView1.SelectedNode != null &&
                treeView1.SelectedNode is IDataSourceElementContainer)
            {
                treeView1.SelectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// A null label means the edit was cancelled and nothing changes; an accepted label is
        /// written back to the table or column name, and the grid is reloaded so its headers show
        /// the new name.
        /// </summary>
        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                if (e.Node is IDataSourceElementContainer)
                {
                    if (e.Node is DataTableNode)
                    {
                        var table = (e.Node as DataTableNode).Table;
                        table.TableName = e.Label;
                        RefreshDataGridView(table, true);
                    }
                    else if (e.Node is DataColumnNode)
                    {
                        var column = (e.Node as DataColumnNode).Column;
                        column.ColumnName = e.Label;
                        RefreshDataGridView(column.Table, true);
                    }
                }
                else
                {
                    // Edits of the root node are rejected and its caption reverts.
                    e.CancelEdit = true;
                }
            }
        }

        /// <summary>
        /// The clicked node is selected first because every menu handler acts on SelectedNode;
        /// table and column nodes get their own menus and the root gets the New Table menu.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Process only right click events
            if (e.Button == MouseButtons.Right)
            {
                Point mousePos = new Point(e.X, e.Y);
                treeView1.SelectedNode = e.Node;
                if (e.Node is DataTableNode)
                    cmForDataTableNode.Show(treeView1, mousePos);
                else if (e.Node is DataColumnNode)
                    cmForDataColumnNode.Show(treeView1, mousePos);
                else
                    cmForNodeTables.Show(treeView1, mousePos);
            }
        }

        /// <summary>
        /// The new table gets a tree node only when Add reports success; its label is then opened
        /// for editing so the user can name it at once. The grid is not switched to it.
        /// </summary>
        private void miNewTable_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView1.Nodes[0];
            var table = new Data.DataTable(_T("ID_NEW_TABLE"));
            if (dataSource.Add(table))
            {                
                DataTableNode newChild = new DataTableNode(table);
                node.Nodes.Add(newChild);
                node.Expand();
                newChild.BeginEdit();
            }
        }

        /// <summary>
        /// Takes the table's last column as the one just added, then opens its label for editing
        /// and reloads the grid to show it.
        /// </summary>
        private void miNewColumn_Click(object sender, EventArgs e)
        {
            var parentNode = treeView1.SelectedNode as DataTableNode;
            var table = parentNode.Table;
            if (table.AddColumn(_T("ID_NEW_COLUMN")))
            {
                var newChild = new DataColumnNode(table.Columns[table.Columns.Count - 1]);
                parentNode.Nodes.Add(newChild);
                parentNode.Expand();
                newChild.BeginEdit();
                RefreshDataGridView(table, true);
            }
        }

        /// <summary>
        /// The confirmation defaults to No; after a delete the grid shows the first remaining
        /// table, or is emptied when none remain.
        /// </summary>
        private void miDeleteTable_Click(object sender, EventArgs e)
        {
            Debug.Assert(treeView1.SelectedNode != null && treeView1.SelectedNode is DataTableNode);
            var node = treeView1.SelectedNode as DataTableNode;
            if (MessageBox.Show(_T("IDQ_DELETE_TABLE"), _T("ID_CONFIRM"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes)
            {
                dataSource.Remove(node.Table);
                node.Remove();

                if (dataSource.Count > 0)
                    RefreshDataGridView(dataSource[0], true);
                else dataTableGrid1.Columns.Clear();
            }
        }

        /// <summary>
        /// Shared by the Rename items of both context menus.
        /// </summary>
        private void RenameNodeLabel(object sender, EventArgs e)
        {
            Debug.Assert(treeView1.SelectedNode != null && treeView1.SelectedNode is IDataSourceElementContainer);
            treeView1.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// After removal the grid is reloaded through the removed column's Table reference, which
        /// still names the table it belonged to.
        /// </summary>
        private void miDeleteColumn_Click(object sender, EventArgs e)
        {
            Debug.Assert(treeView1.SelectedNode != null && treeView1.SelectedNode is DataColumnNode);
            var node = treeView1.SelectedNode as DataColumnNode;
            if (MessageBox.Show(_T("IDQ_DELETE_COLUMN"), _T("ID_CONFIRM"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes)
            {
                node.Column.Remove();
                node.Remove();

                RefreshDataGridView(node.Column.Table, true);
            }
        }

        private void miFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs a three-step wizard: choose a file, choose a table known from lookup calls, then
        /// set CSV options and column mapping. Any exception while reading or importing is shown as
        /// a message box.
        /// </summary>
        private void miFileImport_Click(object sender, EventArgs e)
        {
            if (importTables.Count == 0)
            {
                MessageBox.Show("Driver does not use any table!");
                return;
            }

            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Title = "File Import Wizard - Step 1 of 3";
                if (fileDialog.ShowDialog() != DialogResult.OK)
                    return;

                try
                {
                    string[] lines = File.ReadAllLines(fileDialog.FileName);
                    using (var selectDialog = new SelectDataTable())
                    {
                        string[] tableNames = new string[importTables.Count];
                        importTables.Keys.CopyTo(tableNames, 0);
                        selectDialog.Tables = tableNames;
                        selectDialog.Text = "File Import Wizard - Step 2 of 3";

                        // Retry in step 3 goes back to step 2; OK or Cancel in step 3 reaches the
                        // break and ends the wizard; Cancel in step 2 ends it too.
                        while (selectDialog.ShowDialog() == DialogResult.OK)
                        {
                            using (var settings = new CSVImportSettings())
                            {
                                settings.Columns = importTables[selectDialog.SelectedTable].ToArray();
                                settings.Lines = lines;
                                settings.Text = "File Import Wizard - Step 3 of 3";
                                DialogResult result = settings.ShowDialog();
                                if (result == DialogResult.OK)
                                {
                                    char[] delimiters = settings.Delimiters;
                                    // Reuses the table with the chosen name if one exists, else
                                    // creates it; columns are added only when Add accepts the
                                    // table.
                                    var table = dataSource.Find(t => t.TableName == selectDialog.SelectedTable)
                                        ?? new Data.DataTable(selectDialog.SelectedTable);
                                    if (dataSource.Add(table))
                                    {
                                        foreach (string column in settings.Columns)
                                            table.AddColumn(column);
                                    }

                                    // With EmptyTable set, old rows are dropped before the import;
                                    // otherwise imported rows add to them.
                                    if (settings.EmptyTable)
                                        table.Rows.Clear();

                                    // ExcludeFirstRow skips only the first line, treating it as a
                                    // header.
                                    bool firstRow = true;
                                    for (int index = 0; index < lines.Length; index++)
                                    {
                                        if (firstRow && settings.ExcludeFirstRow)
                                        {
                                            firstRow = false;
                                        }
                                        else
                                        {
                                            // Each key of SelectedColumns is a field position in
                                            // the split line and its value picks the target
                                            // column; with delimiter ';' the line A;B;C and key 2
                                            // puts C into the mapped column.
                                            string[] values = lines[index].Split(delimiters);
                                            var row = table.NewRow();
                                            foreach (int key in settings.SelectedColumns.Keys)
                                                row[table.Columns[settings.SelectedColumns[key]].Index] = values[key];
                                        }
                                    }

                                    // The tree is rebuilt because the table may be new.
                                    RefreshTreeView();
                                    RefreshDataGridView(table, true);
                                }
                                else if (result == DialogResult.Retry)
                                {
                                    continue;
                                }
                            }
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the shown table as semicolon-separated text: one header line of column names,
        /// then one line per row, with null values written as empty fields. A table with columns
        /// Code and Name and a row (1, null) gives the lines Code;Name and 1;. Nothing is written
        /// if the save dialog is cancelled.
        /// </summary>
        private void miFileExport_Click(object sender, EventArgs e)
        {
            string separator = ";";
            StringBuilder sb = new StringBuilder();

            for (int index = 0; index < selectedTable.Columns.Count; index++)
            {
                sb.Append(selectedTable.Columns[index].ColumnName);
                if (index + 1 < selectedTable.Columns.Count) sb.Append(separator);
                else sb.AppendLine();
            }

            foreach (var row in selectedTable.Rows)
            {
                var values = new List<string>();
                foreach (var value in row.ItemArray)
                {
                    if (value != null) values.Add(value.ToString());
                    else values.Add(string.Empty);
                }
                sb.AppendLine(string.Join(separator, values.ToArray()));
            }

            using (var s = new SaveFileDialog())
            {
                if (s.ShowDialog() == DialogResult.OK)
                    File.WriteAllText(s.FileName, sb.ToString());
            }
            sb = null;
        }

        #region Inner Class
        /// <summary>
        /// Tree node tied to one table; its caption is the table name at creation, and later label
        /// edits write back to the table.
        /// </summary>
        internal class DataTableNode : TreeNode, IDataSourceElementContainer
        {
            readonly Data.DataTable table;

            internal DataTableNode(Data.DataTable table)
                : base(table.TableName)
            {
                this.table = table;
            }

            #region IDataSourceElementContainer Members

            public Data.DataTable Table
            {
                get { return table; }
            }

            #endregion
        }

        /// <summary>
        /// Tree node tied to one column; its caption is the column name at creation, and label
        /// edits rename the column.
        /// </summary>
        internal class DataColumnNode: TreeNode, IDataSourceElementContainer
        {
            readonly Data.DataColumn column;

            internal DataColumnNode(Data.DataColumn column)
                : base(column.ColumnName)
            {
                this.column = column;
            }

            #region IDataSourceElementContainer Members

            public Data.DataColumn Column
            {
                get { return column; }
            }

            #endregion
        }
        #endregion
    }
}
