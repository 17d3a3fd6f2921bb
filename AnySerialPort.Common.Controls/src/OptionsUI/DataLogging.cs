/*
 * Options page for a driver's data logging. SetDriver copies the receiver title, sender title and
 * maximum history lines into the text boxes, and Save writes them back to that same driver. The
 * line count is parsed on every edit into maxLine and checked against 100 to 2000, with an
 * ErrorProvider mark on bad input. SetDriver must come before Save, since Save writes to the
 * driver it was given.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using AnySerialPort.Localization;
#endregion

namespace AnySerialPort.Common.Controls.OptionsUI
{
    [ToolboxItem(false)]
    public class DataLogging : UserControl, IOptionsUI
    {
        public DataLogging()
        {
            InitializeComponent();
        }

        #region OptionsUI member
        public Control Owner 
        {
            get {
                return this;
            }
        }

        public string Title
        {
            get {
                return _T ("ID_DATALOGGING");
            }
        }

        /// <summary>
        /// Reports whether the last parsed line count is within range, not whether anything was
        /// edited.
        /// </summary>
        public bool IsChanged  
        {
            
            get {
                return isValidMaxLine;
            }
        }
        #endregion
        
        #region UnchangedProperty
        Driver driver;
        /// <summary>
        /// Filled only by txtMaxDataLines_TextChanged; a failed parse leaves it at 0.
        /// </summary>
        int maxLine;
        #endregion
        
        #region Public method

        /// <summary>
        /// Setting txtMaxDataLines.Text raises TextChanged when the text differs, and that is what
        /// fills maxLine for a later Save.
        /// </summary>
        public void SetDriver(Driver driver)
        {
            this.driver = driver;

            txtRecvTitle.Text = driver.ReceiverTitle;
            txtSendTitle.Text = driver.SenderTitle;
            txtMaxDataLines.Text = driver.MaxDataHistoryLine.ToString ();
        }

        /// <summary>
        /// maxLine is written as last parsed; its range is only reported through IsChanged.
        /// </summary>
        public void Save()
        {
            driver.ReceiverTitle = txtRecvTitle.Text;
            driver.SenderTitle = txtSendTitle.Text;
            driver.MaxDataHistoryLine = maxLine;
        }
        #endregion

        #region Event handler
        #region UI-builder
		private Label label1;
		private Label label2;
		private TextBox txtRecvTitle;
		private TextBox txtSendTitle;
		private Label label3;
		private TextBox txtMaxDataLines;
		private ErrorProvider errorProvider;
		private System.ComponentModel.IContainer components = null;

			protected override void Dispose(bool disposing)
			{
					if (disposing && (components != null)) {
							components.Dispose();
					}
					base.Dispose(disposing);
			}
		
			private void InitializeComponent()
			{
					this.components = new System.ComponentModel.Container();
					this.label1 = new System.Windows.Forms.Label();
					this.label2 = new System.Windows.Forms.Label();
					this.txtRecvTitle = new System.Windows.Forms.TextBox();
					this.txtSendTitle = new System.Windows.Forms.TextBox();
					this.label3 = new System.Windows.Forms.Label();
					this.txtMaxDataLines = new System.Windows.Forms.TextBox();
					this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
					((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
					this.SuspendLayout();
					// 
					// label1
					// 
					this.label1.AutoSize = true;
					this.label1.Location = new System.Drawing.Point(-3, 7);
					this.label1.Name = "label1";
					this.label1.Size = new System.Drawing.Size(73, 13);
					this.label1.TabIndex = 0;
					this.label1.Text = "Receiver Title";
					// 
					// label2
					// 
					this.label2.AutoSize = true;
					this.label2.Location = new System.Drawing.Point(-3, 38);
					this.label2.Name = "label2";
					this.label2.Size = new System.Drawing.Size(64, 13);
					this.label2.TabIndex = 1;
					this.label2.Text = "Sender Title";
					// 
					// txtRecvTitle
					// 
					this.txtRecvTitle.Location = new System.Drawing.Point(76, 4);
					this.txtRecvTitle.Name = "txtRecvTitle";
					this.txtRecvTitle.Size = new System.Drawing.Size(100, 20);
					this.txtRecvTitle.TabIndex = 2;
					// 
					// txtSendTitle
					// 
					this.txtSendTitle.Location = new System.Drawing.Point(76, 35);
					this.txtSendTitle.Name = "txtSendTitle";
					this.txtSendTitle.Size = new System.Drawing.Size(100, 20);
					this.txtSendTitle.TabIndex = 3;
					// 
					// label3
					// 
					this.label3.AutoSize = true;
					this.label3.Location = new System.Drawing.Point(-3, 69);
					this.label3.Name = "label3";
					this.label3.Size = new System.Drawing.Size(76, 13);
					this.label3.TabIndex = 4;
					this.label3.Text = "Max Data Line";
					// 
					// txtMaxDataLines
					// 
					this.txtMaxDataLines.Location = new System.Drawing.Point(76, 66);
					this.txtMaxDataLines.Name = "txtMaxDataLines";
					this.txtMaxDataLines.Size = new System.Drawing.Size(50, 20);
					this.txtMaxDataLines.TabIndex = 5;
					this.txtMaxDataLines.TextChanged += new System.EventHandler(this.txtMaxDataLines_TextChanged);
					// 
					// errorProvider
					// 
					this.errorProvider.ContainerControl = this;
					// 
					// DataHistory
					// 
					this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
					this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
					this.Controls.Add(this.txtMaxDataLines);
					this.Controls.Add(this.label3);
					this.Controls.Add(this.txtSendTitle);
					this.Controls.Add(this.txtRecvTitle);
					this.Controls.Add(this.label2);
					this.Controls.Add(this.label1);
					this.Name = "DataHistory";
					this.Size = new System.Drawing.Size(400, 300);
					((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
					this.ResumeLayout(false);
					this.PerformLayout();

			}
		#endregion
				
		#region Privates
			/// <summary>
			/// Inclusive bounds: 100 and 2000 both pass, 99 and 2001 do not.
			/// </summary>
			private bool isValidMaxLine {
				get { return maxLine >= 100 && maxLine <= 2000; }
			}
			
			/// <summary>
			/// Example: "abc" fails TryParse and shows the integer error, "50" parses but shows the
			/// range error, and "500" clears the mark.
			/// </summary>
			private void txtMaxDataLines_TextChanged(object sender, EventArgs e)
			{
					if (!int.TryParse (txtMaxDataLines.Text, out maxLine))
							errorProvider.SetError(txtMaxDataLines, _T ("ERR_VALUE_MUST_BE_INTEGER"));
					else if (!isValidMaxLine)
							errorProvider.SetError(txtMaxDataLines, string.Format (_T ("ERR_VALUE_MUST_BE_BETWEEN"), 100, 2000));
					else
							errorProvider.Clear ();
			}
			
			private string _T (string name)
			{
					return Locale.GetString (name);
			}
			
		#endregion
		#endregion
	}
}
