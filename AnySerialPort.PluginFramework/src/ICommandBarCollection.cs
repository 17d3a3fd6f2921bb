using System;
using System.Collections.Generic;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents a collection of <see cref="ICommandBar"/> instances that define
    /// what, if any, command bars are to be merged into the Main Window.
    /// </summary>
    public interface ICommandBarCollection : ICollection<ICommandBar>
    {
        /// <summary>
        /// Gets the <see cref="ICommandBar"/> located at a specifed index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the <see cref="ICommandBar"/> to get.
        /// </param>
        /// <returns>
        /// The <see cref="ICommandBar"/> at the specified index.
        /// </returns>
        ICommandBar this[int index] { get; }

        /// <summary>
        /// Gets the <see cref="ICommandBar"/> with the specified identifier.
        /// </summary>
        /// <param name="identifier">
        /// A <see cref="String"/> containing the identifier of the desired <see cref="ICommandBar"/>.
        /// </param>
        /// <returns>
        /// The <see cref="ICommandBar"/> with the specified identifier, or null if none is found.
        /// </returns>
        ICommandBar this[string identifier] { get; }
    }
}
