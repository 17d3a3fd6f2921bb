/*
 * A named state: a CodeBlock whose body runs with optional arguments bound as variables arg0, arg1
 * and so on before its commands execute. Its generated code is wrapped in "state name" and "end
 * state" instead of braces, and ToString returns the name.
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable()]
	public sealed class State : CodeBlock
	{
		private string name;
		private TypedExpression[] arguments;
		
		public State(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
		
		/// <summary>
		/// Each argument becomes a TypedExpression that is evaluated each time the state runs, not
		/// when it is attached.
		/// </summary>
		public void AttachArguments(params object[] args)
		{
			arguments = new TypedExpression[args.Length];
			
			for (int i=0; i<args.Length; i++) {
				arguments[i] = new TypedExpression(args[i]);
			}
		}
		
		protected override void ExecuteInScope(object sender, StateMachine sm)
		{
			if (arguments != null) {
				for (int i=0; i<arguments.Length; i++) {
					// Binding happens inside the scope entered by CodeBlock.InnerExecute, before
					// the base runs the commands.
					sm.Context.Bind("arg" + i, arguments[i].GetValue<object>(sm.Context));
				}
			}
			base.ExecuteInScope(sender, sm);
		}
		
		protected override void BeforeCodeGeneration(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.WriteLine("state " + name);
		}
		
		protected override void AfterCodeGeneration(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write("end state");
		}
		
		public override string ToString()
		{
			return name;
		}
	}
}
