/*
 * Commands for port traffic. timeout and recv set sm.Args.Timeout in seconds, and recv waits
 * through sm.Recv and may run an action when the wait expires. iftimeout reads the Expired flag
 * that the wait leaves in sm.Args, and send passes text to sm.Send. sm.Args therefore carries
 * state from one command to the next.
 */
using System;
using System.Threading;
using System.Globalization;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// Represents the "timeout" command for setting timeout value for implicitly SRPP.
    /// </summary>
    /// <example><code>timeout(200L)</code></example>
    [Serializable]
    public sealed class SetTimeoutCommand : CommandBase
    {
        /// <summary>
        /// Seconds, not milliseconds: timeout(2) gives 2 s.
        /// </summary>
        private double timeout;

        /// <param name="timeout">Timeout seconds</param>
        public SetTimeoutCommand(double timeout)
        {
            this.timeout = timeout;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // recv sets sm.Args.Timeout itself on every run, so the value written here is replaced
            // by the next recv.
            sm.Args.Timeout = TimeSpan.FromSeconds(timeout);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // The invariant culture makes 1.5 come out as "1.5" whatever the current culture is.
            writer.Write(string.Format(CultureInfo.InvariantCulture, "timeout({0})", this.timeout));
        }
    }

    /// <summary>
    /// Represents the "iftimeout" command for checking timeout event.
    /// </summary>
    /// <example><code>iftmoeout() {}</code></example>
    [Serializable]
    public sealed class IfTimeoutCommand : CommandBase
    {
        private ICommand action;

        public IfTimeoutCommand(ICommand action)
        {
            this.action = action;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // Reads the flag left by the most recent receive. There is no else branch.
            if (sm.Args.Expired)
                action.Execute(this, sm);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write("iftimeout(");
            this.action.GenerateCode(writer, callback);
            writer.Write(")");
        }
    }

    /// <summary>
    /// Represents the "send" command for sending string data to the 
    /// external device.
    /// </summary>
    /// <example><code>send("hello")</code></example>
    [Serializable]
    public sealed class SendDataCommand : CommandBase
    {
        private TypedExpression data;

        /// <param name="data">A string data, a variable name or an expression that returns the string data</param>
        public SendDataCommand(string data)
        {
            this.data = new TypedExpression(data);  
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // The data is converted to a string first, so send($n) with n bound to 42 sends "42".
            sm.Send(this.data.ConvertValue<string>(sm.Context));
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("send({0})", this.data));
        }
    }

    /// <summary>
    /// Represents the "recv" command for receiving string data.
    /// </summary>
    /// <example>
    /// <code>
    /// recv(200)
    /// recv(200, nop())
    /// </code>
    /// </example>
    [Serializable]
    public sealed class RecvDataCommand : CommandBase
    {
        /// <summary>
        /// 0 marks "no timeout given" for code generation; at run time it still becomes 1 s.
        /// </summary>
        private double timeout = 0; // default timeout
        private ICommand timeoutAction;

        public RecvDataCommand()
        {
            this.timeoutAction = new NopCommand();
        }

        public RecvDataCommand(double timeout)
            : this()
        {
            this.timeout = timeout;
        }

        public RecvDataCommand(double timeout, ICommand timeoutAction)
            : this(timeout)
        {
            this.timeoutAction = timeoutAction;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // Values at or below 1 are raised to 1 second: recv(0.2) waits 1 s, and recv(5) waits
            // 5 s.
            double to = this.timeout <= 1D ? 1D : this.timeout;
            sm.Args.Timeout = TimeSpan.FromSeconds(to);

            sm.Recv();

            // Expired is set during sm.Recv. A NopCommand action is skipped.
            if (sm.Args.Expired && !(timeoutAction is NopCommand))
                timeoutAction.Execute(this, sm);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (this.timeoutAction is NopCommand)
            {
                // Only the stored value decides the text, so recv() and recv(0.5) stay as written
                // even though both wait 1 s.
                if (this.timeout == 0)
                    writer.Write("recv()");
                else
                    writer.Write(string.Format(NumberFormatInfo.InvariantInfo, "recv({0})", this.timeout));
            }
            else
            {
                // The parenthesis is left open here; the action and the closing ")" follow.
                writer.Write(string.Format(NumberFormatInfo.InvariantInfo, "recv({0}", this.timeout));
                writer.Write(", ");
                this.timeoutAction.GenerateCode(writer, callback);
                writer.Write(")");
            }
        }
    }
}
