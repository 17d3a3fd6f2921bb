namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a custom <see cref="ICommandBarItem"/> in the form of a drop-down button. 
    /// This is typically used with ToolStrip instances.
    /// </summary>
    public interface ICommandBarDropDownButton : ICommandBarDropDownItem { }
}
