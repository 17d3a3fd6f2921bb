/*
 * Event data that carries the State passed to its constructor.
 */
using System;
using AnySerialPort.StateMachine.Commands;

namespace AnySerialPort.StateMachine
{
	public class StateChangedEventArgs : EventArgs
	{
		private State state;
		
		public StateChangedEventArgs(State state)
		{
			this.state = state;
		}
		
		public State State {
			get { return state; }
		}
	}
}
