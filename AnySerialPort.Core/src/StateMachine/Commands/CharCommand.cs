/*
 * For an assignment, pushes the character whose code is val onto the return table; other senders
 * get nothing pushed. The code form is char(val).
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class CharCommand : CommandBase
	{
		private int val;
		
		public CharCommand(int val)
		{
			this.val = val;
		}

		protected override void InnerExecute(object sender, StateMachine sm)
		{
			if (!(sender is AssignVariableCommand))
				return;
			
			sm.ReturnTable.Push(new ReturnTableItem(this, (char)val));
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write(string.Format("char({0})", val));
		}
	}
}
