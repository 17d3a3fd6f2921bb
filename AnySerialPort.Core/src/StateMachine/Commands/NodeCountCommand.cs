/*
 * Looks up a Node variable, normalizes it and pushes the number of its direct children onto the
 * state machine's return table.
 */
namespace AnySerialPort.StateMachine.Commands
{
    using System;
    using AnySerialPort.Data;
    using AnySerialPort.ExpressionLibrary;
    using AnySerialPort.Localization;

    /// <summary>
    /// Counts the child nodes of an existing node.
    /// </summary>
    [Serializable]
    public sealed class NodeCountCommand : CommandBase
    {
        private string node;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeCountCommand"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public NodeCountCommand(string node)
        {
            this.node = node;
        }

        /// <summary>
        /// Requests the command to execute itself.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sm">The state machine.</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            object obj = sm.Context.Lookup(this.node);
            // A null or non-Node lookup result raises ArgumentException.
            if (!(obj is Node))
                throw new ArgumentException("Invalid node");
            // The count is taken from the result of Normalize, and the variable is not rebound to
            // it, unlike in OutputTreeCommand.
            Node nodeObj = (obj as Node).Normalize();

            // The count is always pushed, whether or not the caller is an assignment.
            sm.ReturnTable.Push(new ReturnTableItem(this, nodeObj.Nodes.Count));
        }

        /// <summary>
        /// Gets the code equivalent to the command used for code generation.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="callback">The callback.</param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("nodecount({0})", this.node));
        }
    }
}
