using System;
using System.Text.RegularExpressions;

namespace AnySerialPort.StateMachine.Commands
{
	/// <summary>
	/// Script command that splits a string by a regular expression into a string array.
	/// </summary>
	[Serializable]
	public sealed class SplitStringCommand : CommandBase
	{
		private TypedExpression source;
		private TypedExpression pattern;
		/// <summary>
		/// False by default, so the two-argument form splits ignoring case.
		/// </summary>
		private bool isCaseSensitive;
		
		/// <summary>
		/// Creates new instance of <seealso cref="SplitStringCommand"/>.
		/// </summary>
		/// <param name="source">Source expression of string.</param>
		/// <param name="pattern">Pattern expression of string.</param>
		public SplitStringCommand(string source, string pattern)
		{
			this.source  = new TypedExpression(source);
			this.pattern = new TypedExpression(pattern);
		}
		
		/// <summary>
		/// Creates new instance of <seealso cref="SplitStringCommand"/>.
		/// </summary>
		/// <param name="source">Source expression of string.</param>
		/// <param name="pattern">Pattern expression of string.</param>
		/// <param name="isCaseSensitive">Set value True if split with case sensitive.</param>
		public SplitStringCommand(string source, string pattern, bool isCaseSensitive) : this(source, pattern)
		{
			this.isCaseSensitive = isCaseSensitive;
		}
		
		#region ICommand Members
		
		protected override void InnerExecute(object sender, StateMachine sm)
		{
			if (sender is AssignVariableCommand)
			{
				// ConvertValue is used rather than GetValue, so non-string values are converted to
				// strings before splitting.
				string str  = source.ConvertValue<string>(sm.Context);
				string pttn = pattern.ConvertValue<string>(sm.Context);
				
				string[] result;
				
				// The pattern is a regex, not a literal; characters such as '.' or '|' keep their
				// regex meaning.
				if (isCaseSensitive)
					result = Regex.Split(str, pttn);
				
				else result = Regex.Split(str, pttn, RegexOptions.IgnoreCase);
				
				sm.ReturnTable.Push(new ReturnTableItem(this, result));
			}
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			// The third argument is emitted only when true, which matches the default of the
			// two-argument constructor.
			if (isCaseSensitive)
				writer.Write(string.Format("split({0}, {1}, true)", source, pattern));
			
			else writer.Write(string.Format("split({0}, {1})", source, pattern));
		}
		#endregion
	}
}
