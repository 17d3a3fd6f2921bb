/*
 * For an assignment, pushes the current local date and time as a string. It uses the default
 * ToString form, or, when a format expression was given, that format evaluated in the context with
 * the current culture's date format info. Other senders get nothing pushed.
 */
using System;
using System.Globalization;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class DateTimeCommand : CommandBase
	{
		private TypedExpression format;
		
		/// <summary>
		/// Creates new instance of <seealso cref="DateTimeCommand"/>.
		/// </summary>
		public DateTimeCommand()
		{
		}
		
		/// <summary>
		/// Creates new instance of <seealso cref="DateTimeCommand"/>.
		/// </summary>
		public DateTimeCommand(string format)
		{
			this.format = new TypedExpression(format);
		}

		protected override void InnerExecute(object sender, StateMachine sm)
		{
			if (sender is AssignVariableCommand)
			{
				string dtForm = DateTime.Now.ToString();
				
				if (format != null)
					dtForm = DateTime.Now.ToString(format.GetValue<string>(sm.Context), DateTimeFormatInfo.CurrentInfo);
				
				sm.ReturnTable.Push(new ReturnTableItem(this, dtForm));
			}
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			// The parameterless constructor leaves format null, which selects datetime() here and
			// the default string at run time.
			if (format != null)
				writer.Write(String.Format("datetime({0})", format));
			
			else writer.Write("datetime()");
		}
	}
}
