using System;

using Image = System.Drawing.Image;
using EventHandler = System.EventHandler;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a custom <see cref="ICommandBarItem"/> in the form of a drop-down list.
    /// </summary>
    public interface ICommandBarComboBox : ICommandBarItem
    {
        /// <summary>
        /// Gets an instance of the underlying System.Windows.Forms.ComboBox control.
        /// </summary>
        System.Windows.Forms.ComboBox ComboBox { get; }
    }
}
