/*
 * Uppercases a string expression's value using the current culture and pushes it for an enclosing
 * AssignVariableCommand. It writes itself back as uc(...).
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
    /// Represents the uppercase letters of the next state machine application
    /// </summary>
    public sealed class ToUpperStringCommand : CommandBase
    {
        private TypedExpression source;

        /// <summary>
        /// Constructor is the case of the command
        /// </summary>
        /// <param name="source"> Source string </param>
        public ToUpperStringCommand(string source)
        {
            this.source = new TypedExpression(source);
        }

        /// <summary>
        /// The value is read only for an assignment sender. Example: "com1" pushes "COM1".
        /// </summary>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            
            //top level state-machine checking Being in Assigned
            if (sender is AssignVariableCommand)
                sm.ReturnTable.Push(new ReturnTableItem(this, source.GetValue<string>(sm.Context).ToUpper()));
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            
            //the command  uppper letter generates a code like : uc(this.props)   ----uc for uppper case letters------ 
            writer.Write(string.Format("uc({0})", source));
        }
    }
}
