/*
 * Replaces every regular expression match in a string expression and pushes the result for an
 * enclosing AssignVariableCommand. It writes itself back as replace(source, pattern, newValue).
 * All three parts are expressions resolved in the machine's context, and only when the sender is
 * an assignment.
 */
using System;
using System.Windows.Forms.Design;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using AnySerialPort.Extensions;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// Represents the replace command of the next state machine application
    /// </summary>
    public sealed class ReplaceStringCommand : CommandBase
    {
        private TypedExpression source;
        private TypedExpression pattern;
        private TypedExpression newValue;

        /// <summary>
        /// Constructor to replace the command
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="pattern"> Regular expression </param>
        /// <param name="newValue"> The value of the new </param>
        public ReplaceStringCommand(string source, string pattern, string newValue)
        {
            this.source = new TypedExpression(source);
            this.pattern = new TypedExpression(pattern);
            this.newValue = new TypedExpression(newValue);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            //The replacement command used in expressions
            if (sender is AssignVariableCommand)
            {
                //Replace the source string
                string _source = source.GetValue<string>(sm.Context);

                //New string
                string _newValue = newValue.GetValue<string>(sm.Context);

                //Regular expression string
                string _pattern = pattern.GetValue<string>(sm.Context);

                // Regex.Replace runs with default, case-sensitive options, and the replacement may
                // use substitutions such as $1. Example: source "a1b22", pattern \d+ and
                // replacement "#" give "a#b#".
                sm.ReturnTable.Push(new ReturnTableItem(this, Regex.Replace(_source, _pattern, _newValue)));
            }
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("replace({0}, {1}, {2})", source, pattern, newValue));
        }
    }
}
