namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a custom <see cref="ICommandBarItem"/> in the form of a progress indicator.
    /// </summary>
    public interface ICommandBarProgressBar : ICommandBarItem
    {
        /// <summary>
        /// Gets the ProgressBar control embedded in this tool strip progress bar.
        /// </summary>
        System.Windows.Forms.ProgressBar ProgressBar { get; }
    }
}
