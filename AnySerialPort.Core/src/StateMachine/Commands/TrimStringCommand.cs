/*
 * Trims whitespace from a string expression. By default both ends are trimmed; with direction Left
 * only the start is trimmed, and with any other direction only the end. Trimming runs for every
 * sender, but the result is pushed onto the return table only for an assignment.
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class TrimStringCommand : CommandBase
	{
		private TypedExpression source;
		private TextDirection dir;
		private bool isSetDirection;
		
		/// <summary>
		/// Creates new instance of <seealso cref="TrimStringCommand"/>.
		/// </summary>
		/// <param name="source">Source expression.</param>
		public TrimStringCommand(string source)
		{
			this.source = new TypedExpression(source);
		}
		
		/// <summary>
		/// Creates new instance of <seealso cref="TrimStringCommand"/>.
		/// </summary>
		/// <param name="dir">Text dirrection.</param>
		/// <param name="source">Source expression.</param>
		public TrimStringCommand(string dir, string source) : this(source)
		{
			this.isSetDirection = true;
			// Enum.Parse here is case-sensitive, so dir must match a TextDirection name exactly,
			// and an unknown name throws ArgumentException.
			this.dir = (TextDirection)Enum.Parse(typeof(TextDirection), dir);
		}
		
		#region ICommand Members
		
		protected override void InnerExecute(object sender, StateMachine sm)
		{
			// A null string throws NullReferenceException at the trim calls below.
			string str = source.GetValue<string>(sm.Context);
			string result = "";
			
			if (isSetDirection) {
				if (dir == TextDirection.Left)
					result = str.TrimStart();
				
				else result = str.TrimEnd();
			} else result = str.Trim();
			
			if (sender is AssignVariableCommand)
				sm.ReturnTable.Push(new ReturnTableItem(this, result));
		}

		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write("trim(");
			if (isSetDirection) {
				// The direction is written by its enum name, the same text the two-argument
				// constructor parses.
				writer.Write(dir.ToString() + ", ");
			}
			writer.Write(source.ToString());
			writer.Write(")");
		}
		
		#endregion
	}
}
