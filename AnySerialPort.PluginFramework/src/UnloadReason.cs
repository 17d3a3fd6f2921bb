namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Specifies the reason that an <see cref="IPlugin"/> instance is being unloaded.
    /// </summary>
    public enum UnloadReason
    {
        /// <summary>
        /// Disable means the plugin is switched off. Remove means it is being taken out.
        /// </summary>
        Disable,
        Remove
    }
}
