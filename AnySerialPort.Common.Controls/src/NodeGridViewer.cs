/*
 * Shows a tree of Node records as a grid that the user can walk down into and back up out of.
 * Records arrive through AddRow and are kept in one tree per driver. Only the ActiveDriver's tree
 * is shown, after TreeFilter applies the user's filter template to it. SetRoot turns a node into
 * columns and rows: array nodes are flattened into one row per element, and children with children
 * of their own become "..." buttons that open them as the new root. The Up button climbs back to
 * the nearest array ancestor, and the Filter button lets the user edit the template and then
 * redraws.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using AnySerialPort.Data;
using AnySerialPort.Localization;
using AnySerialPort.Parsers;
using AnySerialPort.Common.Controls.Properties;

#endregion

namespace AnySerialPort.Common.Controls
{
		public class NodeGridViewer : UserControl 
		{
				private System.Windows.Forms.DataGridView dataGridView1;
				private System.Windows.Forms.ToolStrip toolStrip1;
				private System.Windows.Forms.ToolStripButton btnUp;
				private System.Windows.Forms.ToolStripButton btnFilter;
				private AnySerialPort.Localization.LocalizedTextProvider localizedTextProvider1;
				private System.ComponentModel.IContainer components = null;

				/// <summary>
				/// Tree currently on display for the active driver; AddRow and ActiveDriver replace
				/// it, and Filter redraws from it.
				/// </summary>
				private Node tree;
				/// <summary>
				/// Node the grid currently shows as its root; UpLevel climbs from here.
				/// </summary>
				private Node curr;

				/// <summary>
				/// compiledTreeNotation is the full template given through TreeNotation and offered
				/// by the Filter dialog; userCompiledTemplate is the chosen filter, applied each
				/// time a tree is shown.
				/// </summary>
				private IIdentifier compiledTreeNotation, userCompiledTemplate;

				/// <summary>
				/// Shared by the "..." button cells of every instance.
				/// </summary>
				private static readonly Font buttonFont = new Font("Courier New", 10, FontStyle.Bold);

				/// <summary>
				/// One record tree per driver, so switching ActiveDriver shows that driver's own
				/// records.
				/// </summary>
				private Dictionary<Driver, Node> trees = new Dictionary<Driver,Node> ();
				
				public NodeGridViewer ()
				{
						InitializeComponent ();
						
						tree = new Node("CONTAINER");
				}
				
				private Driver _active;

				
				/// <summary>
				/// Columns are gathered first, and the grid is rebuilt only when there are some.
				/// With none, the user is told and, unless root has no parent, the view climbs with
				/// UpLevel, which calls back here; a parentless root with no columns leaves the old
				/// rows in the grid.
				/// </summary>
				private void SetRoot(Node root)
				{
						curr = root;
						
						IList<string> columns = new List<string> ();
						CollectColumns (root, columns);
												
						if (columns.Count > 0) {
								dataGridView1.Rows.Clear ();
								dataGridView1.Columns.Clear ();
								AddColumns (columns);
								AddRows (root);
						}
						else {
								MessageBox.Show ("There are no records to display", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
								if (root.Parent != null)
										UpLevel ();
						}
				}
				
				/// <summary>
				/// The do-while moves to the parent once when there is one, then keeps climbing
				/// past non-array nodes, stopping at the first array node or at the top. Example:
				/// from a record inside an array, one step reaches the array and stops; from a node
				/// with no parent it stays put and is shown again.
				/// </summary>
				private void UpLevel ()
				{
						if (curr == null)
								return;

						do {
								if (curr.Parent != null)
										curr = curr.Parent;

						}
						while (curr.Parent != null && !curr.IsArray);

						SetRoot (curr);
				}

				/// <summary>
				/// For an array node the columns come from its elements, so all elements share one
				/// set; for any other node each distinct child name becomes a column, in first-seen
				/// order.
				/// </summary>
				private void CollectColumns (Node node, IList<string> collection)
				{
						if (node.IsArray) {
								foreach (Node child in node.Nodes) {
										// metode ini dgunakan utk array, shg semua child ada di satu column yg sama
										CollectColumns (child, collection);
								}
								
						}
						else {
								foreach (Node child in node.Nodes) {
										if (!collection.Contains(child.Name))
												collection.Add (child.Name);
								}
						}
				}


				private void AddColumns (ICollection<string> columns)
				{
						// tambahkan ke columns
						foreach (string s in columns) {
								var column = new DataGridViewTextBoxColumn () {
										Name = s, HeaderText = s, Resizable = DataGridViewTriState.False, SortMode = DataGridViewColumnSortMode.NotSortable,
								};

								dataGridView1.Columns.Add (column);
						}			
				}
				
				/// <summary>
				/// Mirrors CollectColumns: arrays are walked through, and each non-array node
				/// becomes one grid row whose cells are matched to columns by child name. A child
				/// with children of its own becomes a "..." button carrying that child in Tag; a
				/// leaf shows its Value in a read-only text cell that also keeps its node in Tag.
				/// </summary>
				private void AddRows (Node node)
				{
						if (node.IsArray) {
								foreach (Node child in node.Nodes) {
										AddRows (child);
								}
						}
						else {
							
								int index = dataGridView1.Rows.Add ();
								var row = dataGridView1.Rows[index];

								foreach (Node child in node.Nodes) {
										if (child.Nodes.Count > 0) {
												var button = new DataGridViewButtonCell { Value="...", Tag=child };
												button.Style.Font = buttonFont;
												row.Cells[child.Name] = button;
												// Button columns size to their shown cells instead
												// of taking a Fill share.
												row.Cells[child.Name].OwningColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
										}
										else {
												var label = new DataGridViewTextBoxCell { Value=child.Value, Tag=child };
												row.Cells[child.Name] = label;
												label.ReadOnly = true;
										}
								}
						}
				}
				
				private void btnUp_Click(object sender, EventArgs e)
				{
						UpLevel ();
				}

				/// <summary>
				/// Header clicks have RowIndex -1 and are ignored; a button cell opens the node in
				/// its Tag as the new root.
				/// </summary>
				private void NodeGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
				{
						if (e.RowIndex < 0)
								return;

						var cell = dataGridView1[e.ColumnIndex, e.RowIndex];

						if (cell is DataGridViewButtonCell) {
								SetRoot ((Node)cell.Tag);
						}
				}

				/// <summary>
				/// Writes an edited cell back into the node it was built from, so the tree follows
				/// the grid.
				/// </summary>
				private void NodeGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
				{
						if (e.RowIndex < 0)
								return;

						DataGridViewCell cell  = dataGridView1[e.ColumnIndex, e.RowIndex];
						if (cell.Tag != null) {
								((Node)cell.Tag).Value = cell.Value.ToString ();
						}

				}

				/// <summary>
				/// Setting stores the same template as both the full template for the Filter dialog
				/// and the active filter, replacing any earlier filter; getting returns the active
				/// filter.
				/// </summary>
				[Browsable(false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
				public IIdentifier TreeNotation
				{
						get {
								return userCompiledTemplate;
						}
						set {
								userCompiledTemplate = compiledTreeNotation = value;
						}
				}

				/// <summary>
				/// The dialog starts from the full template with the current filter preselected;
				/// only OK keeps the new filter and redraws the shown tree through it. The dialog
				/// is disposed on both paths.
				/// </summary>
				private void btnFilter_Click(object sender, EventArgs e)
				{
						TreeTemplateCustomizer tt = new TreeTemplateCustomizer(compiledTreeNotation);
						tt.UserCompiledTemplate = userCompiledTemplate;
						tt.ShowPropertiesPane = false;
						tt.AdvancedMode = false;
						tt.Text = "Filter";
						

						if (tt.ShowDialog() == DialogResult.OK) {
								userCompiledTemplate = tt.UserCompiledTemplate;
								SetRoot(TreeFilter.Filter(tree.Normalize (), userCompiledTemplate));
						}
						tt.Dispose();
				}

				public void AddRow (Driver driver, Node node)
				{
						// The driver's own tree; the shown tree (the field) changes only for the
						// active driver, so Filter never shows another driver's records.
						Node tree;
						if (trees.ContainsKey(driver)) {
								tree = trees[driver];
						}
						else {
								tree = new Node("CONTAINER");
								trees.Add (driver, tree);
						}
						
						// Caps the history: once a tree holds more than 25 records it is emptied
						// before the new one goes in, so it never holds more than 26. For example,
						// at 26 records the next one leaves just 1.
						if (tree.Nodes.Count > 25)
								tree.Nodes.Clear ();
								
						// Newest record first.
						tree.Nodes.Insert(0, node);

						if (ActiveDriver != null && ActiveDriver == driver) {
							this.tree = tree;
							SetRoot(TreeFilter.Filter(tree.Normalize (), userCompiledTemplate));
						}
				}
				
				[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				public Driver ActiveDriver {
						get {
								return _active;
						}
						set {
								_active = value;

								// A driver with no records yet, or null, gets an empty grid and an
								// empty tree, so Filter shows no other driver's records.
								if (value != null &&  trees.ContainsKey(value)) {
										tree = trees[value];
										SetRoot(TreeFilter.Filter(tree.Normalize (), userCompiledTemplate));
								}
								else {
										tree = new Node("CONTAINER");
										dataGridView1.Columns.Clear ();
										dataGridView1.Rows.Clear ();
								}
						}
				}
				
				protected override void Dispose(bool disposing)
				{
						if (disposing && (components != null)) {
								components.Dispose();
						}
						base.Dispose(disposing);
				}
				
				private void InitializeComponent()
				{
            this.components = new System.ComponentModel.Container();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnFilter = new System.Windows.Forms.ToolStripButton();
            this.localizedTextProvider1 = new AnySerialPort.Localization.LocalizedTextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 25);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.Size = new System.Drawing.Size(486, 239);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.NodeGridView_CellValueChanged);
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.NodeGridView_CellContentClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnUp,
            this.btnFilter});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(486, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Image = global::AnySerialPort.Common.Controls.Properties.Resources.FillUp;
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.localizedTextProvider1.SetLocalizedText(this.btnUp, "ID_UP");
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(23, 22);
            this.btnUp.Text = "Up";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnFilter
            // 
            this.btnFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFilter.Image = global::AnySerialPort.Common.Controls.Properties.Resources.Filter;
            this.btnFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.localizedTextProvider1.SetLocalizedText(this.btnFilter, "ID_FILTER");
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(23, 22);
            this.btnFilter.Text = "Filter";
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // NodeGridViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "NodeGridViewer";
            this.Size = new System.Drawing.Size(486, 264);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
	}
	}
