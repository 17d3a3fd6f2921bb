/*
 * Passes a string expression's value through the ToUpperFirst extension and pushes the result for
 * an enclosing AssignVariableCommand. It writes itself back as ucfirst(...).
 */
using System;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using AnySerialPort.Extensions;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// The first letter of the letter as the next state machine applications to support the command
    /// </summary>
    public sealed class ToUpperFirstLetterStringCommand : CommandBase
    {
        private TypedExpression source;

        /// <summary>
        /// Constructor of the command that makes the first letter uppercase
        /// </summary>
        /// <param name="source"> Source string </param>
        public ToUpperFirstLetterStringCommand(string source)
        {
            this.source = new TypedExpression(source);
        }

        /// <summary>
        /// The source is evaluated only when the sender is an AssignVariableCommand; for any other
        /// sender the command has no effect.
        /// </summary>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            //in assigned commands
            if (sender is AssignVariableCommand)
                sm.ReturnTable.Push(new ReturnTableItem(this, source.GetValue<string>(sm.Context).ToUpperFirst()));
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            //the uppper letter generation
            writer.Write(string.Format("ucfirst({0})", source));
        }
    }
}
