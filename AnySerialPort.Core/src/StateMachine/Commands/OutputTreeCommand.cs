/*
 * Normalizes a tree held in a variable, rebinds the variable to the normalized node, tells the
 * driver about it, and renders it with a tree parser template chosen by name, pushing the parse
 * result onto the return table.
 */
namespace AnySerialPort.StateMachine.Commands
{
    using System;
    using AnySerialPort.Data;
    using AnySerialPort.ExpressionLibrary;
    using AnySerialPort.Localization;

    /// <summary>
    /// Outputs a tree using a tree parser template.
    /// </summary>
    [Serializable]
    public sealed class OutputTreeCommand : CommandBase
    {
        private string tree;
        private TypedExpression templateName;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputTreeCommand"/> class.
        /// </summary>
        /// <param name="tree">The tree.</param>
        public OutputTreeCommand(string tree)
        {
            this.tree = tree;
            // A null templateName selects the "GRIDVIEW" template at run time and the one-argument
            // form in generated code.
            this.templateName = null;
        }

        public OutputTreeCommand(string tree, string templateName) 
        {
            this.tree = tree;
            this.templateName = new TypedExpression(templateName);
        }

        /// <summary>
        /// Requests the command to execute itself.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sm">The state machine.</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            object obj = sm.Context.Lookup(this.tree);
            // Unlike the node commands, a null or non-Node variable raises
            // ArgumentOutOfRangeException naming the tree parameter.
            if (!(obj is Node))
                throw new ArgumentOutOfRangeException("tree");

            // Normalize the tree
            Node node = ((Node)obj).Normalize();

            // Rebind to this node
            sm.Context.Bind(tree, node);

            // Notify the driver of the node
            sm.Driver.OnNodeCreated(new NodeEventArgs(node));

            // Create parser
            AnySerialPort.Parsers.IIdentifier template = sm.Driver.TreeParserTemplates[(this.templateName == null) ? "GRIDVIEW" : this.templateName.GetValue<string>(sm.Context)];
            // The template name is evaluated with GetValue<string> at run time, and the parser is
            // disposed as soon as Parse returns. The variable has already been rebound and the
            // driver notified at this point, so those effects remain even if the template lookup
            // or the parsing throws.
            using (AnySerialPort.Parsers.TreeParser tp = new AnySerialPort.Parsers.TreeParser(node, template))
            {
                // Parse the tree using this parser
                sm.ReturnTable.Push(new ReturnTableItem(this, tp.Parse()));
            }
        }

        /// <summary>
        /// Gets the code equivalent to the command used for code generation.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="callback">The callback.</param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (templateName == null)
                writer.Write(string.Format("treeout({0})", this.tree));
            else
                writer.Write(string.Format("treeout({0}, {1})", this.tree, this.templateName));
        }
    }
}
