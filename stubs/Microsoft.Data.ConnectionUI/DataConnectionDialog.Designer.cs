// Stand-in for Microsoft's Windows-only Data Connection Dialog (Microsoft.Data.ConnectionUI):
// the form's layout.

using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    partial class DataConnectionDialog
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblSource;
        private ComboBox cbSource;
        private Label lblProvider;
        private ComboBox cbProvider;
        private Label lblConnectionString;
        private TextBox tbConnectionString;
        private Button btnOk;
        private Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblSource = new Label();
            this.cbSource = new ComboBox();
            this.lblProvider = new Label();
            this.cbProvider = new ComboBox();
            this.lblConnectionString = new Label();
            this.tbConnectionString = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblSource
            // 
            this.lblSource.AutoSize = true;
            this.lblSource.Location = new System.Drawing.Point(12, 15);
            this.lblSource.Name = "lblSource";
            this.lblSource.Text = "Data &source:";
            // 
            // cbSource
            // 
            this.cbSource.DisplayMember = "Name";
            this.cbSource.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSource.Location = new System.Drawing.Point(120, 12);
            this.cbSource.Name = "cbSource";
            this.cbSource.Size = new System.Drawing.Size(300, 21);
            this.cbSource.TabIndex = 0;
            this.cbSource.SelectedIndexChanged += new System.EventHandler(this.cbSource_SelectedIndexChanged);
            // 
            // lblProvider
            // 
            this.lblProvider.AutoSize = true;
            this.lblProvider.Location = new System.Drawing.Point(12, 45);
            this.lblProvider.Name = "lblProvider";
            this.lblProvider.Text = "Data &provider:";
            // 
            // cbProvider
            // 
            this.cbProvider.DisplayMember = "Name";
            this.cbProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbProvider.Location = new System.Drawing.Point(120, 42);
            this.cbProvider.Name = "cbProvider";
            this.cbProvider.Size = new System.Drawing.Size(300, 21);
            this.cbProvider.TabIndex = 1;
            this.cbProvider.SelectedIndexChanged += new System.EventHandler(this.cbProvider_SelectedIndexChanged);
            // 
            // lblConnectionString
            // 
            this.lblConnectionString.AutoSize = true;
            this.lblConnectionString.Location = new System.Drawing.Point(12, 75);
            this.lblConnectionString.Name = "lblConnectionString";
            this.lblConnectionString.Text = "&Connection string:";
            // 
            // tbConnectionString
            // 
            this.tbConnectionString.Location = new System.Drawing.Point(120, 72);
            this.tbConnectionString.Name = "tbConnectionString";
            this.tbConnectionString.Size = new System.Drawing.Size(300, 20);
            this.tbConnectionString.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(264, 108);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(345, 108);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // DataConnectionDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(434, 143);
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.cbSource);
            this.Controls.Add(this.lblProvider);
            this.Controls.Add(this.cbProvider);
            this.Controls.Add(this.lblConnectionString);
            this.Controls.Add(this.tbConnectionString);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataConnectionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Database connection";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
