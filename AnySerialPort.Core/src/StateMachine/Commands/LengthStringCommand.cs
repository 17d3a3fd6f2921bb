/*
 * Reports the length of an expression's value to an enclosing AssignVariableCommand. A null value
 * gives -1, an array gives its element count, and anything else gives the character count of its
 * ToString text. The command writes itself back as length(...).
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
    /// Represent the Length command of the next state machine application
    /// </summary>
    public sealed class LengthStringCommand : CommandBase
    {
        private TypedExpression source;

        /// <summary>
        /// The length of the command represents the constructor
        /// </summary>
        /// <param name="source"> Source string </param>
        public LengthStringCommand(string source)
        {
            this.source = new TypedExpression(source);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            if (sender is AssignVariableCommand)
            {
                // Null is tested first, so ToString below is never called on a null value.
                if (source.isNull(sm.Context))
                {
                    sm.ReturnTable.Push(new ReturnTableItem(this, -1));
                }//in order to check if the object is an array or not
                else
                {

                    object _source = source.GetValue<object>(sm.Context);
                    // Example: an int array of three elements gives 3, the number 123 gives 3
                    // through "123", and "hello" gives 5.
                    if (_source is Array)
                        sm.ReturnTable.Push(new ReturnTableItem(this, (_source as Array).Length));
                    else
                        sm.ReturnTable.Push(new ReturnTableItem(this, _source.ToString().Length));
                }
            }
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("length({0})", source));
        }
    }
}
