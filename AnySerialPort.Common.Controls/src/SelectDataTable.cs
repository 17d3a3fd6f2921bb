/*
 * A fixed-size dialog that lists table names and reports the one the user picked. The caller sets
 * Tables before showing it and reads SelectedTable after it closes with OK. The OK and Cancel
 * buttons set the dialog result, and their captions come from the localized text provider.
 */
using System;
using System.Windows.Forms;

namespace AnySerialPort.Common.Controls
{
  /// <summary>
  /// Step 2 of the import wizard: the user picks which of the driver's lookup tables the file is
  /// imported into. The first table is selected when Tables is set.
  /// </summary>
  public class SelectDataTable : Form
  {
    private Label label1;
    private ListBox lbTables;
    private HorizontalLine horizontalLine1;
    private Button btnOK;
    private Button btnCancel;
    private AnySerialPort.Localization.LocalizedTextProvider localizedTextProvider1;
    private System.ComponentModel.IContainer components = null;

    public SelectDataTable()
    {
      InitializeComponent();
    }

    public string[] Tables
    {
      set
      {
        lbTables.Items.Clear();
        lbTables.Items.AddRange(value);
        if (lbTables.Items.Count > 0)
          lbTables.SelectedIndex = 0;
      }
    }

    public string SelectedTable
    {
      // Null when the list is empty, because the Tables setter then selects nothing.
      get { return (string)lbTables.SelectedItem; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.label1 = new System.Windows.Forms.Label();
      this.lbTables = new System.Windows.Forms.ListBox();
      this.horizontalLine1 = new HorizontalLine();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.localizedTextProvider1 = new AnySerialPort.Localization.LocalizedTextProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(10, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(190, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Select the table to import the file into:";
      // 
      // lbTables
      // 
      this.lbTables.FormattingEnabled = true;
      this.lbTables.Location = new System.Drawing.Point(13, 32);
      this.lbTables.Name = "lbTables";
      this.lbTables.Size = new System.Drawing.Size(265, 134);
      this.lbTables.TabIndex = 1;
      // 
      // horizontalLine1
      // 
      this.horizontalLine1.Location = new System.Drawing.Point(13, 176);
      this.horizontalLine1.Name = "horizontalLine1";
      this.horizontalLine1.Size = new System.Drawing.Size(265, 2);
      this.horizontalLine1.TabIndex = 2;
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.localizedTextProvider1.SetLocalizedText(this.btnOK, "ID_OK");
      this.btnOK.Location = new System.Drawing.Point(122, 187);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 3;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.localizedTextProvider1.SetLocalizedText(this.btnCancel, "ID_CANCEL");
      this.btnCancel.Location = new System.Drawing.Point(203, 187);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // SelectDataTable
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(290, 220);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.horizontalLine1);
      this.Controls.Add(this.lbTables);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectDataTable";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "File Import Wizard - Step 2 of 3";
      ((System.ComponentModel.ISupportInitialize)(this.localizedTextProvider1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
