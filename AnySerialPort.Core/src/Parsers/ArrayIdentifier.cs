using System;
using System.Collections.Generic;
using System.Text;

namespace AnySerialPort.Parsers
{
	/// <summary>
	/// Template group "@name{...}" holding fields, literals and nested groups in order. The
	/// top-level group is named "ROOT" and has no braces of its own.
	/// </summary>
	[Serializable]
	public class ArrayIdentifier : IIdentifier
	{
		private readonly string name;
		private readonly List<IIdentifier> children = new List<IIdentifier>();
		
		public ArrayIdentifier(string name)
		{
			this.name = name;
		}
		
		public string Name
		{
			get { return name; }
		}
		
		public List<IIdentifier> Children
		{
			get { return children; }
		}
		
		public void GenerateOutput(StringBuilder builder)
		{
			if (name != "ROOT")
				builder.Append("@").Append(name).Append("{");
			foreach (IIdentifier child in children)
				child.GenerateOutput(builder);
			if (name != "ROOT")
				builder.Append("}");
		}
	}
}
