/*
 * Shows a serial port's settings on an options page and writes them back to a Driver. SetDriver
 * stores the driver and copies its port name, baud rate, data bits, parity, stop bits, handshake
 * and DTR/RTS flags into the page. IsChanged compares the page with the driver, and Save writes
 * every value back and logs one notice. Port name, baud rate, data bits and the two signal flags
 * are plain properties tied to their controls by data bindings, while parity, stop bits and flow
 * control live in the combo boxes' selections. The controls must exist before they are bound, and
 * SetDriver must run before IsChanged or Save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using AnySerialPort.Localization;

namespace AnySerialPort.Common.Controls.OptionsUI
{

    /// <summary>
    /// Serial-Port設定<see cref="UserControl"/>
    /// </summary>
    [ToolboxItem(false)]
    public class SerialPortSettings : UserControl, IOptionsUI
    {
        /// <summary>
        /// 設定を行うドライバを取得
        /// </summary>
        private Driver driver;

        /// <summary>
        /// Created in InitializeComponent. The parity, stop-bit and flow-control combo boxes hold
        /// those settings themselves, while the port, rate, data-bit and signal controls feed
        /// auto-properties through data bindings.
        /// </summary>
        private ComboBox cbPortNames;
        private Label label6;
        private ComboBox cbFlowControl;
        private ComboBox cbStopBits;
        private ComboBox cbParity;
        private Label label5;
        private Label label4;
        private Label label3;
        private ComboBox cbDataBits;
        private Label label2;
        private ComboBox cbBaudRate;
        private Label label1;
        private GroupBox groupBox1;
        private CheckBox enableDtrSignal;
        private CheckBox enableRtsSignal;

        private IContainer components = null;

        /// <summary>
        /// <c>SerialPortSettings</c>オブジェクトのインスタンスを初期化します
        /// </summary>
        public SerialPortSettings()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since it fills and binds the combo boxes and check
            // boxes created there; run first, those fields would still be null.
            this.InitializeControls();
        }

        #region IWindowControl メンバ

        /// <summary>
        /// 表示するコントロールを取得
        /// </summary>
        public Control Owner
        {
            // The page itself is what the options window places in its panel.
            get { return this; }
        }

        /// <summary>
        /// 表示する項目名を取得
        /// </summary>
        public string Title
        {
            // The options window uses this text as the tree node label when the page is
            // registered.
            get { return _T("ID_PORTSETTINGS"); }
        }

        #endregion

        #region IOptionsUI メンバ

        /// <summary>
        /// 設定を保存
        /// </summary>
        public void Save()
        {
            // Each value is written to the driver, and then one log entry records the change. The
            // options window calls this only when IsChanged is true.
            this.driver.PortName = this.PortName;
            this.driver.BaudRate = this.BaudRate;
            this.driver.DataBits = this.DataBits;
            this.driver.Parity = this.Parity;
            this.driver.StopBits = this.StopBits;
            this.driver.FlowControl = this.FlowControl;
            this.driver.DtrEnable = this.DtrEnable;
            this.driver.RtsEnable = this.RtsEnable;
            driver.Logger.Write(_T("PORT_SETTINGS_CHANGED"), Log.LogLevel.Notice);
        }

        /// <summary>
        /// ドライバを設定
        /// </summary>
        /// <param name="driver"></param>
        public void SetDriver(Driver driver)
        {
            // The driver is stored before the values are copied, so IsChanged and Save have a
            // driver to compare with and write to. Copying the values makes the page start out
            // showing the driver's current settings.
            this.driver = driver;
            // Setting Parity, StopBits and FlowControl here moves the combo selections; a StopBits
            // value the list lacks, such as None, leaves the previous selection in place.
            this.PortName = driver.PortName;
            this.BaudRate = driver.BaudRate;
            this.DataBits = driver.DataBits;
            this.Parity = driver.Parity;
            this.StopBits = driver.StopBits;
            this.FlowControl = driver.FlowControl;
            this.DtrEnable = driver.DtrEnable;
            this.RtsEnable = driver.RtsEnable;
        }

        /// <summary>
        /// 項目が変更されたかどうかを取得
        /// </summary>
        public bool IsChanged
        {
            get
            {
                // Reports true as soon as any one of the eight values differs from the driver.
                // SetDriver must have run first.
                return !(this.PortName == this.driver.PortName
                    && this.BaudRate == this.driver.BaudRate
                    && this.DataBits == this.driver.DataBits
                    && this.Parity == this.driver.Parity
                    && this.StopBits == this.driver.StopBits
                    && this.FlowControl == this.driver.FlowControl
                    && this.DtrEnable == this.driver.DtrEnable
                    && this.RtsEnable == this.driver.RtsEnable);
            }
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Looks up a localized string by key; used for the page title and the log message.
        /// </summary>
        private string _T(string name)
        {
            return Locale.GetString(name);
        }

        private void InitializeControls()
        {
            // The list is filled once, from the ports present when the page is built, so a port
            // added later appears only on a newly created page.
            this.cbPortNames.Items.Clear();
            // Distinct lists a port name only once, even if the system reports it more than once.
            this.cbPortNames.Items.AddRange(SerialPort.GetPortNames().Distinct().ToArray());
            this.cbPortNames.DataBindings.Add("Text", this, "PortName");
            // The int BaudRate is shown as its decimal text, such as 9600, which matches an item
            // in the list, and the chosen text is parsed back into the int.
            this.cbBaudRate.DataBindings.Add("Text", this, "BaudRate");
            // Shows every rate without scrolling. The list holds 18 rates, so all 18 are visible,
            // where the designer allowed 15.
            this.cbBaudRate.MaxDropDownItems = this.cbBaudRate.Items.Count;
            // DataBits works like BaudRate: an int shown and parsed as text, with the list
            // offering 4 to 8.
            this.cbDataBits.DataBindings.Add("Text", this, "DataBits");
            // Parity is not bound. Its getter and setter act on the list selection itself, so a
            // change is visible to IsChanged at once, without waiting for the binding to copy it.
            this.cbParity.Items.Clear();
            // The designer items are replaced by the enum names, so the Parity getter can parse
            // the selected text straight back with Enum.Parse.
            this.cbParity.Items.AddRange(Enum.GetNames(typeof(Parity)));
            // Checked is a bool, so these two bindings need no text conversion, unlike the Text
            // bindings to the int properties.
            this.enableDtrSignal.DataBindings.Add("Checked", this, "DtrEnable");
            this.enableRtsSignal.DataBindings.Add("Checked", this, "RtsEnable");
        }

        #endregion

        #region プロパティ
        /// <summary>
        /// ポート名を取得/設定
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// ボーレートを取得/設定
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// データ ビット数を取得/設定
        /// </summary>
        public int DataBits { get; set; }

        /// <summary>
        /// パリティを取得/設定
        /// </summary>
        public Parity Parity
        {
            // Reads the selected item's text; for example "Mark" parses to Parity.Mark. With no
            // selection the text is empty and Enum.Parse throws ArgumentException.
            get { return (Parity)Enum.Parse(typeof(Parity), this.cbParity.Text); }
            set
            {
                // FindString matches the first item that begins with the text, ignoring case. When
                // nothing matches, the current selection stays.
                int index = this.cbParity.FindString(value.ToString());
                if(index >= 0) this.cbParity.SelectedIndex = index;
            }
        }

        /// <summary>
        /// ストップ ビット数を取得/設定
        /// </summary>
        public StopBits StopBits
        {
            get
            {
                // The indexes follow the item order "1", "1,5", "2" set in InitializeComponent.
                // The getter, the setter and that list must be kept in the same order. With no
                // selection, the getter reads as One.
                switch (this.cbStopBits.SelectedIndex)
                {
                    case 0:
                        return StopBits.One;
                    // Index 1 is the "1,5" item, meaning one and a half stop bits.
                    case 1:
                        return StopBits.OnePointFive;
                    case 2:
                        return StopBits.Two;
                    default:
                        return StopBits.One;
                }
            }
            set
            {
                // Values not listed here leave the current selection unchanged.
                switch (value)
                {
                    case StopBits.One:
                        this.cbStopBits.SelectedIndex = 0;
                        break;
                    case StopBits.OnePointFive:
                        this.cbStopBits.SelectedIndex = 1;
                        break;
                    case StopBits.Two:
                        this.cbStopBits.SelectedIndex = 2;
                    break;
                }
            }
        }

        /// <summary>
        /// ハンドシェイク プロトコルを取得/設定
        /// </summary>
        public Handshake FlowControl
        {
            get
            {
                // The indexes follow the items "None", "Xon / Xoff", "Hardware", "Hardware - Xon /
                // Xoff". "Hardware" means RequestToSend. With no selection, the getter reads as
                // None.
                switch (this.cbFlowControl.SelectedIndex)
                {
                    case 0:
                        return Handshake.None;
                    case 1:
                        return Handshake.XOnXOff;
                    case 2:
                        return Handshake.RequestToSend;
                    case 3:
                        return Handshake.RequestToSendXOnXOff;
                    default:
                        return Handshake.None;
                }
            }
            set
            {
                // Each of the four Handshake members maps to the index the getter reads back, so a
                // value set here round-trips; for example RequestToSend selects index 2,
                // "Hardware", which the getter returns as RequestToSend.
                switch (value)
                {
                    case Handshake.None:
                        this.cbFlowControl.SelectedIndex = 0;
                        break;
                    case Handshake.XOnXOff:
                        this.cbFlowControl.SelectedIndex = 1;
                        break;
                    case Handshake.RequestToSend:
                        this.cbFlowControl.SelectedIndex = 2;
                        break;
                    case Handshake.RequestToSendXOnXOff:
                        this.cbFlowControl.SelectedIndex = 3;
                        break;
                }
            }
        }
        
        /// <summary>
        /// データ端末レディ(DTR)信号を有効にするかどうかを示す値を取得/設定
        /// </summary>
        public bool DtrEnable { get; set; }

        /// <summary>
        /// 送信要求 (RTS) 信号を有効にするかどうかを示す値を取得/設定
        /// </summary>
        public bool RtsEnable { get; set; }
        #endregion

        /// <summary>
        /// With disposing true, the components container is released before the base class disposes
        /// the page and its child controls.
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
        /// Builds and places the controls. The item lists set here fix the index order that the
        /// StopBits and FlowControl getters and setters rely on, and the baud-rate count used for
        /// MaxDropDownItems. SuspendLayout and ResumeLayout batch the layout work while the
        /// controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbPortNames = new ComboBox();
            this.label6 = new Label();
            this.cbFlowControl = new ComboBox();
            this.cbStopBits = new ComboBox();
            this.cbParity = new ComboBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.cbDataBits = new ComboBox();
            this.label2 = new Label();
            this.cbBaudRate = new ComboBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.enableRtsSignal = new CheckBox();
            this.enableDtrSignal = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbPortNames
            // 
            this.cbPortNames.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPortNames.FormattingEnabled = true;
            this.cbPortNames.Location = new Point(125, 19);
            this.cbPortNames.Name = "cbPortNames";
            this.cbPortNames.Size = new Size(121, 21);
            this.cbPortNames.TabIndex = 13;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(13, 22);
            this.label6.Name = "label6";
            this.label6.Size = new Size(57, 13);
            this.label6.TabIndex = 23;
            this.label6.Text = "Port Name";
            // 
            // cbFlowControl
            // 
            this.cbFlowControl.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFlowControl.FormattingEnabled = true;
            this.cbFlowControl.Items.AddRange(new object[] {
            "None",
            "Xon / Xoff",
            "Hardware",
            "Hardware - Xon / Xoff"});
            this.cbFlowControl.Location = new Point(125, 204);
            this.cbFlowControl.Name = "cbFlowControl";
            this.cbFlowControl.Size = new Size(121, 21);
            this.cbFlowControl.TabIndex = 22;
            // 
            // cbStopBits
            // 
            this.cbStopBits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbStopBits.FormattingEnabled = true;
            this.cbStopBits.Items.AddRange(new object[] {
            "1",
            "1,5",
            "2"});
            this.cbStopBits.Location = new Point(125, 167);
            this.cbStopBits.Name = "cbStopBits";
            this.cbStopBits.Size = new Size(121, 21);
            this.cbStopBits.TabIndex = 19;
            // 
            // cbParity
            // 
            this.cbParity.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbParity.FormattingEnabled = true;
            this.cbParity.Items.AddRange(new object[] {
            "Even",
            "Odd",
            "None",
            "Mark",
            "Space"});
            this.cbParity.Location = new Point(125, 130);
            this.cbParity.Name = "cbParity";
            this.cbParity.Size = new Size(121, 21);
            this.cbParity.TabIndex = 17;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(13, 207);
            this.label5.Name = "label5";
            this.label5.Size = new Size(64, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "Flow control";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(13, 170);
            this.label4.Name = "label4";
            this.label4.Size = new Size(48, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Stop bits";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(13, 133);
            this.label3.Name = "label3";
            this.label3.Size = new Size(33, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Parity";
            // 
            // cbDataBits
            // 
            this.cbDataBits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbDataBits.FormattingEnabled = true;
            this.cbDataBits.Items.AddRange(new object[] {
            "4",
            "5",
            "6",
            "7",
            "8"});
            this.cbDataBits.Location = new Point(125, 93);
            this.cbDataBits.Name = "cbDataBits";
            this.cbDataBits.Size = new Size(121, 21);
            this.cbDataBits.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(13, 96);
            this.label2.Name = "label2";
            this.label2.Size = new Size(49, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Data bits";
            // 
            // cbBaudRate
            // 
            this.cbBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbBaudRate.FormattingEnabled = true;
            this.cbBaudRate.Items.AddRange(new object[] {
            "75",
            "110",
            "134",
            "150",
            "300",
            "600",
            "1200",
            "1800",
            "2400",
            "4800",
            "7200",
            "9600",
            "14400",
            "19200",
            "38400",
            "57600",
            "115200",
            "128000"});
            this.cbBaudRate.Location = new Point(125, 56);
            this.cbBaudRate.MaxDropDownItems = 15;
            this.cbBaudRate.Name = "cbBaudRate";
            this.cbBaudRate.Size = new Size(121, 21);
            this.cbBaudRate.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 59);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Bits per second";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.enableRtsSignal);
            this.groupBox1.Controls.Add(this.enableDtrSignal);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbPortNames);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cbBaudRate);
            this.groupBox1.Controls.Add(this.cbFlowControl);
            this.groupBox1.Controls.Add(this.cbDataBits);
            this.groupBox1.Controls.Add(this.cbStopBits);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cbParity);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(400, 297);
            this.groupBox1.TabIndex = 24;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Port Settings";
            // 
            // enableRtsSignal
            // 
            this.enableRtsSignal.AutoSize = true;
            this.enableRtsSignal.Location = new Point(16, 265);
            this.enableRtsSignal.Name = "enableRtsSignal";
            this.enableRtsSignal.Size = new Size(203, 17);
            this.enableRtsSignal.TabIndex = 25;
            this.enableRtsSignal.Text = "Enable Request to Send (RTS) signal";
            this.enableRtsSignal.UseVisualStyleBackColor = true;
            // 
            // enableDtrSignal
            // 
            this.enableDtrSignal.AutoSize = true;
            this.enableDtrSignal.Location = new Point(16, 241);
            this.enableDtrSignal.Name = "enableDtrSignal";
            this.enableDtrSignal.Size = new Size(224, 17);
            this.enableDtrSignal.TabIndex = 24;
            this.enableDtrSignal.Text = "Enable Data Terminal Ready (DTR) signal";
            this.enableDtrSignal.UseVisualStyleBackColor = true;
            // 
            // SerialPortSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "SerialPortSettings";
            this.Size = new Size(400, 300);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
