/*
 * Shows one DriverIndicator row for each loaded Driver, stacks the rows vertically, and tracks
 * which row is selected. Drivers arrive through AddDriver, called directly or with a file path,
 * including files dropped onto the panel. AddDriver skips a file that is already shown and
 * renumbers a clashing DriverID before it creates the indicator. Adding a child hooks its click
 * and hover handlers, raises DriverAdded and calls Invalidate, whose override lays out every child
 * again. A click, or setting ActiveDriver, moves the selection colours and then raises
 * IndicatorSelected followed by ActiveDriverChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AnySerialPort.UIComponents
{
    internal class IndicatorPanel : Panel,IDriverManager
    {
        /// <summary>
        /// Height in pixels of each row; together with IndicatorMargin it sets the vertical step
        /// that RefreshIndicators uses.
        /// </summary>
        private const int IndicatorHeight = 40;
        
        /// <summary>
        /// Gap in pixels at the left and right edges and between rows; for example the third row
        /// (index 2) starts at 2*(40+4)+4 = 92.
        /// </summary>
        private const int IndicatorMargin = 4;

        private ImageList imageList;
        /// <summary>
        /// Row currently drawn in selection colours; null when nothing is selected, and cleared
        /// when that row is removed.
        /// </summary>
        private DriverIndicator selectedIndicator;

        public event EventHandler IndicatorSelected;

        private System.ComponentModel.IContainer components = null;

        public IndicatorPanel()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndicatorPanel));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "netshell29.ico");
            this.imageList.Images.SetKeyName(1, "netshell30.ico");
            this.imageList.Images.SetKeyName(2, "netshell31.ico");
            this.imageList.Images.SetKeyName(3, "netshell32.ico");
            this.imageList.Images.SetKeyName(4, "netshell33.ico");
            this.imageList.Images.SetKeyName(5, "netshell34.ico");
            this.AllowDrop = true;
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.IndicatorPanel_DragEnter);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.IndicatorPanel_DragDrop);
            this.Resize += new System.EventHandler(this.IndicatorPanel_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Each child's slot comes from its index in Controls, so index 0 is at the top: left 4,
        /// top i*44+4, width is the panel width minus 8, height 40. The cast relies on
        /// OnControlAdded accepting only DriverIndicator children.
        /// </summary>
        private void RefreshIndicators()
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                Control control = Controls[i];
                control.Location = new Point(
                    IndicatorMargin, 
                    (i * (IndicatorHeight + IndicatorMargin)) + IndicatorMargin);
                control.Size = new Size(Width - (2 * IndicatorMargin), IndicatorHeight);
                (control as DriverIndicator).BorderStyle = BorderStyle.FixedSingle;
            }
        }

        /// <summary>
        /// Layout is redone on every invalidation, so adding, removing and resizing all rearrange
        /// the rows just by calling Invalidate.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            RefreshIndicators();
            base.OnInvalidated(e);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Any other child type throws here, which is what keeps the DriverIndicator casts in
            // this class valid.
            if (!(e.Control is DriverIndicator))
            {
                throw new ArgumentException("Control type must be DriverIndicator");
            }
            else
            {
				e.Control.Parent = this;
                // These handlers make clicks select a row and hovering highlight it.
                e.Control.Click += new EventHandler(indicator_Click);
                e.Control.MouseEnter += new EventHandler(indicator_MouseEnter);
                e.Control.MouseLeave += new EventHandler(indicator_MouseLeave);
                // DriverAdded fires before the base handling and before the rows are laid out
                // again.
                OnDriverAdded(new DriverEventArgs(((DriverIndicator)e.Control).Driver));
                base.OnControlAdded(e);
                Invalidate();
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            if (e.Control != null)
            {
                // Removal with new delegate instances still detaches the handlers, because
                // delegates compare by target and method.
                e.Control.Click -= new EventHandler(indicator_Click);
                e.Control.MouseEnter -= new EventHandler(indicator_MouseEnter);
                e.Control.MouseLeave -= new EventHandler(indicator_MouseLeave);
                // Forgets a removed selected row, so SelectedIndicator and ActiveDriver never
                // return a detached control.
                if (e.Control == selectedIndicator)
                    selectedIndicator = null;
            }
            base.OnControlRemoved(e);
            Invalidate();
        }

        private void IndicatorPanel_Resize(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// The previous row gets the panel colours back and the sender becomes selected. Clicking
        /// the row that is already selected still raises both events.
        /// </summary>
        private void indicator_Click(object sender, EventArgs e)
        {
            if (selectedIndicator != null)
                UnSelectIndicator(selectedIndicator);
            selectedIndicator = (DriverIndicator)sender;
            SelectIndicator(selectedIndicator);
            OnIndicatorSelected();
            OnActiveDriverChanged(new DriverEventArgs(selectedIndicator.Driver));
        }

        /// <summary>
        /// Only unselected rows are lightened on hover; MouseLeave restores the panel colours, but
        /// only on rows that are not selected.
        /// </summary>
        private void indicator_MouseEnter(object sender, EventArgs e)
        {
            DriverIndicator indicator = (DriverIndicator)sender;
            if (selectedIndicator != indicator)
                HighlightIndicator(indicator);
        }

        private void indicator_MouseLeave(object sender, EventArgs e)
        {
            DriverIndicator indicator = (DriverIndicator)sender;
            if (indicator != selectedIndicator)
                UnSelectIndicator(indicator);
        }

        private void HighlightIndicator(Control c)
        {
            c.BackColor = SystemColors.ButtonHighlight;
        }

        private void SelectIndicator(Control c)
        {
            c.BackColor = SystemColors.Highlight;
            c.ForeColor = Color.White;
        }

        private void UnSelectIndicator(Control c)
        {
            // An unselected row takes the panel's own BackColor and ForeColor.
            c.BackColor = BackColor;
            c.ForeColor = ForeColor;
        }

        public DriverIndicator SelectedIndicator
        {
            get { return selectedIndicator; }
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }

        /// <summary>
        /// Reads the last character as a hex digit and tries up to 16 candidates, adding one each
        /// time and wrapping f to 0. It returns the first candidate that no row uses, as lowercase
        /// hex, or null if every candidate is taken. Example: "ab3" tries "ab4", "ab5" and so on up
        /// to "ab2", and "ab3" comes last. A last character that is not a hex digit makes Convert
        /// throw, and an empty ID fails on the index.
        /// </summary>
        private string GetNearestDriverId(string driverId)
        {
            char c = driverId[driverId.Length - 1];
            int v = Convert.ToInt32(c.ToString(), 16);
            for (int i = 0; i <= 15; i++)
            {
                if (v == 15)
                    v = 0;
                else
                    v++;
                string newDriverId = driverId.Substring(0, driverId.Length - 1) + v.ToString("x");
                bool conflict = false;
                foreach (DriverIndicator indicator in this.Controls)
                {
                    if (indicator.Driver.DriverID == newDriverId)
                    {
                        conflict = true;
                        break;
                    }
                }
                if (!conflict)
                    return newDriverId;
            }
            return null;
        }

        private void IndicatorPanel_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the copy effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        private void IndicatorPanel_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Each path goes through AddDriver(string), so one unreadable file shows a message
                // and the remaining files are still tried.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string file in files)
                {
                    AddDriver(file);
                }
            }
        }

        public event EventHandler<DriverEventArgs> DriverAdded;
        public event EventHandler<DriverEventArgs> ActiveDriverChanged;

        /// <summary>
        /// Null is ignored. If a row already has the same FileName, nothing is added. On a DriverID
        /// clash the driver takes the nearest free ID and is saved; if no ID is free it is dropped.
        /// </summary>
        public void AddDriver(Driver driver)
        {
            if (driver != null)
            {
                string newDriverId;
                foreach (DriverIndicator indicator in this.Controls)
                {
                    if (indicator.Driver.FileName.Equals(driver.FileName))
                        return;
                    if (driver.DriverID.Equals(indicator.Driver.DriverID))
                    {
                        newDriverId = GetNearestDriverId(driver.DriverID);
                        if (newDriverId == null)
                            return;
                        driver.DriverID = newDriverId;
                        driver.Save();
                    }
                        
                }

                DriverIndicator di = new DriverIndicator();
                di.Driver = driver;
                di.Parent = this;

                // A running driver keeps the indicator's default image; only a stopped one gets
                // StoppedImage.
                if (!driver.IsRunning)
                    di.SetImage(DriverIndicator.StoppedImage);
                    

                this.Controls.Add(di);
            }
        }

        /// <summary>
        /// Any exception from loading or adding is shown in a message box rather than thrown. The
        /// result is null if loading failed. Otherwise it is the loaded driver, even when AddDriver
        /// skipped it or failed afterwards.
        /// </summary>
        public Driver AddDriver(string fileName)
        {
            Driver d = null;
            try
            {
                d = Driver.LoadFromFile(fileName);
                AddDriver(d);
            }
            catch (Exception)
            {
                MessageBox.Show("Error on opening file : " + fileName, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return d;
        }

        public Driver ActiveDriver
        {
            get 
            {
                if (selectedIndicator != null)
                    return selectedIndicator.Driver;
                else
                    return null;
            }
            set 
            {
                // As with a click, the previous indicator loses the selection colours. An
                // unknown driver leaves everything as it was.
                for (int i = 0; i < Controls.Count; i++)
                {
                    DriverIndicator indicator = (DriverIndicator)Controls[i];
                    // The driver is compared with ==. The first match goes through the same path
                    // as a click, so both events fire.
                    if (indicator.Driver == value)
                    {
                        indicator_Click(indicator, EventArgs.Empty);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new array in display order on every read.
        /// </summary>
        public Driver[] Drivers
        {
            get 
            {
                List<Driver> drivers = new List<Driver>();
                for (int i = 0; i < Controls.Count; i++)
                {
                    DriverIndicator indicator = (DriverIndicator)Controls[i];
                    drivers.Add(indicator.Driver);
                }
                return drivers.ToArray();
            }
        }

        /// <summary>
        /// The delegate is copied to a local so that an unsubscribe between the null check and the
        /// call cannot leave a null to invoke.
        /// </summary>
        private void OnIndicatorSelected()
        {
            EventHandler handler = IndicatorSelected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnDriverAdded(DriverEventArgs e)
        {
            EventHandler<DriverEventArgs> handler = DriverAdded;
            if (handler != null)
                handler(this, e);
        }

        private void OnActiveDriverChanged(DriverEventArgs e)
        {
            EventHandler<DriverEventArgs> handler = ActiveDriverChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
