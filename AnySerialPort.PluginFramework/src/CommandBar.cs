using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// This is a named bar over an existing ToolStripItemCollection. Items added through it go into
    /// that live UI collection.
    /// </summary>
    [DebuggerDisplay("CommandBar = {identifier}")]
    public sealed class CommandBar : ICommandBar
    {
        // member variable(s)
        string identifier;
        CommandBarItemCollection items;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBar"/> class.
        /// </summary>
        /// <param name="identifier">
        /// A <see cref="string"/> containing the identifier of the command bar being created. 
        /// This must be unique within the entire application.
        /// </param>
        /// <param name="container">
        /// A <see cref="ToolStripItemCollection"/> that is the owner of the items in the command bar.
        /// This is typically a <see cref="ToolStrip.Items"/> or 
        /// a <see cref="ToolStripDropDownItem.DropDownItems"/> collection.
        /// </param>
        public CommandBar(string identifier, ToolStripItemCollection container)
        {
            this.identifier = identifier;
            // Wraps items already in the container. Unrecognised item types become null entries.
            items = new CommandBarItemCollection(container);
        }

        #region ICommandBar Members

        /// <summary>
        /// Gets or sets the identifier of the command bar.
        /// </summary>
        /// <value>
        /// A <see cref="String"/> containing the identifier of the command bar.
        /// </value>
        public string Identifier { get { return identifier; } set { identifier = value; } }

        /// <summary>
        /// Gets an <see cref="ICommandBarItemCollection"/> collection that facilitates the population 
        /// of <see cref="ICommandBarItem"/> instances.
        /// </summary>
        public ICommandBarItemCollection Items
        {
            get { return items; }
        }
        #endregion
    }
}
