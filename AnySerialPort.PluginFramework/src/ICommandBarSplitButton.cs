namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a custom <see cref="ICommandBarItem"/> in the form of a split button.
    /// </summary>
    public interface ICommandBarSplitButton : ICommandBarDropDownItem 
    {

    }
}
