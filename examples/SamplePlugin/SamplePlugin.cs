/*
 * Adds a tool-bar button, an empty tool-bar label and a Sample main-menu entry. All of them use
 * one handler, which writes the active driver's description, or a fallback text, into the label.
 * Load must run before Unload, since Unload removes the stored items and the handler uses the
 * services fetched in Load.
 */
using System;
using AnySerialPort;
using AnySerialPort.PluginFramework;

namespace SamplePlugin
{
    /// <summary>
    /// Example plugin: a tool-bar button and a menu item that show the active driver in a
    /// tool-bar label.
    /// </summary>
    public class SamplePlugin : IPlugin
    {
        private ICommandBarManager commandBarManager;
        private IDriverManager driverManager;
        private ICommandBarButton button;
        private ICommandBarLabel label;
        private ICommandBarMenu menu;

        public string Description
        {
            get { return "Shows the active driver."; }
        }

        public void Load(IServiceProvider serviceProvider)
        {
            commandBarManager = (ICommandBarManager)serviceProvider.GetService(typeof(ICommandBarManager));
            driverManager = (IDriverManager)serviceProvider.GetService(typeof(IDriverManager));

            ICommandBarItemCollection toolBar = commandBarManager.CommandBars["ToolBar"].Items;
            button = toolBar.AddButton("Active driver", ShowActiveDriver);
            // Starts empty, so it shows text only after the button or the menu has been used.
            label = toolBar.AddLabel("", null);

            // The menu's handler runs when one of its items is clicked.
            menu = commandBarManager.CommandBars["MainMenu"].Items.AddMenu("&Sample", ShowActiveDriver);
            // This item has a null handler, so its click reaches ShowActiveDriver only through the
            // parent menu.
            menu.Items.AddMenu("Show active driver", null);
        }

        public void Unload(UnloadReason unloadReason)
        {
            commandBarManager.CommandBars["ToolBar"].Items.Remove(button);
            commandBarManager.CommandBars["ToolBar"].Items.Remove(label);
            commandBarManager.CommandBars["MainMenu"].Items.Remove(menu);
        }

        private void ShowActiveDriver(object sender, EventArgs e)
        {
            Driver driver = driverManager.ActiveDriver;
            label.Text = driver == null ? "No driver selected" : driver.Description;
        }
    }
}
