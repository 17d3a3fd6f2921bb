using System;

namespace AnySerialPort.Data
{
	/// <summary>
	/// Named tree node with an optional value, as parsed from text and written back by templates.
	/// </summary>
	public class Node
	{
		private readonly string name;
		private string value;
		private readonly NodeCollection nodes = new NodeCollection();
		private Node parent;
		
		/// <summary>
		/// Initializes new instance of <seealso cref="Node"/> with no value.
		/// </summary>
		public Node(string name) : this(name, null)
		{
		}
		
		/// <summary>
		/// Initializes new instance of <seealso cref="Node"/>.
		/// </summary>
		public Node(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
		
		/// <summary>
		/// Gets name of this node.
		/// </summary>
		public string Name
		{
			get { return name; }
		}
		
		/// <summary>
		/// Gets or sets value of this node; null means the node has no value.
		/// </summary>
		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}
		
		/// <summary>
		/// Gets child nodes.
		/// </summary>
		public NodeCollection Nodes
		{
			get { return nodes; }
		}
		
		/// <summary>
		/// Gets parent node. It is set by <seealso cref="Normalize"/> and <seealso cref="AddNode"/>,
		/// not by adding to <seealso cref="Nodes"/>.
		/// </summary>
		public Node Parent
		{
			get { return parent; }
		}
		
		/// <summary>
		/// Gets whether this is an aggregated array: it has children and none of them has a value.
		/// </summary>
		public bool IsArray
		{
			get { return nodes.Count > 0 && nodes.TrueForAll(p => p.Value == null); }
		}
		
		/// <summary>
		/// Returns a deep copy with the Parent links set, keeping names, values and order.
		/// </summary>
		public Node Normalize()
		{
			Node copy = new Node(name, value);
			foreach (Node child in nodes) {
				Node childCopy = child.Normalize();
				childCopy.parent = copy;
				copy.nodes.Add(childCopy);
			}
			return copy;
		}
		
		/// <summary>
		/// Walks the "/" separated path by name, creating missing nodes, and adds a new last node
		/// for its final part.
		/// </summary>
		/// <returns>The node added.</returns>
		public Node AddNode(string path, string value)
		{
			string[] names = path.Split('/');
			Node curr = this;
			for (int i = 0; i < names.Length - 1; i++) {
				Node next = curr.nodes.Find(p => p.Name == names[i]);
				if (next == null)
					next = curr.Add(new Node(names[i]));
				curr = next;
			}
			return curr.Add(new Node(names[names.Length - 1], value));
		}
		
		private Node Add(Node child)
		{
			child.parent = this;
			nodes.Add(child);
			return child;
		}
		
		/// <summary>
		/// Walks the "/" separated path by name, taking the first match at each level.
		/// </summary>
		/// <returns>The node when forceNode is set or the node has no value, else its value;
		/// null when the path is not found.</returns>
		public object GetNodeOrValue(string path, bool forceNode)
		{
			Node curr = this;
			foreach (string part in path.Split('/')) {
				curr = curr.nodes.Find(p => p.Name == part);
				if (curr == null)
					return null;
			}
			if (forceNode || curr.Value == null)
				return curr;
			return curr.Value;
		}
		
		public override string ToString()
		{
			if (value != null)
				return name + " = " + value;
			return name + " [" + nodes.Count + "]";
		}
	}
}
