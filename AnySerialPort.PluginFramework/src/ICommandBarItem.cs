using Image = System.Drawing.Image;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a custom command bar item to be displayed in the custom command bar.
    /// </summary>
    public interface ICommandBarItem
    {
        /// <summary>
        /// The wrapped ToolStripItem properties are exposed directly, so setting one takes effect
        /// immediately.
        /// </summary>
        bool Enabled { get; set; }
        Image Image { get; set; }
        string Text { get; set; }
        bool Visible { get; set; }
    }
}
