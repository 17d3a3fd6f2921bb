namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents an <see cref="ICommandBarItem"/> that has an editable text field.
    /// </summary>
    public interface ICommandBarTextBox : ICommandBarItem
    {
        /// <summary>
        /// Gets an instance of the underlying System.Windows.Forms.TextBox control.
        /// </summary>
        System.Windows.Forms.TextBox TextBox { get; }
    }
}
