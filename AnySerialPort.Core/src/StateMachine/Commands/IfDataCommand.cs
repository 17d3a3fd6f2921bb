/*
 * The ifdata command runs one of two branches, depending on whether the last received text in
 * sm.Args.Buffer equals a given string. The string can be a literal, a $variable or an expression,
 * and is converted to text when the command runs.
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// Represents the "ifdata" command for checking return data event.
    /// </summary>
    /// <example>
    /// <code>
    /// ifdata("foo") {} 
    /// ifdata("foo") {} else {}
    /// </code>
    /// </example>
    [Serializable]
    public sealed class IfDataCommand : CommandBase
    {
        private TypedExpression check;
        private ICommand trueAction;
        private ICommand falseAction;

        public IfDataCommand(string check, ICommand trueAction)
        {
            this.check = new TypedExpression(check);
            this.trueAction = trueAction;
            this.falseAction = new NopCommand();
        }

        public IfDataCommand(string check, ICommand trueAction, ICommand falseAction)
            : this(check, trueAction)
        {
            this.falseAction = falseAction;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // A null Buffer skips both branches, the else branch included.
            if (sm.Args.Buffer == null) return;

            // string.Equals is ordinal and case-sensitive, and the whole buffer must match. With
            // Buffer "OK\r\n", ifdata("OK") takes the else branch.
            if (sm.Args.Buffer.Equals(this.check.ConvertValue<string>(sm.Context)))
                trueAction.Execute(this, sm);
            else if(!(falseAction is NopCommand))
                falseAction.Execute(this, sm);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write("ifdata(" + this.check + ") ");
            trueAction.GenerateCode(writer, callback);

            if (!(falseAction is NopCommand))
            {
                writer.Write(" else ");
                falseAction.GenerateCode(writer, callback);
            }
        }
    }
}
