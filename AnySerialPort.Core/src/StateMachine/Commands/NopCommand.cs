using System;

namespace AnySerialPort.StateMachine.Commands
{
	/// <summary>
	/// Represents a no-op command that does nothing
	/// </summary>
	/// <example><code>nop()</code></example>
	[Serializable]
	public sealed class NopCommand : CommandBase
	{
		public NopCommand()
		{
		}

		protected override void InnerExecute(object sender, StateMachine sm)
		{
		}

		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write("nop()");
		}
	}

	/// <summary>
	/// Represents a "comment" statement in code (//)
	/// </summary>
	/// <example><code>/*...*/ or //...</code></example>
	[Serializable]
	public sealed class CodeCommentCommand : CommandBase
	{
		private string comment;

		/// <summary>
		/// Constructs a code comment with specified string
		/// </summary>
		public CodeCommentCommand(string comment)
		{
			this.comment = comment;
		}

		protected override void InnerExecute(object sender, StateMachine sm)
		{
        }

		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			// Writes the text after "//" as is, so a line break in it would end the script comment
			// early.
			writer.WriteLine("//" + comment);
		}
	}
}
