/*
 * Holds one template field name and writes it back into template text as '$' followed by the name
 * in GenerateOutput.
 */
using System;
using System.Text;

namespace AnySerialPort.Parsers
{
	/// <summary>
	/// Template field "$name".
	/// </summary>
	[Serializable]
	public class FieldIdentifier : IIdentifier
	{
		private readonly string name;
		
		public FieldIdentifier(string name)
		{
			this.name = name;
		}
		
		public string Name
		{
			get { return name; }
		}
		
		public void GenerateOutput(StringBuilder builder)
		{
			builder.Append("$").Append(name);
		}
	}
}
