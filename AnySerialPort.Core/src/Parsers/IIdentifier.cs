using System.Text;

namespace AnySerialPort.Parsers
{
    /// <summary>
    /// Interface definition for identifier module tags
    /// </summary>
	public interface IIdentifier
	{
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }
        /// <summary>
        /// Generates the output.
        /// </summary>
        /// <param name="builder">The builder.</param>
		void GenerateOutput(StringBuilder builder);
	}
}
