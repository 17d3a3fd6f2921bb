/*
 * Commands that move the machine between states. jump switches the current state, call runs
 * another state inline and then restores the caller's state, and return pushes a value onto the
 * return table. Arguments are attached to the target State object itself.
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// Represents the "jump" command for directing to the state.
    /// </summary>
    /// <example><code>jump("foo", $arg1, 167, 0.45F)</code></example>
    [Serializable]
    public sealed class JumpStateCommand : CommandBase
    {
        private State state;
        private object[] args;

        public JumpStateCommand(State state, params object[] args)
        {
            this.state = state;
            this.args = args;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // Arguments are attached before the switch. This command calls ChangeState only and
            // never calls Execute on the target.
            state.AttachArguments(args);
            sm.ChangeState(state);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (this.args == null || this.args.Length == 0)
            {
                // The state name is written bare; the arguments go through TryQuote.
                writer.Write(string.Format("jump({0})", state.Name));
            }
            else
            {
                writer.Write(string.Format("jump({0}", state.Name));
                for (int i = 0; i < args.Length; ++i)
                {
                    writer.Write(", " + base.TryQuote(args[i]));
                }
                writer.Write(")");
            }
        }
    }

    /// <summary>
    /// Represents the "call" command for calling to the state.
    /// </summary>
    /// <example><code>call("foo", $arg1, 167, 0.45F)</code></example>
    [Serializable]
    public sealed class CallStateCommand : CommandBase
    {
        private State state;
        private object[] args;

        public CallStateCommand(State state, params object[] args)
        {
            this.state = state;
            this.args = args;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // The caller's state is saved so that it is restored once the callee's Execute returns
            // on this same thread.
            State savedState = sm.CurrentState;

            sm.ChangeState(state);
            // Here the arguments are attached after ChangeState, the reverse of the order in jump.
            state.AttachArguments(args);
            state.Execute(this, sm);

            sm.ChangeState(savedState);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (this.args == null || this.args.Length == 0)
            {
                writer.Write(string.Format("call({0})", state.Name));
            }
            else
            {
                writer.Write(string.Format("call({0}", state.Name));
                for (int i = 0; i < args.Length; ++i)
                {
                    writer.Write(", " + base.TryQuote(args[i]));
                }
                writer.Write(")");
            }
        }
    }

    /// <summary>
    /// Represents the "return" command for returning value or pointing to the
    /// specific state.
    /// </summary>
    /// <example><code>return($a)</code></example>
    [Serializable]
    public sealed class ReturnStateCommand : CommandBase
    {
        private TypedExpression val;

        public ReturnStateCommand(object value)
        {
            this.val = new TypedExpression(value);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {

            // A value is pushed only when sm.cmdStack holds more than one entry; otherwise return
            // pushes nothing.
            if (sm.cmdStack.Count > 1)
            {
                // The Sender is the current state, not this command. GetValue<object> yields a
                // variable's bound value, an evaluated expression or the literal as it is.
                sm.ReturnTable.Push(new ReturnTableItem(sm.CurrentState, val.GetValue<object>(sm.Context)));
            }
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("return({0})", val));
        }
    }
}
