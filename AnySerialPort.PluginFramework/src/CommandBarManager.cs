namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a specific collection of <see cref="ICommandBar"/> instances which are added to
    /// the <see cref="CommandBarCollection"/> by the host application.
    /// </summary>
    /// <remarks>
    /// This class exists solely for calling convenience purposes.
    /// </remarks>
    public sealed class CommandBarManager : ICommandBarManager
    {
        /// <summary>
        /// This manager owns one CommandBarCollection and exposes it through its interface. Bars
        /// can only be added to it, never removed.
        /// </summary>
        CommandBarCollection items;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBarManager"/> class.
        /// </summary>
        public CommandBarManager()
        {
            items = new CommandBarCollection();
        }

        #region ICommandBarManager Members

        /// <summary>
        /// Gets an <see cref="ICommandBarCollection"/> collection that facilitates the population 
        /// of <see cref="ICommandBar"/> instances.
        /// </summary>
        public ICommandBarCollection CommandBars
        {
            get { return items; }
        }
        #endregion
    }
}
