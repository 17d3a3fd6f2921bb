/*
 * Parses a text expression with StringParser, using a named template from the driver's text-parser
 * templates. It pushes the resulting Node tree onto the return table whatever command called it.
 * The code form is parsetext(text, templateName).
 */
using AnySerialPort.Parsers;
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class ParseStringCommand : CommandBase
	{
		private readonly TypedExpression text;
		private readonly TypedExpression templateName;
		
		public ParseStringCommand(string text, string templateName)
		{
			this.text = new TypedExpression(text);
			this.templateName = new TypedExpression(templateName);
		}
		
		protected override void InnerExecute(object sender, StateMachine sm)
		{
			// Both the template name and the text are evaluated on each execution, so either can
			// come from a variable.
			IIdentifier templ = sm.Driver.TextParserTemplates[templateName.GetValue<string>(sm.Context)];
			StringParser parser = new StringParser(text.GetValue<string>(sm.Context), templ);
			sm.ReturnTable.Push(new ReturnTableItem(this, parser.Parse()));
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write(string.Format("parsetext({0}, {1})", text, templateName));
		}
	}
}
