/*
 * Removes characters from a string expression and returns the result to an enclosing
 * AssignVariableCommand. It writes itself back as remove(...). The start and count are expressions
 * converted to int in the context at run time. A count of -1, set by the two-argument constructor,
 * means removing everything to the end.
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
    /// Represents support for the next state machine delete command
    /// </summary>
    public sealed class RemoveStringCommand : CommandBase
    {
        private TypedExpression source;
        private TypedExpression startIndex;
        private TypedExpression count;

        /// <summary>
        /// Removing string commands
        /// </summary>
        /// <param name="source"> Deleting the source string </param>
        /// <param name="startIndex"> Start position </param>
        public RemoveStringCommand(string source, object startIndex)
        {
            this.source = new TypedExpression(source);
            this.startIndex = new TypedExpression(startIndex);
            // -1 marks that no count was given, and both execution and code generation test for
            // it.
            this.count = new TypedExpression(-1);
        }

        /// <summary>
        /// Removing string commands
        /// </summary>
        /// <param name="source"> Deleting the source string </param>
        /// <param name="startIndex"> Start position </param>
        /// <param name="count"> Number of characters to remove </param>
        public RemoveStringCommand(string source, object startIndex, object count)
            : this(source, startIndex)
        {
            this.count = new TypedExpression(count);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            string _source = source.GetValue<string>(sm.Context);
            int _startIndex = startIndex.ConvertValue<int>(sm.Context);
            // All three values are evaluated before the sender check, so conversion errors surface
            // whoever the sender is.
            int _count = count.ConvertValue<int>(sm.Context);

            //The expression for the command
            if (sender is AssignVariableCommand)
            {
                // Any negative count takes the remove-to-end branch. Example: "abcdef" with start
                // 2 and count 3 gives "abf"; with no count it gives "ab".
                if (_count >= 0)
                    sm.ReturnTable.Push(new ReturnTableItem(this, _source.Remove(_startIndex, _count)));
                else
                    sm.ReturnTable.Push(new ReturnTableItem(this, _source.Remove(_startIndex)));
            }
        }

        /// <summary>
        /// The count is left out when its expression text is "-1", so a command built without a
        /// count is written in the two-argument form.
        /// </summary>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            //Command Assembly
            if (count.ToString() != "-1")
                writer.Write(string.Format("remove({0}, {1}, {2})", source, startIndex, count));
            else
                writer.Write(string.Format("remove({0}, {1})", source, startIndex));
        }
    }
}
