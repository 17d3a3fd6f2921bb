/*
 * Windows Forms dialog that lists option pages in a tree beside a content panel. Callers add
 * IOptionsUI pages under the two fixed top-level nodes through RegisterControl, and selecting a
 * node swaps that page's Owner control into the panel. SetDriver hands one driver to every
 * registered page, and OK saves only the pages reporting changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AnySerialPort.Localization;
using AnySerialPort.Common.Controls.OptionsUI;

namespace AnySerialPort.Common.Controls
{
	public class OptionsWindow : Form
	{
		    private TreeView treeView1;
        private Panel selectedPanel;
        private Button btnOK;
        private Button btnCancel;
        private HorizontalLine horizontalLine1;
        private LocalizedTextProvider localizedTextProvider;

        public readonly TreeNode NODE_GENERAL = new TreeNode(Locale.GetString("ID_GENERAL"));
        public readonly TreeNode NODE_SERIALPORT = new TreeNode(Locale.GetString("ID_SERIALPORT"));

        /// <summary>
        /// Keys are only the child nodes created by RegisterControl, so the fixed top-level nodes
        /// never map to a page.
        /// </summary>
        private Dictionary<TreeNode, IOptionsUI> registeredUIControls = new Dictionary<TreeNode, IOptionsUI>();

        private IContainer components = null;

		public OptionsWindow()
		{
			this.InitializeComponent();
            this.InitializeTree();
		}

        private void InitializeTree()
        {
            treeView1.Nodes.Add(NODE_GENERAL);
            treeView1.Nodes.Add(NODE_SERIALPORT);
        }

        /// <summary>
        /// Each call creates a new node, so Add never meets a duplicate key, even when the same
        /// page is registered twice.
        /// </summary>
        public TreeNode RegisterControl(TreeNode parentNode, IOptionsUI ui)
        {
            TreeNode newNode = new TreeNode(ui.Title);
            parentNode.Nodes.Add(newNode);
            registeredUIControls.Add(newNode, ui);
            return newNode;
        }

        public void SetDriver(Driver driver)
        {
            foreach (var ctrl in this.registeredUIControls.Values)
            {
                ctrl.SetDriver(driver);
            }
        }

        /// <summary>
        /// A top-level node has no page of its own, so it shows its first child's page; a node with
        /// neither leaves the panel unchanged.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (registeredUIControls.ContainsKey(e.Node))
            {
                selectedPanel.Controls.Clear();
                selectedPanel.Controls.Add(registeredUIControls[e.Node].Owner);
            }
            else if (e.Node.Nodes.Count > 0)
            {
                TreeNode child = e.Node.Nodes[0];
                if (registeredUIControls.ContainsKey(child))
                {
                    selectedPanel.Controls.Clear();
                    selectedPanel.Controls.Add(registeredUIControls[child].Owner);
                }
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            foreach (var ctrl in this.registeredUIControls.Values)
            {
                // Pages with IsChanged false are skipped, so unchanged pages are not saved.
                if (ctrl.IsChanged) ctrl.Save();
            }
        }

        private void treeView1_Leave(object sender, EventArgs e)
        {
            // Tints the selection while the tree lacks focus, so the current page's node stays
            // visible.
            if (treeView1.SelectedNode != null) treeView1.SelectedNode.BackColor = SystemColors.InactiveCaption;
        }

        private void treeView1_Enter(object sender, EventArgs e)
        {
            // Restores the tree's own background once focus returns.
            if (treeView1.SelectedNode != null) treeView1.SelectedNode.BackColor = treeView1.BackColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns localizedTextProvider, so it is disposed here.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.treeView1 = new TreeView();
            this.selectedPanel = new Panel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.localizedTextProvider = new LocalizedTextProvider(this.components);
            this.horizontalLine1 = new HorizontalLine();
            ((ISupportInitialize)(this.localizedTextProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Location = new Point(6, 13);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new Size(208, 309);
            this.treeView1.TabIndex = 0;
            this.treeView1.Enter += new EventHandler(this.treeView1_Enter);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.Leave += new EventHandler(this.treeView1_Leave);
            // 
            // selectedPanel
            // 
            this.selectedPanel.Location = new Point(230, 14);
            this.selectedPanel.Name = "selectedPanel";
            this.selectedPanel.Size = new Size(400, 300);
            this.selectedPanel.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.localizedTextProvider.SetLocalizedText(this.btnOK, "ID_OK");
            this.btnOK.Location = new Point(474, 326);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.localizedTextProvider.SetLocalizedText(this.btnCancel, "ID_CANCEL");
            this.btnCancel.Location = new Point(555, 326);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // horizontalLine1
            // 
            this.horizontalLine1.Location = new Point(230, 320);
            this.horizontalLine1.Name = "horizontalLine1";
            this.horizontalLine1.Size = new Size(400, 2);
            this.horizontalLine1.TabIndex = 4;
            // 
            // OptionsWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(636, 355);
            this.Controls.Add(this.horizontalLine1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.selectedPanel);
            this.Controls.Add(this.treeView1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            ((ISupportInitialize)(this.localizedTextProvider)).EndInit();
            this.ResumeLayout(false);
        }
	}
}
