/*
 * Shows a Node variable from the debugger's context as a fully expanded tree. CreateTreeNode
 * builds the tree by recursing through each node's children, so the tree's depth sets the
 * recursion depth.
 */
using System;
using System.Windows.Forms;

using AnySerialPort.Data;

namespace AnySerialPort.IDE
{
	/// <summary>
	/// Shows a script's Node variable as a tree; nodes with a value read "name = value".
	/// </summary>
	public class NodeTreeViewer : Form
	{
		private System.Windows.Forms.TreeView treeView1;
		
		public NodeTreeViewer()
		{
			InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.Name = "treeView1";
			// 
			// NodeTreeViewer
			// 
			this.ClientSize = new System.Drawing.Size(360, 400);
			this.Controls.Add(this.treeView1);
			this.Name = "NodeTreeViewer";
			this.ShowInTaskbar = false;
			this.Text = "Node Viewer";
			this.ResumeLayout(false);
		}
		
		public void SetVariable(Debugger debugger, string name) {
			Text = "Node Viewer - " + name;
			treeView1.Nodes.Clear();
			// The variable must hold a Node. A null value throws in CreateTreeNode when it reads
			// node.Value.
			treeView1.Nodes.Add(CreateTreeNode((Node)debugger.StateMachine.Context.Lookup(name)));
			treeView1.ExpandAll();
		}
		
		TreeNode CreateTreeNode(Node node) {
			TreeNode treeNode = new TreeNode(node.Value == null ? node.Name : node.Name + " = " + node.Value);
			foreach (Node child in node.Nodes)
				treeNode.Nodes.Add(CreateTreeNode(child));
			return treeNode;
		}
	}
}
