namespace AnySerialPort.StateMachine.Commands
{
	/// <summary>
	/// Event Handler to be fired when code is being generated
	/// </summary>
	/// <param name="cmd">Currently executing command</param>
	public delegate void CodeGenerationEventHandler(ICommand cmd);

    /// <summary>
    /// Command interface to be used in state machines
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="sender">The sender of the command to be executed.</param>
        /// <param name="sm">The state machine.</param>
        void Execute(object sender, StateMachine sm);
		/// <summary>
		/// Generates the code.
		/// </summary>
        /// <param name="writer">The ITextWriter object to be used.</param>
		/// <param name="callback">The Code callback to be fired.</param>
		void GenerateCode(ITextWriter writer, CodeGenerationEventHandler callback);
	}
}
