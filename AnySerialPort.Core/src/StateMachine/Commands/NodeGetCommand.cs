/*
 * Looks up a Node variable, evaluates a slash-separated path against the context, and pushes
 * either the node found at that path or its value onto the return table, depending on forceNode.
 */
namespace AnySerialPort.StateMachine.Commands
{
    using System;
    using AnySerialPort.Data;
    using AnySerialPort.ExpressionLibrary;
    using AnySerialPort.Localization;

    /// <summary>
    /// Gets a node or its value from an existing node.
    /// </summary>
    [Serializable]
    public sealed class NodeGetCommand : CommandBase
    {
        private string node;
        private TypedExpression path;
        /// <summary>
        /// False by default; when true, GetNodeOrValue is asked for the node itself rather than its
        /// value, and code generation writes a third argument.
        /// </summary>
        private bool forceNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeGetCommand"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="path">The path.</param>
        public NodeGetCommand(string node, string path)
        {
            this.node = node;
            this.path = new TypedExpression(path);
            this.forceNode = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeGetCommand"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="path">The path.</param>
        /// <param name="forceNode">if set to <c>true</c> a node is returned instead of its value.</param>
        public NodeGetCommand(string node, string path, bool forceNode) : this(node, path)
        {
            this.forceNode = forceNode;
        }

        /// <summary>
        /// Requests the command to execute itself.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sm">The state machine.</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            object obj = sm.Context.Lookup(this.node);
            if (!(obj is Node))
                throw new ArgumentException("Invalid node");
            Node nodeObj = obj as Node;

            // The same two-stage evaluation as in NodeAddCommand: the full path first, then each
            // segment separately, before the parts are joined again.
            string[] path = this.path.ConvertValue<string>(sm.Context).Split('/');

            for (int ii = 0; ii < path.Length; ii++)
            {
                TypedExpression te = new TypedExpression(path[ii]);
                path[ii] = te.ConvertValue<string>(sm.Context);
            }

            object ret = nodeObj.GetNodeOrValue(string.Join("/", path), forceNode);
            // Pushed for every caller, not only for assignments.
            sm.ReturnTable.Push(new ReturnTableItem(this, ret));
        }

        /// <summary>
        /// Gets the code equivalent to the command used for code generation.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="callback">The callback.</param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // The third argument appears only when forceNode is set, so the two-argument form
            // stands for the default of false.
            if (forceNode)
                writer.Write(string.Format("nodeget({0}, {1}, true)", node, this.path));
            else
                writer.Write(string.Format("nodeget({0}, {1})", node, this.path));
        }
    }
}
