/*
 * A script command that looks up a variable holding a Node, evaluates a slash-separated path and
 * an optional value in the state machine context, and adds a child node at that path. The new node
 * is pushed onto the return table only when the command runs inside a variable assignment.
 * Deserialized instances fold a separate key field into path, so execution and code generation
 * only ever read path.
 */
namespace AnySerialPort.StateMachine.Commands
{
    using System;
    using AnySerialPort.Data;
    using AnySerialPort.ExpressionLibrary;
    using AnySerialPort.Localization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Adds a new node, optionally with a value, below an existing node.
    /// </summary>
    [Serializable]
    public sealed class NodeAddCommand : CommandBase
    {
        private string node;
        /// <summary>
        /// No constructor sets this field; it can hold a value only from serialized data, and
        /// OnDeserialized merges it into path.
        /// </summary>
        private TypedExpression key;
        private TypedExpression path;
        private TypedExpression val;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAddCommand"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="path">The path.</param>
        public NodeAddCommand(string node, string path)
        {
            this.node = node;
            this.path = new TypedExpression(path);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAddCommand"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="path">The path.</param>
        /// <param name="val">The val.</param>
        public NodeAddCommand(string node, string path, string val)
            : this(node, path)
        {
            this.val = new TypedExpression(val);
        }

        /// <summary>
        /// Rebuilds path as path/key: path "a" and key "b" give "a/b"; with no key the path text is
        /// kept; with neither, the path becomes an empty expression.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            string pathString = "";
            if (this.path != null)
            {
                pathString += this.path.ValueWithoutContext;
                if (this.key != null)
                    pathString += "/";
            }

            if (this.key != null)
                pathString += this.key.ValueWithoutContext;

            this.path = new TypedExpression(pathString);
        }

        /// <summary>
        /// Requests the command to execute itself.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sm">The state machine.</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            object obj = sm.Context.Lookup(node);
            // A null or non-Node lookup result stops execution with ArgumentException.
            if (!(obj is Node))
                throw new ArgumentException("Invalid node");

            Node nodeObj = (Node)obj;

            // The whole path expression is evaluated first, then each segment between slashes is
            // evaluated again as its own expression, so a segment may itself name a variable; the
            // results are joined with '/' again before AddNode.
            string[] path = this.path.ConvertValue<string>(sm.Context).Split('/');

            for (int ii = 0; ii < path.Length; ii++)
            {
                TypedExpression te = new TypedExpression(path[ii]);
                path[ii] = te.ConvertValue<string>(sm.Context);
            }

            Node newNode = nodeObj.AddNode(string.Join("/", path), val == null ? null : this.val.ConvertValue<string>(sm.Context));

            // Only an AssignVariableCommand sender gets the new node pushed onto the return table;
            // for other callers the table is left unchanged.
            if (sender is AssignVariableCommand)
                sm.ReturnTable.Push(new ReturnTableItem(this, newNode));
        }

        /// <summary>
        /// Gets the code equivalent to the command used for code generation.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="callback">The callback.</param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // The expressions are written in their string form, and the value argument is emitted
            // only when one was given, matching the two constructors.
            if (this.val == null)
                writer.Write(string.Format("nodeadd({0}, {1})", this.node, this.path));
            else
                writer.Write(string.Format("nodeadd({0}, {1}, {2})", this.node, this.path, this.val));
        }
    }
}
