/*
 * Builds a string with String.Format in the current culture for an assignment. The format
 * expression and its arguments are evaluated in the state machine context, with arg0 first and the
 * params args after it, and the result is pushed onto the return table.
 */
using System;
using System.Globalization;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class FormatStringCommand : CommandBase
	{
		private TypedExpression format;
		private TypedExpression arg0;
		private TypedExpression[] args;
		
		/// <summary>
		/// Creates new instance of <seealso cref="FormatStringCommand"/>.
		/// </summary>
		public FormatStringCommand(string format, object arg0, params object[] args)
		{
			this.format = new TypedExpression(format);
			this.arg0   = new TypedExpression(arg0);
			
			this.args = new TypedExpression[args.Length];
			
			for (int i = 0; i < args.Length; i++)
			{
				this.args[i] = new TypedExpression(args[i]);
			}
		}

		protected override void InnerExecute(object sender, StateMachine sm)
		{
			// Example: format "{0}-{1}" with arg0 x and args [y] gives fargs [x, y]. Arguments are
			// evaluated even when the sender is not an assignment, but nothing is then pushed.
			object[] fargs = new object[args.Length + 1];
			fargs[0] = arg0.GetValue<object>(sm.Context);
			
			for (int i = 0; i < args.Length; i++)
				fargs[i + 1] = args[i].GetValue<object>(sm.Context);

			if (sender is AssignVariableCommand)
			{
				string val = String.Format(CultureInfo.CurrentCulture, format.GetValue<string>(sm.Context), fargs);
				sm.ReturnTable.Push(new ReturnTableItem(this, val));
			}
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			// The code form is format(format, arg0, args...), with each expression written by its
			// ToString.
			writer.Write(String.Format("format({0}", format));
			writer.Write(", " + arg0);
			for (int i=0; i<args.Length; i++) {
				writer.Write(", " + args[i]);
			}
			writer.Write(")");
		}
	}
}
