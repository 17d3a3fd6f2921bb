/*
 * Shows a dialog where the user sets delimiters, previews the split text and maps each column to a
 * target field name. The caller sets Columns and Lines before showing it. On Load, the first line
 * is split to build a table of drop-downs and labels in panel1. Each pick is stored as column
 * index → field name in selectedColumns, and every drop-down is refilled. After the dialog closes,
 * the caller reads Delimiters, SelectedColumns, ExcludeFirstRow and EmptyTable. Finish, Back and
 * Cancel close it with OK, Retry and Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace AnySerialPort.Common.Controls
{
  /// <summary>
  /// Final step of the import wizard: the user picks delimiters, previews up to ten lines and maps
  /// each preview column to one of Columns before Finish is enabled.
  /// </summary>
  public class CSVImportSettings : Form
  {
    private GroupBox groupBox1;
    private CheckBox cbDelimTab;
    private Button btnFinish;
    private AnySerialPort.Localization.LocalizedTextProvider localizedTextProvider1;
    private Button btnCancel;
    private CheckBox cbDelimComma;
    private CheckBox cbDelimSemicolon;
    private TextBox txtOtherDelims;
    private CheckBox cbDelimOther;
    private CheckBox cbDelimSpace;
    private Panel panel1;
    private CheckBox cbExcludeFirstRow;
    private CheckBox cbEmptyTable;
    private GroupBox groupBox2;
    private Panel panel2;
    private Label label1;
    private Button btnPrev;
    private HorizontalLine horizontalLine1;

    private string[] columnNames;
    private string[] lines;

    protected override void Dispose(bool disposing)
    {
      // The container holds localizedTextProvider1, so disposing it releases that provider along
      // with the form.
      if (disposing && components != null) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.txtOtherDelims = new System.Windows.Forms.TextBox();
      this.cbDelimOther = new System.Windows.Forms.CheckBox();
      this.cbDelimSpace = new System.Windows.Forms.CheckBox();
      this.cbDelimComma = new System.Windows.Forms.CheckBox();
      this.cbDelimSemicolon = new System.Windows.Forms.CheckBox();
      this.cbDelimTab = new System.Windows.Forms.CheckBox();
      this.btnFinish = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.cbExcludeFirstRow = new System.Windows.Forms.CheckBox();
      this.cbEmptyTable = new System.Windows.Forms.CheckBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.panel2 = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.btnPrev = new System.Windows.Forms.Button();
      this.localizedTextProvider1 = new AnySerialPort.Localization.LocalizedTextProvider(this.components);
      this.horizontalLine1 = new HorizontalLine();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.txtOtherDelims);
      this.groupBox1.Controls.Add(this.cbDelimOther);
      this.groupBox1.Controls.Add(this.cbDelimSpace);
      this.groupBox1.Controls.Add(this.cbDelimComma);
      this.groupBox1.Controls.Add(this.cbDelimSemicolon);
      this.groupBox1.Controls.Add(this.cbDelimTab);
      this.groupBox1.Location = new System.Drawing.Point(13, 48);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(289, 77);
      this.groupBox1.TabIndex = 2;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Delimiters";
      // 
      // txtOtherDelims
      // 
      this.txtOtherDelims.Location = new System.Drawing.Point(154, 43);
      this.txtOtherDelims.Name = "txtOtherDelims";
      this.txtOtherDelims.Size = new System.Drawing.Size(21, 20);
      this.txtOtherDelims.TabIndex = 5;
      this.txtOtherDelims.TextChanged += new System.EventHandler(this.cbDelimTab_CheckedChanged);
      // 
      // cbDelimOther
      // 
      this.cbDelimOther.AutoSize = true;
      this.cbDelimOther.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbDelimOther.Location = new System.Drawing.Point(97, 44);
      this.cbDelimOther.Name = "cbDelimOther";
      this.cbDelimOther.Size = new System.Drawing.Size(64, 18);
      this.cbDelimOther.TabIndex = 4;
      this.cbDelimOther.Text = "Other :";
      this.cbDelimOther.UseVisualStyleBackColor = true;
      this.cbDelimOther.CheckedChanged += new System.EventHandler(this.cbDelimTab_CheckedChanged);
      this.cbDelimOther.CheckedChanged += new System.EventHandler(this.cbDelimOther_CheckedChanged);
      // 
      // cbDelimSpace
      // 
      this.cbDelimSpace.AutoSize = true;
      this.cbDelimSpace.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbDelimSpace.Location = new System.Drawing.Point(10, 44);
      this.cbDelimSpace.Name = "cbDelimSpace";
      this.cbDelimSpace.Size = new System.Drawing.Size(63, 18);
      this.cbDelimSpace.TabIndex = 3;
      this.cbDelimSpace.Text = "Space";
      this.cbDelimSpace.UseVisualStyleBackColor = true;
      this.cbDelimSpace.CheckedChanged += new System.EventHandler(this.cbDelimTab_CheckedChanged);
      // 
      // cbDelimComma
      // 
      this.cbDelimComma.AutoSize = true;
      this.cbDelimComma.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbDelimComma.Location = new System.Drawing.Point(214, 20);
      this.cbDelimComma.Name = "cbDelimComma";
      this.cbDelimComma.Size = new System.Drawing.Size(67, 18);
      this.cbDelimComma.TabIndex = 2;
      this.cbDelimComma.Text = "Comma";
      this.cbDelimComma.UseVisualStyleBackColor = true;
      this.cbDelimComma.CheckedChanged += new System.EventHandler(this.cbDelimTab_CheckedChanged);
      // 
      // cbDelimSemicolon
      // 
      this.cbDelimSemicolon.AutoSize = true;
      this.cbDelimSemicolon.Checked = true;
      this.cbDelimSemicolon.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbDelimSemicolon.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbDelimSemicolon.Location = new System.Drawing.Point(97, 20);
      this.cbDelimSemicolon.Name = "cbDelimSemicolon";
      this.cbDelimSemicolon.Size = new System.Drawing.Size(81, 18);
      this.cbDelimSemicolon.TabIndex = 1;
      this.cbDelimSemicolon.Text = "Semicolon";
      this.cbDelimSemicolon.UseVisualStyleBackColor = true;
      this.cbDelimSemicolon.CheckedChanged += new System.EventHandler(this.cbDelimTab_CheckedChanged);
      // 
      // cbDelimTab
      // 
      this.cbDelimTab.AutoSize = true;
      this.cbDelimTab.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbDelimTab.Location = new System.Drawing.Point(10, 20);
      this.cbDelimTab.Name = "cbDelimTab";
      this.cbDelimTab.Size = new System.Drawing.Size(51, 18);
      this.cbDelimTab.TabIndex = 0;
      this.cbDelimTab.Text = "Tab";
      this.cbDelimTab.UseVisualStyleBackColor = true;
      this.cbDelimTab.CheckedChanged += new System.EventHandler(this.cbDelimTab_CheckedChanged);
      // 
      // btnFinish
      // 
      this.btnFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.localizedTextProvider1.SetLocalizedText(this.btnFinish, "ID_FINISH");
      this.btnFinish.Location = new System.Drawing.Point(411, 327);
      this.btnFinish.Name = "btnFinish";
      this.btnFinish.Size = new System.Drawing.Size(75, 23);
      this.btnFinish.TabIndex = 3;
      this.btnFinish.Text = "Finish";
      this.btnFinish.UseVisualStyleBackColor = true;
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.localizedTextProvider1.SetLocalizedText(this.btnCancel, "ID_CANCEL");
      this.btnCancel.Location = new System.Drawing.Point(492, 327);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // panel1
      // 
      this.panel1.Location = new System.Drawing.Point(13, 131);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(554, 177);
      this.panel1.TabIndex = 5;
      // 
      // cbExcludeFirstRow
      // 
      this.cbExcludeFirstRow.AutoSize = true;
      this.localizedTextProvider1.SetLocalizedText(this.cbExcludeFirstRow, "IMPORT_WIZARD_FIRST_ROW");
      this.cbExcludeFirstRow.Location = new System.Drawing.Point(10, 42);
      this.cbExcludeFirstRow.Name = "cbExcludeFirstRow";
      this.cbExcludeFirstRow.Size = new System.Drawing.Size(179, 17);
      this.cbExcludeFirstRow.TabIndex = 6;
      this.cbExcludeFirstRow.Text = "First row contains column names";
      this.cbExcludeFirstRow.UseVisualStyleBackColor = true;
      this.cbExcludeFirstRow.CheckedChanged += new System.EventHandler(this.cbExcludeFirstRow_CheckedChanged);
      // 
      // cbEmptyTable
      // 
      this.cbEmptyTable.AutoSize = true;
      this.localizedTextProvider1.SetLocalizedText(this.cbEmptyTable, "IMPORT_WIZARD_EMPTY_TABLE");
      this.cbEmptyTable.Location = new System.Drawing.Point(10, 19);
      this.cbEmptyTable.Name = "cbEmptyTable";
      this.cbEmptyTable.Size = new System.Drawing.Size(205, 17);
      this.cbEmptyTable.TabIndex = 7;
      this.cbEmptyTable.Text = "Empty table before appending records";
      this.cbEmptyTable.UseVisualStyleBackColor = true;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.cbEmptyTable);
      this.groupBox2.Controls.Add(this.cbExcludeFirstRow);
      this.groupBox2.Location = new System.Drawing.Point(320, 48);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(247, 76);
      this.groupBox2.TabIndex = 8;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Settings";
      // 
      // panel2
      // 
      this.panel2.BackColor = System.Drawing.SystemColors.Info;
      this.panel2.Controls.Add(this.label1);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(579, 42);
      this.panel2.TabIndex = 9;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.localizedTextProvider1.SetLocalizedText(this.label1, "IMPORT_WIZARD_STEP3_TITLE");
      this.label1.Location = new System.Drawing.Point(10, 14);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(559, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "This screen lets you set the delimiters your data contains. You can see how your " +
          "text is affected in the preview below.";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // btnPrev
      // 
      this.btnPrev.DialogResult = System.Windows.Forms.DialogResult.Retry;
      this.localizedTextProvider1.SetLocalizedText(this.btnPrev, "ID_<_BACK");
      this.btnPrev.Location = new System.Drawing.Point(330, 327);
      this.btnPrev.Name = "btnPrev";
      this.btnPrev.Size = new System.Drawing.Size(75, 23);
      this.btnPrev.TabIndex = 10;
      this.btnPrev.Text = "< Back";
      this.btnPrev.UseVisualStyleBackColor = true;
      // 
      // horizontalLine1
      // 
      this.horizontalLine1.Location = new System.Drawing.Point(13, 315);
      this.horizontalLine1.Name = "horizontalLine1";
      this.horizontalLine1.Size = new System.Drawing.Size(554, 2);
      this.horizontalLine1.TabIndex = 11;
      // 
      // CSVImportSettings
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(579, 358);
      this.ControlBox = false;
      this.Controls.Add(this.horizontalLine1);
      this.Controls.Add(this.btnPrev);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnFinish);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
      this.Name = "CSVImportSettings";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "File Import Wizard - Step 3 of 3";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).EndInit();
      this.ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Holds the drop-downs of the current preview, one per column of the first line.
    /// LoadPreviewItems clears and refills it on every rebuild.
    /// </summary>
    private List<ComboBox> comboList = new List<ComboBox>();
    /// <summary>
    /// Keys are column indexes taken from each combo's Tag, and values are names from Columns. A
    /// name is offered only while unmapped, so picks from the drop-downs never put it in two
    /// entries.
    /// </summary>
    private Dictionary<int, string> selectedColumns = new Dictionary<int, string>();
    public CSVImportSettings()
    {
      InitializeComponent();
      // The preview is built on Load rather than here, so Lines and Columns can still be set after
      // construction.
      Load += new EventHandler(CSVImportSettings_Load);
    }

    void CSVImportSettings_Load(object sender, EventArgs e)
    {
      LoadPreviewItems();
      FillComboboxItems();
    }

    /// <summary>
    /// Built fresh on every read from the checked boxes, in the order tab, semicolon, comma, space,
    /// then every character typed in the Other box. With nothing checked the array is empty.
    /// </summary>
    public char[] Delimiters
    {
      get
      {
        string delims = "";
        if (cbDelimTab.Checked) delims += "\t";
        if (cbDelimSemicolon.Checked) delims += ";";
        if (cbDelimComma.Checked) delims += ",";
        if (cbDelimSpace.Checked) delims += " ";
        if (cbDelimOther.Checked && txtOtherDelims.Text.Length > 0) delims += txtOtherDelims.Text;
        return delims.ToCharArray();
      }
    }

    private void cbDelimOther_CheckedChanged(object sender, EventArgs e)
    {
      if (cbDelimOther.Checked)
        txtOtherDelims.Focus();
    }


    /// <summary>
    /// Rebuilds the whole preview grid from Lines, so Lines must be set and non-empty before the
    /// form loads. The column count comes from the first line only.
    /// </summary>
    private void LoadPreviewItems()
    {
      comboList.Clear();
      // Paired with the EndUpdate call after the new table is added.
      NativeMethods.BeginUpdate(panel1.Handle);
      // The old preview table goes with its combo boxes and labels.
      foreach (Control old in panel1.Controls.Cast<Control>().ToArray())
        old.Dispose();
      panel1.Controls.Clear();
      TableLayoutPanel tl = new TableLayoutPanel();
      tl.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
      tl.AutoScroll = true;
      tl.Dock = DockStyle.Fill;
      // Caps the preview at ten lines, e.g. 250 lines give 10 rows, 3 lines give 3.
      int count = Lines.Length > 10 ? 10 : Lines.Length;
      // Throws if Lines is null or empty. An empty Delimiters array makes Split break on white
      // space.
      string[] columns = Lines[0].Split(Delimiters);
      tl.ColumnCount = columns.Length;
      tl.RowCount = count + 1;
      bool isFirst = true;
      for (int i = 0; i < count; i++)
      {
        string[] fields = Lines[i].Split(Delimiters);
        for (int j = 0; j < columns.Length; j++)
        {
          if (i == 0)
          {
            // Tag holds the column index, which becomes the key in selectedColumns.
            ComboBox cb = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Tag = j };
            cb.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
            comboList.Add(cb);
            tl.Controls.Add(cb, j, i);
          }
          // When the first row holds names, its cells are skipped, and later rows are placed at
          // their own index so they start under the combo row.
          if (isFirst && ExcludeFirstRow)
            continue;

          // Short lines leave cells empty; extra fields past the first line's count are dropped.
          if (j < fields.Length)
          {
            Label lbl = new Label() { Text = fields[j], TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            tl.Controls.Add(lbl, j, i + (ExcludeFirstRow ? 0 : 1));
          }

        }

        if (isFirst)
          isFirst = false;
      }
      panel1.Controls.Add(tl);

      NativeMethods.EndUpdate(panel1.Handle);
      panel1.Invalidate(true);

    }

    /// <summary>
    /// Maps or unmaps a column: the empty item removes the mapping, any other item sets it.
    /// </summary>
    void cb_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox)
      {

        string item = (sender as ComboBox).SelectedItem.ToString();
        int key = (int)(sender as ComboBox).Tag;

        // Only a combo that already has a mapping contains the empty item, so picking it unmaps
        // that column.
        if (item == string.Empty)
          selectedColumns.Remove(key);
        else
        {
          if (selectedColumns.ContainsKey(key))
            selectedColumns[key] = item;
          else
            selectedColumns.Add(key, item);

        }
        // Refilling removes the new pick from the other drop-downs and offers a freed name again.
        FillComboboxItems();
      }
    }

    /// <summary>
    /// Refills every combo so a target field chosen in one column is not offered in the others. The
    /// handler is detached while selecting so setting SelectedIndex does not recurse into
    /// cb_SelectedIndexChanged.
    /// </summary>
    private void FillComboboxItems()
    {
      foreach (var combo in comboList)
      {
        // Each list is rebuilt as: the empty item, then the current mapping, then the names still
        // unmapped. With Columns A, B, C and column 0 mapped to B, combo 0 shows "", B, A, C with
        // B selected, and combo 1 shows A, C with nothing selected.
        combo.Items.Clear();
        int k = (int)combo.Tag;
        if (selectedColumns.ContainsKey(k))
          combo.Items.Add(string.Empty);
        if (selectedColumns.ContainsKey(k))
        {
          combo.Items.Add(selectedColumns[k]);
          int indexOfItem = combo.Items.IndexOf(selectedColumns[k]);
          if (indexOfItem > -1)
          {
            combo.SelectedIndexChanged -= new EventHandler(cb_SelectedIndexChanged);
            combo.SelectedIndex = indexOfItem;
            combo.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
          }
        }
        // Except keeps Columns order and leaves out every name mapped in any column.
        combo.Items.AddRange(Columns.Except(selectedColumns.Values).ToArray());
      }
      // Finish is enabled only when every target field is mapped to exactly one column.
      btnFinish.Enabled = Columns.Count() == selectedColumns.Count;
    }

    public string[] Columns
    {
      get { return columnNames; }
      set { columnNames = value; }
    }

    public string[] Lines
    {
      // Only this form reads the lines. Callers can set them but not get them back.
      private get { return lines; }
      set { lines = value; }
    }

    /// <summary>
    /// Returns the form's own dictionary, so later changes in the form show through this reference.
    /// </summary>
    public Dictionary<int, string> SelectedColumns
    {
      get
      {
        return selectedColumns;
      }
    }

    /// <summary>
    /// Read from the check box on each access, and also used by LoadPreviewItems to decide where
    /// labels go.
    /// </summary>
    public bool ExcludeFirstRow
    {
      get
      {
        return cbExcludeFirstRow.Checked;
      }

    }

    public bool EmptyTable
    {
      get
      {
        return cbEmptyTable.Checked;
      }
    }

    /// <summary>
    /// Changing delimiters changes the column split, so earlier mappings are dropped before the
    /// grid is rebuilt.
    /// </summary>
    private void cbDelimTab_CheckedChanged(object sender, EventArgs e)
    {
      // Also runs when the Other text changes, because that box's TextChanged uses this handler.
      selectedColumns.Clear();
      LoadPreviewItems();
      FillComboboxItems();
    }

    /// <summary>
    /// Mappings are kept here, because the column count comes from the first line's split and does
    /// not depend on this box.
    /// </summary>
    private void cbExcludeFirstRow_CheckedChanged(object sender, EventArgs e)
    {
      LoadPreviewItems();
      FillComboboxItems();
    }
  }


}
