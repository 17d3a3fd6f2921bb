using System;

namespace AnySerialPort.Data
{
	/// <summary>
	/// Event data that carries one tree node.
	/// </summary>
	public class NodeEventArgs : EventArgs
	{
		readonly Node node;
		
		/// <summary>
		/// Gets <seealso cref="Node"/>.
		/// </summary>
		public Node Node
		{
			get { return node; }
		}
		
		/// <summary>
		/// Initializes new instance of <seealso cref="NodeEventArgs"/>.
		/// </summary>
		public NodeEventArgs(Node node)
		{
			this.node = node; 
		}
	}
}
