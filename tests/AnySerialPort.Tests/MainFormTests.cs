/*
 * Drives MainForm and its dialogs the way a user would. Helpers find controls by name, click menu
 * items by name, and pump the message loop while polling. Driver files saved to the temp folder
 * are loaded into the IndicatorPanel, run against a SerialDevice, and checked through the window's
 * history box, log list, property grid and status bar. The licence dialog and plugin loading from
 * a Plugins folder next to the main assembly are covered too. The S and NewDriver helpers come
 * from StateMachineTests through the static import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AnySerialPort.Log;
using AnySerialPort.StateMachine.Commands;
using AnySerialPort.UIComponents;
using Xunit;
using static AnySerialPort.Tests.StateMachineTests;

namespace AnySerialPort.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// The search covers all descendants. Single throws if the name is missing or appears more
        /// than once, so a renamed control fails the test right at the lookup.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>
        /// Depth-first search through nested drop-down items that returns the first item whose Name
        /// matches, or null. Click then fails on a null item.
        /// </summary>
        internal static ToolStripItem MenuItem(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripItem found = item.Name == name ? item : item is ToolStripDropDownItem ? MenuItem(((ToolStripDropDownItem)item).DropDownItems, name) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        internal static void Click(Form form, string menuItem) => MenuItem(form.MainMenuStrip.Items, menuItem).PerformClick();

        /// <summary>
        /// Application.DoEvents runs on every poll because updates from a running driver reach the
        /// form's controls only while messages are processed. The polling and time limit are
        /// SerialDevice.WaitFor's.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition) => SerialDevice.WaitFor(() => { Application.DoEvents(); return condition(); });

        /// <summary>
        /// A GUID gives each saved driver its own file so tests never share one; the file is left
        /// in the temp folder.
        /// </summary>
        internal static string SaveDriver(Driver driver)
        {
            string file = Path.Combine(Path.GetTempPath(), "asp-" + Guid.NewGuid().ToString("N") + ".drv");
            driver.SaveToFile(file);
            return file;
        }

        [Fact]
        public void DriverListAddsFilesWithUniqueIdsOnceAndSelects()
        {
            string first = SaveDriver(NewDriver("/dev/null", S("Main")));
            string second = SaveDriver(NewDriver("/dev/null", S("Main")));
            using (var form = new MainForm())
            {
                form.Show();
                var panel = Find<IndicatorPanel>(form, "indicatorPanel");
                Driver changed = null;
                panel.ActiveDriverChanged += (s, e) => changed = e.Driver;

                Driver a = panel.AddDriver(first);
                Driver b = panel.AddDriver(second);
                // Adding the first file a second time adds nothing, so the panel still holds just
                // a and b. IDs are handed out in add order as "0000" and "0001", and the check on
                // the next lines shows the new ID is written back into the second file.
                panel.AddDriver(first);

                Assert.Equal(new[] { a, b }, panel.Drivers);
                Assert.Equal(new[] { "0000", "0001" }, panel.Drivers.Select(d => d.DriverID));
                Assert.Equal("0001", Driver.LoadFromFile(second).DriverID);

                // Making b active raises ActiveDriverChanged with b and puts b into the property
                // grid.
                panel.ActiveDriver = b;
                Assert.Same(b, changed);
                Assert.Same(b, Find<PropertyGrid>(form, "propertyGrid").SelectedObject);
                form.Close();
            }
        }

        [Fact]
        public void StartAndStopFromTheWindowShowTraffic()
        {
            using (var device = new SerialDevice())
            using (var form = new MainForm())
            {
                // The history must show both a [SEND] and a [RECV] line, and the log list must
                // fill, before Stop is clicked.
                string file = SaveDriver(NewDriver(device.Port, S("Main", new SendDataCommand("PING"), new RecvDataCommand(2), new WaitCommand(200))));
                form.Show();
                var panel = Find<IndicatorPanel>(form, "indicatorPanel");
                Driver driver = panel.AddDriver(file);
                panel.ActiveDriver = driver;

                Click(form, "miStart");
                Assert.True(driver.IsRunning);
                var history = Find<TextBox>(form, "txtHistory");
                Assert.True(WaitFor(() => history.Text.Contains("[RECV]")));
                Assert.Contains("[SEND]", history.Text);
                Assert.True(WaitFor(() => Find<ListBox>(form, "lstLog").Items.Count >= 3));

                Click(form, "miStop");
                Assert.False(driver.IsRunning);
                form.Close();
            }
        }

        [Fact]
        public void RestartShowsOnlyTheNewRunsLogAndHistory()
        {
            using (var device = new SerialDevice())
            using (var form = new MainForm())
            {
                // The script waits before sending, so the second run starts without traffic, and
                // any [RECV] text seen after the restart can only come from the new run.
                string file = SaveDriver(NewDriver(device.Port, S("Main", new WaitCommand(300), new SendDataCommand("PING"), new RecvDataCommand(2))));
                form.Show();
                var panel = Find<IndicatorPanel>(form, "indicatorPanel");
                Driver driver = panel.AddDriver(file);
                panel.ActiveDriver = driver;
                var history = Find<TextBox>(form, "txtHistory");
                var log = Find<ListBox>(form, "lstLog");

                Click(form, "miStart");
                Assert.True(WaitFor(() => history.Text.Contains("[RECV]")));
                string firstRun = history.Text;
                Click(form, "miStop");
                // Waiting until the list matches the driver's log count keeps a late update from
                // the first run from landing after the restart.
                Assert.True(WaitFor(() => log.Items.Count == driver.Logger.Entries.Count));
                Click(form, "miStart");
                // After the restart the list must equal the driver's entries one for one, and the
                // first run's history text must be gone.
                Assert.True(WaitFor(() => log.Items.Cast<LogEntry>().SequenceEqual(driver.Logger.Entries)));
                Assert.DoesNotContain(firstRun, history.Text);
                Click(form, "miStop");
                form.Close();
            }
        }

        [Fact]
        public void DescriptionEditedInThePropertiesShowsInTheListAndStatusBar()
        {
            using (var form = new MainForm())
            {
                form.Show();
                var panel = Find<IndicatorPanel>(form, "indicatorPanel");
                panel.ActiveDriver = panel.AddDriver(SaveDriver(NewDriver("/dev/null", S("Main"))));
                // Climbs from the selected grid item to the root so that Items can search every
                // property in every category.
                GridItem root = Find<PropertyGrid>(form, "propertyGrid").SelectedGridItem;
                while (root.Parent != null)
                    root = root.Parent;
                GridItem description = Items(root).Single(i => i.Label == "Description");

                // what the grid's value box does when the user types a value and presses Enter
                description.GetType().GetMethod("SetValue").Invoke(description, new object[] { "renamed", null });

                Assert.Equal("renamed", Find<Label>(panel, "label").Text);
                Assert.Equal("renamed", Find<StatusStrip>(form, "statusStrip").Items["lblStatus"].Text);
                form.Close();
            }
        }

        /// <summary>
        /// Flattens the grid item tree depth-first, with each parent listed before its children.
        /// </summary>
        static IEnumerable<GridItem> Items(GridItem item) => item.GridItems.Cast<GridItem>().SelectMany(i => new[] { i }.Concat(Items(i)));

        // A well-formed key for customer 1 and driver 0000, given as both keys: always refused.
        const string WrongKey = "86UMCFB-P8NUMCF-BP8NUMC-FBP8JUM-CFBP8N5";

        [Theory]
        [InlineData(WrongKey, WrongKey)]
        [InlineData("K2345AB-CDEFGH2-3456789-ABCDEFG-HJKLMN7", "3456789-ABCDEFG-HJKLMN7-K2345AB-XYZ2343")] // does not decode
        [InlineData("K2345AB-CDEFGH2-3456789-ABCDEFG-HJKLMNP", "3456789-ABCDEFG-HJKLMNP-QRSTUVW-XYZ234P")] // last character not a hex digit
        public void LicenceDialogRefusesWrongKeys(string actKey, string proKey)
        {
            Driver driver = NewDriver("/dev/null", S("Main"));
            string driverActKey = driver.Lic_ActKey, driverProKey = driver.Lic_ProKey;
            using (var dialog = new ApplyDriverLicence { Driver = driver })
            {
                dialog.Show();
                for (int i = 1; i <= 5; i++)
                {
                    // A key has five dash-separated groups, one per text box numbered 1 to 5.
                    dialog.Controls.Find("txtActKey" + i, true)[0].Text = actKey.Split('-')[i - 1];
                    dialog.Controls.Find("txtProKey" + i, true)[0].Text = proKey.Split('-')[i - 1];
                }
                ((Button)dialog.Controls.Find("btnRegister", true)[0]).PerformClick();
            }
            Assert.Equal(driverActKey, driver.Lic_ActKey);
            Assert.Equal(driverProKey, driver.Lic_ProKey);
            Assert.False(driver.ApplyDriverLicence(actKey, proKey));
        }

        [Theory]
        [InlineData("123")]
        [InlineData("")]
        public void LicenceDialogMakesTheActivationKeyForACustomer(string customerID)
        {
            Driver driver = NewDriver("/dev/null", S("Main"));
            using (var dialog = new ApplyDriverLicence { Driver = driver })
            {
                dialog.Show();
                dialog.Controls.Find("txtCID", true)[0].Text = customerID;
                // Any dialog window opened during the click is closed at once, so the test never
                // waits on it.
                using (ControlsTests.OnDialogs(w => w.Close()))
                    ((Button)dialog.Controls.Find("btnGenActKey", true)[0]).PerformClick();

                string key = string.Join("-", Enumerable.Range(1, 5).Select(i => dialog.Controls.Find("txtActKey" + i, true)[0].Text));
                if (customerID == "")
                    Assert.Equal("----", key);
                else
                {
                    var info = new Licensing.LicenseManager(key).ActivationKeyInfo;
                    Assert.Equal(123, info.CustomerID);
                    Assert.Equal(driver.DriverID, info.DriverID);
                }
            }
        }

        [Fact]
        public void SamplePluginAddsItsItemsAndShowsTheActiveDriver()
        {
            // Copies the sample plugin and a file that is not an assembly into Plugins beside
            // MainForm's assembly. The form must load the plugin and pass over the bad file. The
            // finally block deletes the folder even when an assertion fails.
            string plugins = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Plugins");
            Directory.CreateDirectory(plugins);
            File.Copy(typeof(SamplePlugin.SamplePlugin).Assembly.Location, Path.Combine(plugins, "SamplePlugin.dll"), true);
            File.WriteAllText(Path.Combine(plugins, "NotAPlugin.dll"), "not an assembly");
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    var panel = Find<IndicatorPanel>(form, "indicatorPanel");
                    panel.ActiveDriver = panel.AddDriver(SaveDriver(NewDriver("/dev/null", S("Main"))));
                    ToolStrip toolStrip = Find<ToolStrip>(form, "toolStrip");
                    ToolStripItem button = toolStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Active driver");
                    Assert.Contains(form.MainMenuStrip.Items.Cast<ToolStripItem>(), i => i.Text == "&Sample");

                    // Clicking the plugin's button adds an item right after it whose text is
                    // "test", the string NewDriver passes to the Driver constructor.
                    button.PerformClick();
                    Assert.Equal("test", toolStrip.Items[toolStrip.Items.IndexOf(button) + 1].Text);

                    form.Close();
                    // Once the form is closed, the plugin's toolbar button is no longer on the
                    // strip.
                    Assert.DoesNotContain(toolStrip.Items.Cast<ToolStripItem>(), i => i.Text == "Active driver");
                }
            }
            finally
            {
                Directory.Delete(plugins, true);
            }
        }
    }
}
