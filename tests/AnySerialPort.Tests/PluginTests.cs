/*
 * Checks the plugin framework. Plugin.TryGetInstance yields null when no plugin can be had from a
 * path. A CommandBar wraps a strip's item collection, so items added through bar.Items land on the
 * strip, and CommandBarManager looks bars up by identifier. CommandBarFactory items wire their
 * handlers to clicks and selections.
 */
using System.Linq;
using System.Windows.Forms;
using AnySerialPort.PluginFramework;
using Xunit;

namespace AnySerialPort.Tests
{
    public class PluginTests
    {
        [Fact]
        public void AssemblyWithoutPluginGivesNull()
        {
            // Both an assembly with no plugin in it and a path with no file give null rather than
            // an exception.
            Assert.Null(Plugin.TryGetInstance(typeof(AnySerialPort.Localization.Locale).Assembly.Location));
            Assert.Null(Plugin.TryGetInstance("no-such-file.dll"));
        }

        [Fact]
        public void CommandBarsLookUpByIdentifierAndCopyToList()
        {
            var manager = new CommandBarManager();
            var menu = new MenuStrip();
            var tools = new ToolStrip();
            manager.CommandBars.Add(new CommandBar("MainMenu", menu.Items));
            manager.CommandBars.Add(new CommandBar("ToolBar", tools.Items));

            // The string indexer finds a bar by Identifier and gives null for an unknown one;
            // ToList keeps the add order.
            Assert.Same(manager.CommandBars[1], manager.CommandBars["ToolBar"]);
            Assert.Null(manager.CommandBars["None"]);
            Assert.Equal(new[] { "MainMenu", "ToolBar" }, manager.CommandBars.ToList().Select(b => b.Identifier));
        }

        [Fact]
        public void MenuAndDropDownHandlersFireForChildItemsOnly()
        {
            var strip = new ToolStrip();
            var bar = new CommandBar("ToolBar", strip.Items);
            int menuClicks = 0, dropDownClicks = 0;
            var menu = bar.Items.AddMenu("Menu", (s, e) => menuClicks++);
            var dropDown = CommandBarFactory.CreateDropDown("Drop", (s, e) => dropDownClicks++);
            bar.Items.Add(dropDown);
            menu.Items.AddButton("child", null);
            dropDown.Items.AddButton("child", null);

            // Clicking the menu or drop-down item itself must not call its handler.
            strip.Items[0].PerformClick();
            strip.Items[1].PerformClick();
            Assert.Equal(0, menuClicks + dropDownClicks);

            ClickChild((ToolStripDropDownItem)strip.Items[0]);
            ClickChild((ToolStripDropDownItem)strip.Items[1]);
            // Each handler fires once for a click on its child item, and the menu records which
            // child was clicked.
            Assert.Equal(1, menuClicks);
            Assert.Equal(1, dropDownClicks);
            Assert.Equal("child", menu.ClickedItem.Text);
        }

        // What a mouse click on an open drop-down's item raises (PerformClick does not under Mono).
        static void ClickChild(ToolStripDropDownItem owner)
        {
            typeof(ToolStripDropDownItem).GetMethod("OnDropDownItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(owner, new object[] { new ToolStripItemClickedEventArgs(owner.DropDownItems[0]) });
        }

        [Fact]
        public void FactoryComboBoxHearsSelections()
        {
            int changes = 0;
            // Adding items to the combo box does not raise the handler; only the change of
            // SelectedIndex does, so the count is 1.
            var comboBox = CommandBarFactory.CreateComboBox("Pick", (s, e) => changes++);
            comboBox.ComboBox.Items.AddRange(new object[] { "a", "b" });
            comboBox.ComboBox.SelectedIndex = 1;
            Assert.Equal(1, changes);
        }

        [Fact]
        public void IndexerSetterReplacesStripItem()
        {
            var strip = new ToolStrip();
            var bar = new CommandBar("ToolBar", strip.Items);
            bar.Items.AddButton("old", null);
            bar.Items.AddLabel("after", null);

            // Assigning through the indexer swaps the strip item in place: "after" stays second
            // and the count stays 2.
            bar.Items[0] = CommandBarFactory.CreateButton("new", null);

            Assert.Equal(new[] { "new", "after" }, strip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(2, bar.Items.Count);
        }

        [Fact]
        public void AddRangeOfLazySequenceAddsTheSameItemsToTheStrip()
        {
            var strip = new ToolStrip();
            var bar = new CommandBar("ToolBar", strip.Items);
            // The Select is lazy and makes new buttons each time it is enumerated. The rename of
            // bar.Items[1] shows on the strip only if the bar and the strip hold the same button
            // objects.
            bar.Items.AddRange(new[] { "a", "b" }.Select(t => (ICommandBarItem)CommandBarFactory.CreateButton(t, null)));

            bar.Items[1].Text = "changed";

            Assert.Equal(new[] { "a", "changed" }, strip.Items.Cast<ToolStripItem>().Select(i => i.Text));
        }
    }
}
