/*
 * Extracts part of a string expression and pushes it for an enclosing AssignVariableCommand. It
 * writes itself back as substr(...). A length of -1, the two-argument default, takes everything
 * from the start index to the end.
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
    /// Represents the sub command of the next state machine application
    /// </summary>
    public sealed class SubstringCommand : CommandBase
    {
        private TypedExpression source;
        private TypedExpression startIndex;
        private TypedExpression length;

        /// <summary>
        /// Constructor substring command
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="startIndex"> Start position </param>
        public SubstringCommand(string source, object startIndex)
        {
            this.source = new TypedExpression(source);
            this.startIndex = new TypedExpression(startIndex);
            // -1 stands for no length, and any negative length takes the to-the-end branch.
            // Example: "serial" with start 2 and length 3 gives "ria"; with no length it gives
            // "rial".
            this.length = new TypedExpression(-1);
        }

        /// <summary>
        /// Constructor substring command
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="startIndex"> Start position </param>
        /// <param name="length"> Number of characters to take </param>
        public SubstringCommand(string source, object startIndex, object length)
            : this(source, startIndex)
        {
            this.length = new TypedExpression(length);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            //Copy string from input
            string _source = source.GetValue<string>(sm.Context);

            string str = "";
            // The substring is computed before the sender check, so String.Substring throws on an
            // out-of-range start or length even when no value will be pushed.
            int _length = length.ConvertValue<int>(sm.Context);

            // Extracting substring
            if (_length >= 0)
                str = _source.Substring(startIndex.ConvertValue<int>(sm.Context), _length);
            else
                str = _source.Substring(startIndex.ConvertValue<int>(sm.Context));

            //For expression , that is not for example statement substr( abc , ...  the parent of substrstr commande should be of type assignvariable then push it in return table
            if (sender is AssignVariableCommand)
                sm.ReturnTable.Push(new ReturnTableItem(this, str));
        }

        /// <summary>
        /// As with remove, the length is left out when its expression text is "-1", giving the
        /// two-argument form.
        /// </summary>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            //sub commad assembly
            if (length.ToString() != "-1")
                writer.Write(string.Format("substr({0}, {1}, {2})", source, startIndex, length));
            else
                writer.Write(string.Format("substr({0}, {1})", source, startIndex));
        }
    }
}
