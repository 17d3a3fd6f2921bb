using System;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents an <see cref="ICommandBarItem"/> that has a drop-down.
    /// </summary>
    public interface ICommandBarDropDownItem : ICommandBarItem, ICommandBar
    {
        /// <summary>
        /// Occurs when a <see cref="ICommandBarItem"/> is clicked in the DropDown Items.
        /// </summary>
        event EventHandler Click;

        /// <summary>
        /// Gets the <see cref="ICommandBarItem"/> that was clicked in the <see cref="ICommandBarDropDownItem"/>'s DropDown Items.
        /// </summary>
        ICommandBarItem ClickedItem { get; }
    }
}
