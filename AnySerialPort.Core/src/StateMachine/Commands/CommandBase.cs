/*
 * Abstract base of the state machine commands. Execute and GenerateCode are fixed templates that
 * subclasses fill through InnerExecute and InnerGenerateCode. Execute keeps the command on the
 * machine's command stack while its body runs, then drains the machine's invocation list, running
 * each queued command with this command as sender. GenerateCode measures the writer's output
 * before and after the subclass writes, recording where each command's text starts and how long it
 * is.
 */
using System;
using System.Diagnostics;
using System.Text;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// Base class of the state machine commands
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        protected int line;
        protected int codeStartIndex;
        protected int codeLength;

        protected abstract void InnerExecute(object sender, StateMachine sm);

        protected abstract void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback);

        /// <summary>
        /// Executing command
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="sm">State machine</param>
        public void Execute(object sender, StateMachine sm)
        {
            // When the machine has stopped, the body does not run; OnExit is called instead and
            // the invocation list is not touched.
            if (!sm.isRunning)
            {
                OnExit(sender, sm);
                return;
            }

            //comments and code blocks are not kept on the command stack
            if (!(this is CodeCommentCommand) && !(this is CodeBlock))
                sm.PushCommand(this);
            InnerExecute(sender, sm);
            if (!(this is CodeCommentCommand) && !(this is CodeBlock))
                sm.PopCommand();

            //run the commands queued while executing this one
            while (sm.InvocationList.Count > 0)
            {
                // Commands are taken from the front, so they run in the order they were queued.
                // Commands queued by a nested command are drained inside that command's own
                // Execute.
                ICommand command = sm.InvocationList[0];
                sm.InvocationList.RemoveAt(0);
                command.Execute(this, sm);
            }
        }

        public override string ToString()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Produce state machine code
        /// </summary>
        /// <param name="writer">state machine </param>
        /// <param name="callback">callback command </param>
        public void GenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            BeginCode(writer);
            InnerGenerateCode(writer, callback);
            EndCode(writer);
            // The callback fires after EndCode, so it sees the final CodeStartIndex and
            // CodeLength.
            callback(this);
        }

        //length of the text without line feeds, and the number of line feeds
        private int CalcCodeLength(string text, out int line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            int length = bytes.Length;
            line = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == 10)
                {
                    length--;
                    line++;
                }
            }
            return length;
        }

        private void BeginCode(ITextWriter writer)
        {
            // line is the number of line feeds already written, which is the zero-based line where
            // this command's text begins. codeStartIndex is the offset counted without line feeds.
            codeStartIndex = CalcCodeLength(writer.Output, out line);
        }

        private void EndCode(ITextWriter writer)
        {
            int endLine;
            // Both measures skip line feeds. Example: output growing from "x\n" to "x\nab\nc"
            // gives a start of 1 and a length of 4 - 1 = 3.
            codeLength = CalcCodeLength(writer.Output, out endLine) - codeStartIndex;
        }

        public int CodeStartIndex { get { return codeStartIndex; } }

        public int CodeLength { get { return codeLength; } }

        public int Line { get { return line; } }

        protected string TryQuote(object var)
        {
            return new TypedExpression(var).TryQuote();
        }

        protected virtual void OnExit(object sender, StateMachine sm)
        {
            Trace.WriteLine(GetType() + "OnExit");
        }
    }
}
