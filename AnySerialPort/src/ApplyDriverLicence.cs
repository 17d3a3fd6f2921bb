/*
 * Gets an activation key for a customer id from the driver's licence manager. The key is bound to
 * the disk serial number, copied to the clipboard and spread over five boxes. A product key goes
 * into five more boxes, typed or pasted as a dashed key. Register joins both five-part keys with
 * dashes and passes them to the driver. The Driver property must be set before either button is
 * clicked, because both handlers use it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AnySerialPort
{
    /// <summary>
    /// Driver licence registration form
    /// </summary>
    public class ApplyDriverLicence : System.Windows.Forms.Form
    {
        /// <summary>
        /// The five activation boxes are found by the names "txtActKey1" to "txtActKey5" through
        /// Controls.Find. Renaming one breaks every loop that fills or reads them. The search must
        /// include nested controls because these boxes sit inside groupBox1.
        /// </summary>
        private TextBox txtActKey5;
        private TextBox txtActKey4;
        private TextBox txtActKey3;
        private TextBox txtActKey2;
        private TextBox txtActKey1;
        private Label label2;
        private TextBox txtCID;
        /// <summary>
        /// The product key boxes are found the same way by the names "txtProKey1" to "txtProKey5",
        /// but they sit directly on the form.
        /// </summary>
        private TextBox txtProKey5;
        private TextBox txtProKey4;
        private TextBox txtProKey3;
        private TextBox txtProKey2;
        private TextBox txtProKey1;
        private Button btnRegister;
        /// <summary>
        /// Stays null until a caller assigns the Driver property.
        /// </summary>
        private Driver m_Driver = null;
        private Button btnGenActKey;
        private GroupBox groupBox1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtActKey5 = new System.Windows.Forms.TextBox();
            this.txtActKey4 = new System.Windows.Forms.TextBox();
            this.txtActKey3 = new System.Windows.Forms.TextBox();
            this.txtActKey2 = new System.Windows.Forms.TextBox();
            this.txtActKey1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtCID = new System.Windows.Forms.TextBox();
            this.txtProKey5 = new System.Windows.Forms.TextBox();
            this.txtProKey4 = new System.Windows.Forms.TextBox();
            this.txtProKey3 = new System.Windows.Forms.TextBox();
            this.txtProKey2 = new System.Windows.Forms.TextBox();
            this.txtProKey1 = new System.Windows.Forms.TextBox();
            this.btnRegister = new System.Windows.Forms.Button();
            this.btnGenActKey = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtActKey5
            // 
            this.txtActKey5.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtActKey5.Location = new System.Drawing.Point(256, 56);
            this.txtActKey5.Name = "txtActKey5";
            this.txtActKey5.Size = new System.Drawing.Size(55, 21);
            this.txtActKey5.TabIndex = 35;
            this.txtActKey5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtActKey_KeyDown);
            // 
            // txtActKey4
            // 
            this.txtActKey4.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtActKey4.Location = new System.Drawing.Point(195, 56);
            this.txtActKey4.Name = "txtActKey4";
            this.txtActKey4.Size = new System.Drawing.Size(55, 21);
            this.txtActKey4.TabIndex = 34;
            this.txtActKey4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtActKey_KeyDown);
            // 
            // txtActKey3
            // 
            this.txtActKey3.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtActKey3.Location = new System.Drawing.Point(134, 56);
            this.txtActKey3.Name = "txtActKey3";
            this.txtActKey3.Size = new System.Drawing.Size(55, 21);
            this.txtActKey3.TabIndex = 33;
            this.txtActKey3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtActKey_KeyDown);
            // 
            // txtActKey2
            // 
            this.txtActKey2.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtActKey2.Location = new System.Drawing.Point(73, 56);
            this.txtActKey2.Name = "txtActKey2";
            this.txtActKey2.Size = new System.Drawing.Size(55, 21);
            this.txtActKey2.TabIndex = 32;
            this.txtActKey2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtActKey_KeyDown);
            // 
            // txtActKey1
            // 
            this.txtActKey1.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtActKey1.Location = new System.Drawing.Point(12, 56);
            this.txtActKey1.Name = "txtActKey1";
            this.txtActKey1.Size = new System.Drawing.Size(55, 21);
            this.txtActKey1.TabIndex = 31;
            this.txtActKey1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtActKey_KeyDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 13);
            this.label2.TabIndex = 38;
            this.label2.Text = "Customer ID";
            // 
            // txtCID
            // 
            this.txtCID.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtCID.Location = new System.Drawing.Point(73, 20);
            this.txtCID.Name = "txtCID";
            this.txtCID.Size = new System.Drawing.Size(55, 21);
            this.txtCID.TabIndex = 37;
            // 
            // txtProKey5
            // 
            this.txtProKey5.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtProKey5.Location = new System.Drawing.Point(268, 123);
            this.txtProKey5.Name = "txtProKey5";
            this.txtProKey5.Size = new System.Drawing.Size(55, 21);
            this.txtProKey5.TabIndex = 44;
            this.txtProKey5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtProKey_KeyDown);
            // 
            // txtProKey4
            // 
            this.txtProKey4.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtProKey4.Location = new System.Drawing.Point(207, 123);
            this.txtProKey4.Name = "txtProKey4";
            this.txtProKey4.Size = new System.Drawing.Size(55, 21);
            this.txtProKey4.TabIndex = 43;
            this.txtProKey4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtProKey_KeyDown);
            // 
            // txtProKey3
            // 
            this.txtProKey3.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtProKey3.Location = new System.Drawing.Point(146, 123);
            this.txtProKey3.Name = "txtProKey3";
            this.txtProKey3.Size = new System.Drawing.Size(55, 21);
            this.txtProKey3.TabIndex = 42;
            this.txtProKey3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtProKey_KeyDown);
            // 
            // txtProKey2
            // 
            this.txtProKey2.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtProKey2.Location = new System.Drawing.Point(85, 123);
            this.txtProKey2.Name = "txtProKey2";
            this.txtProKey2.Size = new System.Drawing.Size(55, 21);
            this.txtProKey2.TabIndex = 41;
            this.txtProKey2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtProKey_KeyDown);
            // 
            // txtProKey1
            // 
            this.txtProKey1.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtProKey1.Location = new System.Drawing.Point(24, 123);
            this.txtProKey1.Name = "txtProKey1";
            this.txtProKey1.Size = new System.Drawing.Size(55, 21);
            this.txtProKey1.TabIndex = 40;
            this.txtProKey1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtProKey_KeyDown);
            // 
            // btnRegister
            // 
            this.btnRegister.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRegister.Location = new System.Drawing.Point(329, 123);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(97, 23);
            this.btnRegister.TabIndex = 39;
            this.btnRegister.Text = "Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // btnGenActKey
            // 
            this.btnGenActKey.Location = new System.Drawing.Point(317, 56);
            this.btnGenActKey.Name = "btnGenActKey";
            this.btnGenActKey.Size = new System.Drawing.Size(97, 23);
            this.btnGenActKey.TabIndex = 36;
            this.btnGenActKey.Text = "Activation Key";
            this.btnGenActKey.UseVisualStyleBackColor = true;
            this.btnGenActKey.Click += new System.EventHandler(this.btnGenActKey_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnGenActKey);
            this.groupBox1.Controls.Add(this.txtActKey1);
            this.groupBox1.Controls.Add(this.txtActKey2);
            this.groupBox1.Controls.Add(this.txtActKey3);
            this.groupBox1.Controls.Add(this.txtActKey4);
            this.groupBox1.Controls.Add(this.txtActKey5);
            this.groupBox1.Controls.Add(this.txtCID);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(424, 95);
            this.groupBox1.TabIndex = 45;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Activation Key";
            // 
            // ApplyDriverLicence
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(448, 156);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.txtProKey5);
            this.Controls.Add(this.txtProKey4);
            this.Controls.Add(this.txtProKey3);
            this.Controls.Add(this.txtProKey2);
            this.Controls.Add(this.txtProKey1);
            this.Controls.Add(this.btnRegister);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplyDriverLicence";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register Driver";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public ApplyDriverLicence()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void btnGenActKey_Click(object sender, EventArgs e)
        {
            int iCID = 0;
            // A failed parse leaves 0, so empty, non-numeric, negative or overflowing input all
            // reach the message below.
            Int32.TryParse(this.txtCID.Text, out iCID);
            if(iCID > 0)
            {
                // Driver must be set before this button is used.
                this.Driver.LicenseManager.GenerateActivationKey(Licensing.SysInfoType.DiskSerialNumber, iCID, this.Driver.DriverID);
                // The whole dashed key is copied, so it can be pasted back into the activation
                // boxes with Ctrl+V.
                Clipboard.SetText(this.Driver.LicenseManager.ActivationKey, TextDataFormat.Text);
                // A key with fewer than five dash-separated groups throws when the boxes are
                // filled.
                string[] keys = this.Driver.LicenseManager.ActivationKey.Split('-');
                // Box i gets group i-1, so groups after the fifth are dropped.
                for (int i = 1; i <= 5; i++)
                    this.Controls.Find("txtActKey" + i.ToString(),true)[0].Text = keys[i-1];
            }
            else
            {
                MessageBox.Show("Please enter customer id");
            }
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            // The boxes are read back rather than the generated key, so any edits the user made
            // are what gets registered.
            List<string> actkeys = new List<string>();
            for (int i = 1; i <= 5; i++)
                actkeys.Add(this.Controls.Find("txtActKey" + i.ToString(), true)[0].Text);

            List<string> prokeys = new List<string>();
            for (int i = 1; i <= 5; i++)
                prokeys.Add(this.Controls.Find("txtProKey" + i.ToString(), true)[0].Text);

            // Five groups are joined in box order, so "a","b","c","d","e" become "a-b-c-d-e".
            // Empty boxes still add their dash.
            string actKey = string.Join("-", actkeys.ToArray());
            string proKey = string.Join("-", prokeys.ToArray());
            // Five 7-character groups joined by four dashes give 5*7+4 = 39. Whether or not this
            // branch runs, the button's DialogResult closes the dialog as OK.
            if ( actKey.Length == proKey.Length && actKey.Length == 39)
            {
                Driver.ApplyDriverLicence(actKey, proKey);
            }
        }

        /// <summary>
        /// Driver the licence is registered for
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Driver Driver
        {
            get { return m_Driver; }
            set { m_Driver = value; }
        }

        /// <summary>
        /// Ctrl+V in any activation box spreads a dashed key over all five boxes.
        /// </summary>
        private void txtActKey_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key as handled stops the default paste into the single focused box. This
            // happens even when the clipboard holds no text.
            if (e.Control && e.KeyCode == Keys.V)
            {
                if (Clipboard.ContainsText(TextDataFormat.Text))
                { 
                    string key = Clipboard.GetText(TextDataFormat.Text);
                    string[] keys = key.Split('-');
                    // Only a five-part key fills the boxes, and anything else is ignored.
                    if (keys.Length == 5)
                    {
                        for (int i = 1; i <= 5; i++)
                            this.Controls.Find("txtActKey" + i.ToString(), true)[0].Text = keys[ i - 1];
                    }
                    // The clipboard is emptied even when the text was rejected, so a repeated
                    // paste finds nothing.
                    Clipboard.Clear();
                }
                e.Handled = true;
            }
        }

        private void txtProKey_KeyDown(object sender, KeyEventArgs e)
        {
            // This mirrors the activation key handler for the product key boxes. Only a paste that
            // splits into exactly five parts fills them.
            if (e.Control && e.KeyCode == Keys.V)
            {
                if (Clipboard.ContainsText(TextDataFormat.Text))
                {
                    string key = Clipboard.GetText(TextDataFormat.Text);
                    string[] keys = key.Split('-');
                    if (keys.Length == 5)
                    {
                        for (int i = 1; i <= 5; i++)
                            this.Controls.Find("txtProKey" + i.ToString(), true)[0].Text = keys[i - 1];
                    }
                    Clipboard.Clear();
                }
                e.Handled = true;
            }
        }
    }
}
