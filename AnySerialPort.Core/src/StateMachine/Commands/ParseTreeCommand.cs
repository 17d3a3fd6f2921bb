/*
 * Parses a Node tree stored in a variable, using a named template from the driver's tree-parser
 * templates, and pushes the result onto the return table. The tree is normalized first, and the
 * normalized tree is bound back to the same variable so later commands see it. The TreeParser is
 * disposed after Parse returns.
 */
using AnySerialPort.Parsers;
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class ParseTreeCommand : CommandBase
	{
		private readonly string tree;
		private readonly TypedExpression templateName;
		
		public ParseTreeCommand(string tree, string templateName)
		{
			this.tree = tree;
			this.templateName = new TypedExpression(templateName);
		}
		
		protected override void InnerExecute(object sender, StateMachine sm)
		{
			object otree = sm.Context.Lookup(tree);
			
			// Any value that is not a Node, including null, throws ArgumentOutOfRangeException.
			if (!(otree is Data.Node))
				throw new ArgumentOutOfRangeException("tree");
			
			// Normalize this source node, for Children of this node
			Data.Node node = (otree as Data.Node).Normalize();
			
			sm.Context.Bind(tree, node);
			
			IIdentifier templ = sm.Driver.TreeParserTemplates[templateName.GetValue<string>(sm.Context)];
			
			using (var parser = new TreeParser(node, templ))
			{
				sm.ReturnTable.Push(new ReturnTableItem(this, parser.Parse()));
			}
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write(string.Format("parsetree({0}, {1})", tree, templateName));
		}
	}
}
