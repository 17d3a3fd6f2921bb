/*
 * A plain enum of two directions, Left and Right, with default values 0 and 1.
 */
namespace AnySerialPort.StateMachine.Commands
{
	public enum TextDirection
	{
		Left,
		Right
	}
}
