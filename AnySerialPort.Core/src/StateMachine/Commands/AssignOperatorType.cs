namespace AnySerialPort.StateMachine.Commands
{
	/// <summary>
	/// Type of assigning operation
	/// </summary>
	public enum AssignOperatorType
	{
		/// <summary>
		/// Members take implicit values 0 to 5 in order, so inserting or reordering one changes
		/// their numbers.
		/// </summary>
		Add,
		Sub,
		Mul,
		Div,
		Mod,
		Assign
	}
}
