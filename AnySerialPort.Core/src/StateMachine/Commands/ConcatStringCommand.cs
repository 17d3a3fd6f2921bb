/*
 * State machine command that joins two or more string expressions end to end. Each source is kept
 * as a TypedExpression and evaluated against the machine's context at run time. The result is
 * pushed to the return table only when the caller is an AssignVariableCommand. The command also
 * writes itself back as concat(...) text. Instances that hold the older three-field layout are
 * moved into sourceArray before each use.
 */
using System;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// Represents the next state machine application support connection string command
    /// </summary>
    public sealed class ConcatStringCommand : CommandBase
    {
        #region Backward compatibility
        // Fields of the older layout, kept so that previously saved commands still load
        private TypedExpression[] sourceArray;
        private TypedExpression source1 = null;
        private TypedExpression source2 = null;
        private TypedExpression[] other = null;
        #endregion
        
        /// <summary>
        /// Constructor connection string command
        /// </summary>
        /// <param name="source1"> Source string 1 </param>
        /// <param name="source2"> Source string 2 </param>
        /// <param name="other"> Other source string </param>
        public ConcatStringCommand(string source1, string source2, params string[] other)
        {
            // Sources keep their call order, so ("a", "b", "c") gives a three-element array with
            // "c" at index 2.
            this.sourceArray = new TypedExpression[2 + other.Length];
            this.sourceArray[0] = new TypedExpression(source1);
            this.sourceArray[1] = new TypedExpression(source2);
            for (int i = 0; i < other.Length; i++)
            {
                this.sourceArray[i + 2] = new TypedExpression(other[i]);
            }
        }

        /// <summary>
        /// Called at the start of both execution and code generation. When source1 is set,
        /// sourceArray is rebuilt from source1, source2 and other, in that order, replacing
        /// whatever it held. This repeats on every call, since nothing here resets source1.
        /// </summary>
        void BackwardCompatibility()
        {
            if(source1 != null)
            {
                sourceArray = new TypedExpression[2 + other.Length];
                sourceArray[0] = source1;
                sourceArray[1] = source2;
                for (int i = 0; i < other.Length; i++)
                    sourceArray[i + 2] = other[i];
            }
        }

        /// <summary>
        /// Executing command
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="sm">State machine</param>
        protected override void InnerExecute(object sender, StateMachine sm)
        {
            BackwardCompatibility();

            // Each expression is converted in the current context, so variable values are read
            // when the command runs, not when it was built.
            string[] strings = new string[this.sourceArray.Length];
            for (int i = 0; i < strings.Length; i++)
                strings[i] = this.sourceArray[i].ConvertValue<string>(sm.Context);
            
            //parent is an assigned command
            if (sender is AssignVariableCommand)        
                sm.ReturnTable.Push(new ReturnTableItem(this, string.Concat(strings)));
        }

        /// <summary>
        /// Produce state machine code
        /// </summary>
        /// <param name="writer">state machine </param>
        /// <param name="callback">callback command </param>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            BackwardCompatibility();

            // Example: sources a, b and c write concat(a, b, c), each element printed through its
            // TypedExpression's ToString.
            writer.Write(string.Format("concat({0}, {1}", sourceArray[0], sourceArray[1]));
            //the strings number
            for (int i = 2; i < sourceArray.Length; i++)
            {
                writer.Write(", " + sourceArray[i]);
            }
            writer.Write(")");
        }
    }
}
