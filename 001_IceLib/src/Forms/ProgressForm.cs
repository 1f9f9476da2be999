using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Ice.Lib.Utilities;

namespace Ice.Lib.Forms
{
    /// <summary>
    /// A simple wait form that will change the appearance of the cursor to the <see cref="System.Windows.Forms.Cursors.WaitCursor"/> and
    /// also provide a progress bar.
    /// </summary>
    /// <remarks>
    /// This form is designed to appear without user interaction and exits when its <see cref="ProgressForm.Close"/> method is called.
    /// </remarks>
    public class ProgressForm : Form
    {
        /// <summary>
        /// Define a getProgress method to be used by the form to get the latest progress object to display.
        /// </summary>
        private readonly Func<ProgressInformation> getProgress;
        private delegate void CloseDelegate(Exception exception);
        private delegate DialogResult ShowMessageBoxDelegate(string message);

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressForm"/> class.
        /// </summary>
        /// <param name="imagePath">Path to use for the image. If blank no image will be displayed.</param>
        /// <param name="getProgress">Method to use to get progress items from.</param>
        public ProgressForm(string imagePath, Func<ProgressInformation> getProgress)
        {
            this.getProgress = getProgress;
            InitializeComponent();
            if (!string.IsNullOrEmpty(imagePath))
            {
                if (!File.Exists(imagePath))
                {
                    // If the path is not found as given, it is tried relative to the working path.
                    // If that also fails, the designer's default image stays.
                    imagePath = Path.Combine(Program.WorkingPath, imagePath);
                }
                if (File.Exists(imagePath))
                {
                    // Image.FromStream needs its stream for the image's lifetime, so the bytes are
                    // copied into memory rather than keeping the file open.
                    var ms = new MemoryStream(File.ReadAllBytes(imagePath));
                    picBackground.Image = Image.FromStream(ms);
                }
            }
        }
        /// <summary>
        /// The format is expected to take the formatted byte count as {0}.
        /// </summary>
        private readonly string byteProgressText = Properties.Resources.ByteProgress;

        public void Close(Exception exception)
        {
            // The Invoke / <delegate> pattern is taken from http://msdn.microsoft.com/library/ms171728.aspx
            if (this.InvokeRequired)
            {
                // Requeues this call on the UI thread without blocking the caller. There
                // InvokeRequired is false and the rest runs.
                this.BeginInvoke(new CloseDelegate(Close), new object[] { exception });
                return;
            }
            if (exception != null)
            {
                // The message box is modal, so the form stays open until the user dismisses the
                // error.
                RtlAwareMessageBox.Show(exception.Message, Properties.Resources.UpdateError);
            }
            base.Close();
        }

        private void timerProgress_Tick(object sender, EventArgs e)
        {
            // The timer polls this every 250 ms. A null result leaves the previous display
            // unchanged.
            var progressInfo = getProgress.Invoke();
            if (progressInfo != null)
            {
                lblStatus.Text = progressInfo.Text;
                // A Maximum of -1 means the total is unknown, so a running byte count replaces the
                // bar.
                if (progressInfo.Maximum == -1)
                {
                    if (!lblProgress.Visible)
                    {
                        lblProgress.Visible = true;
                        pbProgress.Visible = false;
                    }
                    // The position gets group separators, for example 1234567 becomes "1,234,567"
                    // under an English culture.
                    lblProgress.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, byteProgressText, progressInfo.Position.ToString("N0", System.Globalization.CultureInfo.CurrentCulture));
                }
                else
                {
                    if (!pbProgress.Visible)
                    {
                        lblProgress.Visible = false;
                        pbProgress.Visible = true;
                    }
                    if (pbProgress.Maximum != progressInfo.Maximum)
                    {
                        // Reset value to zero before increasing maximum. This
                        // prevents an "out of bounds" exception.
                        pbProgress.Value = 0;
                        pbProgress.Maximum = progressInfo.Maximum;
                    }
                    // Position must lie between 0 and Maximum, or the setter throws from the timer
                    // tick. A negative Maximum other than -1 already throws above.
                    pbProgress.Value = progressInfo.Position;
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.picBackground = new System.Windows.Forms.PictureBox();
            this.timerProgress = new System.Windows.Forms.Timer(this.components);
            this.lblProgress = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picBackground)).BeginInit();
            this.SuspendLayout();
            // 
            // pbProgress
            // 
            resources.ApplyResources(this.pbProgress, "pbProgress");
            this.pbProgress.Maximum = 20;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Step = 1;
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // picBackground
            // 
            this.picBackground.BackColor = System.Drawing.Color.White;
            this.picBackground.Image = global::Ice.Lib.Properties.Resources.Brironix_Logo;
            resources.ApplyResources(this.picBackground, "picBackground");
            this.picBackground.Name = "picBackground";
            this.picBackground.TabStop = false;
            // 
            // timerProgress
            // 
            this.timerProgress.Enabled = true;
            this.timerProgress.Interval = 250;
            this.timerProgress.Tick += new System.EventHandler(this.timerProgress_Tick);
            // 
            // lblProgress
            // 
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.lblProgress.Name = "lblProgress";
            // 
            // ProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.picBackground);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblStatus);
            this.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            ((System.ComponentModel.ISupportInitialize)(this.picBackground)).EndInit();
            this.ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.PictureBox picBackground;
        private System.Windows.Forms.Timer timerProgress;
        private System.Windows.Forms.Label lblProgress;
    }
}
