/*
 * Lowercases a string expression's value using the current culture and pushes it for an enclosing
 * AssignVariableCommand; any other sender gets nothing. It writes itself back as lc(...).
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
    /// Lowercase commands to support the next state machine applications
    /// </summary>
    public sealed class ToLowerStringCommand : CommandBase
    {
        private TypedExpression source;

        /// <summary>
        /// Case conversion to support lowercase command constructor
        /// </summary>
        /// <param name="source"> Source string </param>
        public ToLowerStringCommand(string source)
        {
            this.source = new TypedExpression(source);
        }

        /// <summary>
        /// The value is read only for an assignment sender. Example: "COM1" pushes "com1".
        /// </summary>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            //state machine exection 
            if (sender is AssignVariableCommand)
                sm.ReturnTable.Push(new ReturnTableItem(this, source.GetValue<string>(sm.Context).ToLower()));
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            //the command fom generating the resulting machine
            writer.Write(string.Format("lc({0})", source));
        }
    }
}
