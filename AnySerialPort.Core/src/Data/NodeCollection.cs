using System.Collections.Generic;

namespace AnySerialPort.Data
{
	/// <summary>
	/// Child nodes of a <seealso cref="Node"/>. Adding a node does not take it out of another
	/// collection nor change its Parent, so a node may sit in two trees until they are normalized.
	/// </summary>
	public class NodeCollection : List<Node>
	{
	}
}
