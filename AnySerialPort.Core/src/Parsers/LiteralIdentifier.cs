using System;
using System.Text;

namespace AnySerialPort.Parsers
{
	/// <summary>
	/// Literal template text, held unescaped; its name is its text.
	/// </summary>
	[Serializable]
	public class LiteralIdentifier : IIdentifier
	{
		private readonly string value;
		
		public LiteralIdentifier(string value)
		{
			this.value = value;
		}
		
		public string Name
		{
			get { return value; }
		}
		
		public string Value
		{
			get { return value; }
		}
		
		public void GenerateOutput(StringBuilder builder)
		{
			builder.Append(Escape(value));
		}
		
		/// <summary>
		/// Inverse of TemplateParser's literal unescaping: backslash, "$", "@", "}" and CR, LF, TAB,
		/// FF are written as backslash escapes. null stays null.
		/// </summary>
		public static string Escape(string text)
		{
			if (text == null)
				return null;
			StringBuilder sb = new StringBuilder();
			foreach (char ch in text) {
				switch (ch) {
				case '\\':
				case '$':
				case '@':
				case '}':
					sb.Append('\\').Append(ch);
					break;
				case '\r':
					sb.Append("\\r");
					break;
				case '\n':
					sb.Append("\\n");
					break;
				case '\t':
					sb.Append("\\t");
					break;
				case '\f':
					sb.Append("\\f");
					break;
				default:
					sb.Append(ch);
					break;
				}
			}
			return sb.ToString();
		}
	}
}
