/*
 * Script commands that steer flow: wait pauses the thread running the machine, toggle alternates
 * between two sub-commands on successive runs, and if picks a branch from a boolean. Each resolves
 * its values against sm.Context only when it runs. Each also writes itself back as script text,
 * nesting the generated code of its sub-commands.
 */
using System;
using System.Threading;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// Represents the "wait" command for delaying execution with the specified milliseconds.
    /// </summary>
    /// <example><code>wait(200)</code></example>
    [Serializable]
    public sealed class WaitCommand : CommandBase
    {
        /// <summary>
        /// Holds a number, a $variable or an expression, so a variable can change the delay between
        /// runs.
        /// </summary>
        private TypedExpression wait;

        public WaitCommand(double wait)
        {
            this.wait = new TypedExpression(wait);
        }

        public WaitCommand(string wait)
        {
            this.wait = new TypedExpression(wait);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // The value is converted to double and read as milliseconds, so wait(200) sleeps 200
            // ms. Thread.Sleep throws ArgumentOutOfRangeException for negative spans other than -1
            // ms.
            Thread.Sleep(TimeSpan.FromMilliseconds(this.wait.ConvertValue<double>(sm.Context)));
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format(System.Globalization.NumberFormatInfo.CurrentInfo, "wait({0})",
                this.wait));
        }
    }

    /// <summary>
    /// Represents the "toggle" command for executing a specific action of 
    /// command that transit between on/off state by repeatd polling.
    /// </summary>
    /// <example><code>toggle() {} {} </code></example>
    [Serializable]
    public sealed class ToggleCommand : CommandBase
    {
        /// <summary>
        /// Per-instance state that lasts across runs and is serialized with the command.
        /// </summary>
        private bool toggle = false; // default value
        private ICommand on;
        private ICommand off;

        public ToggleCommand(ICommand on, ICommand off)
        {
            this.on = on;
            this.off = off;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // The flag is flipped before it is tested. Because it starts false, run 1 executes on,
            // run 2 runs off and run 3 runs on again.
            this.toggle = !this.toggle;

            if (this.toggle)
                this.on.Execute(this, sm);
            else
                this.off.Execute(this, sm);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write("toggle(");
            on.GenerateCode(writer, callback);
            writer.Write(", ");
            off.GenerateCode(writer, callback);
            writer.Write(")");
        }
    }

    /// <summary>
    /// Represents the "if" command for executing block of statements
    /// if the condition is true.
    /// </summary>
    /// <example> 
    /// <code>
    /// if(true){}
    /// if(true){}else{}
    /// </code>
    /// </example>
    [Serializable]
    public sealed class IfCommand : CommandBase
    {
        /// <summary>
        /// Which of condition and exprCmd gets set depends on the constructor; InnerExecute tests
        /// exprCmd for null to choose the mode.
        /// </summary>
        private TypedExpression condition;
        private ICommand exprCmd;
        private ICommand trueAction;
        private ICommand falseAction;
        
        public IfCommand(ICommand exprCmd, ICommand trueAction)
        {
            this.exprCmd = exprCmd;
            this.trueAction = trueAction;
            // A NopCommand here means there is no else branch, both when the command runs and when
            // it generates code.
            this.falseAction = new NopCommand();
        }

        public IfCommand(ICommand exprCmd, ICommand trueAction, ICommand falseAction)
            : this(exprCmd, trueAction)
        {
            // The chained constructor has already set a NopCommand, which is replaced here.
            this.falseAction = falseAction;
        }

        public IfCommand(string condition, ICommand trueAction)
        {
            this.condition = new TypedExpression(condition);
            this.trueAction = trueAction;
            this.falseAction = new NopCommand();
        }
        
        public IfCommand(string condition, ICommand trueAction, ICommand falseAction)
            : this(condition, trueAction)
        {
            this.falseAction = falseAction;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // The branches run inside their own scope, which is closed at the end of the method.
            sm.EnterScope();

            bool retb;

            if (exprCmd != null)
            {
                this.exprCmd.Execute(this, sm);

                if (sm.ReturnTable.Count == 0)
                    throw new ArgumentNullException("return", "command did not return any boolean value");

                // exprCmd must push a ReturnTableItem with itself as Sender and a bool Value. The
                // item is popped before the checks, so a mismatched item is gone from the table
                // even when an exception follows.
                ReturnTableItem item = sm.ReturnTable.Pop();

                if(item.Sender != this.exprCmd)
                    throw new ArgumentNullException("return", "command did not return any boolean value");

                if (!(item.Value is bool))
                    throw new ArgumentOutOfRangeException("return", "command did not return a boolean value");

                retb = (bool)item.Value;
            }
            else
            {
                // GetValue casts rather than converts, so a $variable condition must already hold
                // a bool.
                retb = this.condition.GetValue<bool>(sm.Context);
            }

            if (retb) trueAction.Execute(this, sm);
            else if (!(falseAction is NopCommand)) falseAction.Execute(this, sm);

            sm.ExitScope();
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (exprCmd != null)
            {
                writer.Write("if(");
                exprCmd.GenerateCode(writer, callback);
                writer.Write(") ");
            }
            else
            {
                // TryQuote writes a $variable bare, while other string conditions come out in
                // double quotes.
                writer.Write("if(" + this.condition + ") ");
            }
            
            trueAction.GenerateCode(writer, callback);

            if (!(falseAction is NopCommand))
            {
                writer.Write(" else ");
                falseAction.GenerateCode(writer, callback);
            }
        }
    }
}
