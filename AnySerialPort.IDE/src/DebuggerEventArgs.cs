/*
 * Carries the command a debugger reports through HookCommand to handlers such as CodeEditor.
 */
using System;
using AnySerialPort.StateMachine.Commands;

namespace AnySerialPort.IDE
{
	public class DebuggerEventArgs : EventArgs
	{
		readonly ICommand cmd;
		
		public DebuggerEventArgs(ICommand cmd)
		{
			this.cmd = cmd;
		}
		
		public ICommand Cmd {
			get { return cmd; }
		}
	}
}
