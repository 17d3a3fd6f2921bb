using System;
using System.Windows.Forms;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Implemented by a plugin to define at a minimum the standard operations it
    /// must perform.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Receives host services. The provider is usually a PluginServiceProvider.
        /// </summary>
        void Load(IServiceProvider serviceProvider);

        void Unload(UnloadReason unloadReason);

        /// <summary>
        /// Text shown to users to describe the plugin.
        /// </summary>
        string Description { get; }
    }
}
