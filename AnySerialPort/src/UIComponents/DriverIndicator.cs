/*
 * Shows one driver as a row with a picture and its description. The picture switches between two
 * slots of the parent IndicatorPanel's image list when the driver raises Started or Stopped.
 * Setting Driver moves the event subscriptions from the old driver to the new one, and Dispose
 * clears Driver so the driver keeps no handlers into a disposed control. Clicks and mouse moves on
 * the picture and label are raised again as this control's own events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AnySerialPort.UIComponents
{
    /// <summary>
    /// One row of the <see cref="IndicatorPanel"/>: an image from the panel's image list and the
    /// driver's description. The image shows whether the driver runs.
    /// </summary>
    internal class DriverIndicator : UserControl
    {
        /// <summary>
        /// Indexes into the panel's image list: 0 shows a stopped driver, 1 a running one.
        /// </summary>
        internal const int StoppedImage = 0;
        private const int RunningImage = 1;

        private PictureBox picture;
        private Label label;
        private Driver driver;

        public DriverIndicator()
        {
            InitializeComponent();
        }

        public Driver Driver
        {
            get { return driver; }
            set
            {
                // Unhook the old driver first, so it no longer changes this row's image once
                // another driver is set.
                if (driver != null)
                {
                    driver.Started -= new EventHandler<EventArgs>(driver_Started);
                    driver.Stopped -= new EventHandler<EventArgs>(driver_Stopped);
                }
                driver = value;
                if (driver != null)
                {
                    ShowDescription();
                    driver.Started += new EventHandler<EventArgs>(driver_Started);
                    driver.Stopped += new EventHandler<EventArgs>(driver_Stopped);
                }
            }
        }

        /// <summary>
        /// Needs a driver to be set, because driver.Description is read without a null check.
        /// </summary>
        public void ShowDescription()
        {
            label.Text = driver.Description;
        }

        /// <summary>
        /// Shows the image at <paramref name="index"/> of the parent panel's image list.
        /// </summary>
        public void SetImage(int index)
        {
            IndicatorPanel panel = Parent as IndicatorPanel;
            // Does nothing outside an IndicatorPanel, without an image list, or when the index is
            // past the last image; with a one-image list, index 1 leaves the old picture.
            if (panel != null && panel.ImageList != null && index < panel.ImageList.Images.Count)
                picture.Image = panel.ImageList.Images[index];
        }

        private void driver_Started(object sender, EventArgs e)
        {
            SetImageSafe(RunningImage);
        }

        private void driver_Stopped(object sender, EventArgs e)
        {
            SetImageSafe(StoppedImage);
        }

        // Started and Stopped may come from the script thread.
        private void SetImageSafe(int index)
        {
            // BeginInvoke queues SetImage on the UI thread and returns without waiting.
            if (InvokeRequired)
                BeginInvoke(new Action<int>(SetImage), index);
            else
                SetImage(index);
        }

        // The panel hooks only the indicator's own events, so the children pass theirs on.
        private void child_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void child_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        private void child_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Going through the setter unhooks Started and Stopped from the driver.
            if (disposing)
                Driver = null;
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.picture = new PictureBox();
            this.label = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
            this.SuspendLayout();
            // 
            // picture
            // 
            this.picture.Dock = DockStyle.Left;
            this.picture.Name = "picture";
            this.picture.Size = new Size(36, 38);
            this.picture.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picture.Click += new EventHandler(this.child_Click);
            this.picture.MouseEnter += new EventHandler(this.child_MouseEnter);
            this.picture.MouseLeave += new EventHandler(this.child_MouseLeave);
            // 
            // label
            // 
            this.label.AutoEllipsis = true;
            this.label.Dock = DockStyle.Fill;
            this.label.Name = "label";
            this.label.TextAlign = ContentAlignment.MiddleLeft;
            this.label.Click += new EventHandler(this.child_Click);
            this.label.MouseEnter += new EventHandler(this.child_MouseEnter);
            this.label.MouseLeave += new EventHandler(this.child_MouseLeave);
            // 
            // DriverIndicator
            // 
            this.Controls.Add(this.label);
            this.Controls.Add(this.picture);
            this.Name = "DriverIndicator";
            this.Size = new Size(200, 40);
            ((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
