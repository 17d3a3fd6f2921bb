/*
 * Joins two or more string expressions with a separator and pushes the result for an enclosing
 * AssignVariableCommand. It writes itself back as join("separator", ...). The sources are
 * TypedExpressions resolved against the machine's context on each run, while the separator is a
 * plain string fixed at construction.
 */
using System;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// Represents the join string command of the next state machine application
    /// </summary>
    public sealed class JoinStringCommand : CommandBase
    {
        /// <summary>
        /// Held as a raw string, not an expression, so it is never looked up in the context.
        /// </summary>
        private string separator;
        private TypedExpression[] sourceArray;

        /// <summary>
        /// Constructed joins string command
        /// </summary>
        /// <param name="separator"> Separator </param>
        /// <param name="source1"> Source string 1 </param>
        /// <param name="source2"> Source string 2 </param>
        /// <param name="other"> Other source string </param>
        public JoinStringCommand(string separator, string source1, string source2, params string[] other)
        {
            this.separator = separator;
            this.sourceArray = new TypedExpression[2 + other.Length];
            this.sourceArray[0] = new TypedExpression(source1);
            this.sourceArray[1] = new TypedExpression(source2);
            for (int i = 0; i < other.Length; i++)
            {
                this.sourceArray[i + 2] = new TypedExpression(other[i]);
            }
        }

        /// <summary>
        /// Executing command
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="sm">State machine</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            string[] strings = new string[this.sourceArray.Length];
            for (int i = 0; i < strings.Length; i++)
                strings[i] = this.sourceArray[i].ConvertValue<string>(sm.Context);
            // Only an AssignVariableCommand sender receives a value; any other sender gets
            // nothing. Example: separator "-" with values x, y and z pushes "x-y-z".
            if (sender is AssignVariableCommand)
                
                sm.ReturnTable.Push(new ReturnTableItem(this, string.Join(separator, strings)));
        }

        /// <summary>
        /// Produce state machine code
        /// </summary>
        /// <param name="writer">state machine </param>
        /// <param name="callback">callback command </param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // The separator is written between quotes because it is raw text. Example: separator
            // ";" with sources a and b gives join(";", a, b).
            writer.Write(string.Format("join(\"{0}\"", separator));
            for (int i = 0; i < sourceArray.Length; i++)
            {
                //the state machine writter generating instructions
                writer.Write(", " + sourceArray[i]);
            }
            writer.Write(")");
        }
    }
}
