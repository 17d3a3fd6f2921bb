using System;

namespace AnySerialPort
{
	/// <summary>Interface for text writer</summary>
	public interface ITextWriter: IDisposable
	{
		/// <summary>Gets or sets the indentation.</summary>
		/// <value>The indentation.</value>
		int Indent { get; set; }

		/// <summary>Gets or sets a value indicating whether [auto indent].</summary>
		/// <value><c>true</c> if [auto indent]; otherwise, <c>false</c>.</value>
		bool AutoIndent { get; set; }

		/// <summary>Gets or sets the new line char.</summary>
		/// <value>The new line.</value>
		string NewLine { get; set; }

		/// <summary>Gets the output.</summary>
		/// <value>The output.</value>
		string Output { get; }

		/// <summary>Clears this instance.</summary>
		void Clear();

		/// <summary>Writes the specified text.</summary>
		/// <param name="text">The text.</param>
		void Write(string text);

		/// <summary>Writes the line.</summary>
		/// <param name="text">The text.</param>
		void WriteLine(string text);
	}
}
