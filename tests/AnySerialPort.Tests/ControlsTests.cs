using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AnySerialPort.Common.Controls;
using Xunit;

namespace AnySerialPort.Tests
{
    public class ControlsTests
    {
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        // Runs each step on the next modal dialog that opens: a Windows Forms timer also ticks
        // inside a dialog's modal loop.
        static Timer OnDialogs(params Action<Form>[] steps)
        {
            var handled = new HashSet<Form>();
            int next = 0;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !handled.Contains(f));
                if (top == null || next == steps.Length)
                    return;
                handled.Add(top);
                steps[next++](top);
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void GridEditAfterColumnDragGoesToColumnOfSameName()
        {
            var table = new AnySerialPort.Data.DataTable("T");
            foreach (string name in new[] { "A", "B", "C" })
                table.AddColumn(name);
            table.NewRow();
            using (var form = new Form())
            {
                var grid = new DataTableGrid();
                form.Controls.Add(grid);
                form.Show();
                grid.SetDataTable(table);

                // What dragging column A one place right does to the table (under Mono the grid
                // raises ColumnDisplayIndexChanged before the index changes, so it is done here).
                table.Columns["A"].Index = 1;
                grid.CurrentCell = grid.Rows[0].Cells["B"];
                grid.BeginEdit(false);
                grid.EditingControl.Text = "x";
                grid.EndEdit();

                Assert.Equal(new[] { "B", "A", "C" }, table.Columns.Select(c => c.ColumnName));
                Assert.Equal("x", table.Rows[0]["B"]);
                Assert.Null(table.Rows[0]["A"]);
            }
        }

        [Fact]
        public void TypedOtherDelimiterSplitsThePreview()
        {
            using (var settings = new CSVImportSettings { Columns = new[] { "Code", "Price" }, Lines = new[] { "A|1", "B|2" } })
            {
                settings.Show();
                Find<CheckBox>(settings, "cbDelimOther").Checked = true;
                Find<TextBox>(settings, "txtOtherDelims").Text = "|";

                Assert.Equal(2, All(settings).OfType<ComboBox>().Count());
            }
        }
    }
}
