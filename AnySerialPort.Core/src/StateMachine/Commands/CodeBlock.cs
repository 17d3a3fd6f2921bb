/*
 * Runs a list of commands in order inside its own scope on the state machine, and emits them as a
 * braced block. Execution stops early when the machine stops running, when the top return entry
 * was sent by the current state, or when a command changes the current state. State overrides
 * ExecuteInScope and the before and after code-generation hooks.
 */
using System;
using System.Collections.Generic;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable()]
	public class CodeBlock : CommandBase
	{
		private List<ICommand> actionList;
		
		protected CodeBlock()
		{
			actionList = new List<ICommand>();
		}
		
		public CodeBlock(ICommand[] actions) : this()
		{
			actionList.AddRange(actions);
		}

		protected override void InnerExecute(object sender, StateMachine sm)
		{
			sm.EnterScope();
			ExecuteInScope(sender, sm);
			// This runs after every normal return from ExecuteInScope, including early breaks; an
			// exception thrown by a command skips it.
			sm.ExitScope();
		}

		protected virtual void ExecuteInScope(object sender, StateMachine sm)
		{
			State startState = sm.CurrentState;
			
			foreach (ICommand action in actionList)
			{
				if (!sm.isRunning) {
					break;
				}
				
				action.Execute(this, sm);
				
				// A return entry from the current state ends this block without running the
				// remaining commands.
				if (sm.ReturnTable.Count > 0 && sm.ReturnTable.Peek().Sender == sm.CurrentState)
					break;
				
				// Stop here if state has been changed; InnerExecute exits the scope
				if (sm.CurrentState != startState) {
					break;
				}
			}
		}

		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			BeforeCodeGeneration(writer, callback);
			
			writer.Indent ++;
			foreach (ICommand action in actionList) {
				action.GenerateCode(writer, callback);

				// Nested plain blocks end with a newline instead of ";", and comment commands get
				// neither. Because the type check is exact, a State still gets ";".
				if (action.GetType() == typeof(CodeBlock))
					writer.WriteLine("");
				
				else if (action.GetType() != typeof(CodeCommentCommand))
					writer.WriteLine(";");
			}
			writer.Indent --;
			
			AfterCodeGeneration(writer, callback);
		}
		
		protected virtual void BeforeCodeGeneration(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.WriteLine("{");
		}
		
		protected virtual void AfterCodeGeneration(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write("}");
		}
		
		public List<ICommand> Actions
		{
			get { return actionList; }
		}
	}
}
