/*
 * Looks up a Node variable and replaces its value with the expression evaluated in the current
 * context and converted to a string; nothing is pushed onto the return table.
 */
namespace AnySerialPort.StateMachine.Commands
{
    using System;
    using AnySerialPort.Data;
    using AnySerialPort.ExpressionLibrary;
    using AnySerialPort.Localization;

    /// <summary>
    /// Sets the value of an existing node.
    /// </summary>
    [Serializable]
    public sealed class NodeSetCommand : CommandBase
    {
        private string node;
        private TypedExpression val;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeSetCommand"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="val">The val.</param>
        public NodeSetCommand(string node, string val)
        {
            this.node = node;
            this.val = new TypedExpression(val);
        }

        /// <summary>
        /// Requests the command to execute itself.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sm">The state machine.</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            object obj = sm.Context.Lookup(this.node);
            // A null or non-Node lookup result raises ArgumentException before the value
            // expression is evaluated.
            if (!(obj is Node))
                throw new ArgumentException("Invalid node");

            Node node = obj as Node;

            // The expression is evaluated on every execution, so the value reflects the context at
            // run time, not at construction.
            node.Value = this.val.ConvertValue<string>(sm.Context);
        }

        /// <summary>
        /// Gets the code equivalent to the command used for code generation.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="callback">The callback.</param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("nodeset({0}, {1})", this.node, this.val));
        }
    }
}
