namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a specific collection of <see cref="ICommandBar"/> instances which are added to
    /// the <see cref="AnySerialPort.PluginFramework.CommandBarCollection"/> by the host application.
    /// </summary>
    /// <remarks>
    /// This interface exists solely for convenient calling purposes.
    /// </remarks>
    public interface ICommandBarManager
    {
        /// <summary>
        /// Gets an <see cref="ICommandBarCollection"/> collection that facilitates the population 
        /// of <see cref="ICommandBar"/> instances.
        /// </summary>
        ICommandBarCollection CommandBars { get; }
    }
}
