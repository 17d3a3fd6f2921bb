/*
 * Writes a message at a fixed level to sm.Driver.Logger. The message is resolved from the context
 * at each run.
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// Represents the "logger" command for console or file logging.
    /// </summary>
    [Serializable]
    public sealed class LoggerCommand : CommandBase
    {
        private TypedExpression message;
        private AnySerialPort.Log.LogLevel level;

        public LoggerCommand(string message, string level)
        {
            this.message = new TypedExpression(message);
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a LogLevel member. A bad level therefore fails when the command is built.
            this.level = (AnySerialPort.Log.LogLevel)Enum.Parse(
                typeof(AnySerialPort.Log.LogLevel), level);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            sm.Driver.Logger.Write(message.ConvertValue<string>(sm.Context), level);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // The level name is written unquoted.
            writer.Write(string.Format("log({0}, {1})",
                this.message,
                Enum.GetName(typeof(AnySerialPort.Log.LogLevel), this.level)));
        }
    }
}
