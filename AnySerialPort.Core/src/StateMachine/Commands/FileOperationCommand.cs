/*
 * Script commands for files. fopen opens a file for appending and pushes its FileStream onto the
 * return table. fread pushes either the whole text or the lines of a file there. fwrite writes
 * text to a stream that its handle expression must resolve to in the context.
 */
using System;
using System.IO;
using System.Linq;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// Represents the "fopen" command for opening the specific file.
    /// </summary>
    /// <example><code>fopen("object.file")</code></example>
    [Serializable]
    public sealed class FileOpenCommand : CommandBase
    {
        private TypedExpression file;

        /// <summary>
        /// Not serialized, so the field is null after deserialization until the next run opens the
        /// file again.
        /// </summary>
        [NonSerializedAttribute]
        private FileStream handle;

        public FileOpenCommand(string file)
        {
            this.file = new TypedExpression(file);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            var file = this.file.ConvertValue<string>(sm.Context);
            // Each run replaces the stream of the run before.
            if (handle != null)
                handle.Dispose();
            // FileMode.Append creates the file if it is missing and starts writing at its end.
            // This mode requires FileAccess.Write.
            handle = File.Open(file, FileMode.Append, FileAccess.Write);
            // The stream is disposed when the driver stops; the handler is added once however
            // often the command runs.
            sm.Driver.Stopped -= new EventHandler<EventArgs>(Driver_Stopped);
            sm.Driver.Stopped += new EventHandler<EventArgs>(Driver_Stopped);
            // The stream is pushed with this command as Sender, for whatever reads the return
            // table next.
            sm.ReturnTable.Push(new ReturnTableItem(this, handle));
        }

        void Driver_Stopped(object sender, EventArgs e)
        {
            // handle stays non-null after disposal, so the next run disposes it again, which
            // FileStream allows.
            if (handle != null)
                handle.Dispose();
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("fopen({0})", file));
        }
    }

    /// <summary>
    /// Represents the "fread" command for reading to string from specific file.
    /// </summary>
    /// <example><code>fread("object.file")</code></example>
    [Serializable]
    public sealed class FileReadCommand : CommandBase
    {
        private TypedExpression file;
        /// <summary>
        /// When false, fread pushes a string[] of lines; when true, it pushes the file as one
        /// string.
        /// </summary>
        private bool alltext;

        public FileReadCommand(string file)
        {
            this.file = new TypedExpression(file);
        }

        public FileReadCommand(string file, bool alltext)
            : this(file)
        {
            this.alltext = alltext;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            var file = this.file.ConvertValue<string>(sm.Context);
            if (alltext)
            {
                string text = File.ReadAllText(file);
                sm.ReturnTable.Push(new ReturnTableItem(this, text));
            }
            else
            {
                // ReadAllLines strips the line breaks, so a file holding "a", a newline and "b"
                // gives {"a", "b"}.
                string[] strings = File.ReadAllLines(file);
                sm.ReturnTable.Push(new ReturnTableItem(this, strings));
            }
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (alltext)
                writer.Write(string.Format("fread({0}, true)", file));
            else
                writer.Write(string.Format("fread({0})", file));
        }
    }

    /// <summary>
    /// Represents the "fwrite" command for writing the specific string to the file.
    /// </summary>
    /// <example><code>fwrite("object.file", $data)</code></example>
    [Serializable]
    public sealed class FileWriteCommand : CommandBase
    {
        private TypedExpression handle;
        private TypedExpression text;

        public FileWriteCommand(object handle, string text)
        {
            // TypedExpression accepts only primitives, so handle is normally a "$name" string
            // naming a variable bound to the stream.
            this.handle = new TypedExpression(handle);
            this.text = new TypedExpression(text);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // The variable's value must itself be a FileStream, since GetValue tries no
            // conversion.
            FileStream fs = this.handle.GetValue<FileStream>(sm.Context);
            StreamWriter writer = new StreamWriter(fs);
            writer.Write(this.text.ConvertValue<string>(sm.Context));
            // Disposing the writer would also close fs. Flush alone pushes the text into the
            // stream and leaves the stream open.
            writer.Flush();
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            writer.Write(string.Format("fwrite({0}, {1})", handle, text));
        }
    }
}
