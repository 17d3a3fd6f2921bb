using System;
using AnySerialPort.Data;

namespace AnySerialPort.Parsers
{
	/// <summary>
	/// Cuts a tree down to the nodes a template names, as the node grid's Filter does.
	/// </summary>
	public static class TreeFilter
	{
		/// <summary>
		/// Keeps the nodes named by the template's fields and groups, in template order, in every
		/// record of the tree. A null template returns the tree unchanged.
		/// </summary>
		/// <returns>A new tree with Parent links set.</returns>
		public static Node Filter(Node tree, IIdentifier template)
		{
			if (template == null)
				return tree;
			return Apply(tree, (ArrayIdentifier)template).Normalize();
		}
		
		private static Node Apply(Node node, ArrayIdentifier template)
		{
			Node result = new Node(node.Name, node.Value);
			foreach (IIdentifier ident in template.Children) {
				if (ident is LiteralIdentifier)
					continue;
				foreach (Node child in node.Nodes.FindAll(p => p.Name == ident.Name)) {
					if (ident is ArrayIdentifier)
						result.Nodes.Add(Apply(child, (ArrayIdentifier)ident));
					else
						result.Nodes.Add(child);
				}
			}
			// A node that holds none of the named nodes but is an array of records gets the
			// template applied to each record.
			if (result.Nodes.Count == 0 && node.IsArray) {
				foreach (Node record in node.Nodes)
					result.Nodes.Add(Apply(record, template));
			}
			return result;
		}
	}
}
