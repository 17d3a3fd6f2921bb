namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a custom <see cref="ICommandBarItem"/> in the form of a drop-down menu. 
    /// This is typically used with menu strips.
    /// </summary>
    public interface ICommandBarMenu : ICommandBarDropDownItem { }
}
