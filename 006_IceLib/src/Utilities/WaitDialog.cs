using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Ice.Lib.Utilities
{
    /// <summary>
    /// Wait dialog that can be used to wait on other actions when those actions take longer
    /// than <see cref="DoAction(int,Action{WaitDialog.QueryCancel})"/> specifies.
    /// </summary>
    public class WaitDialog : Form
    {
        /// <summary>
        /// This is null only with the designer constructor; then the timer never closes the dialog
        /// and the cancel button is hidden.
        /// </summary>
        private readonly EventWaitHandle waitHandle;
        private Label lblWaiting;
        private Button cmdCancel;
        private System.Windows.Forms.Timer checkDoneTimer;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Creates an instance of <see cref="WaitDialog"/>.
        /// </summary>
        /// <param name="waitHandle">
        /// Indicates that the action this dialog is waiting on is complete.
        /// </param>
        public WaitDialog(EventWaitHandle waitHandle)
            : this()
        {
            this.waitHandle = waitHandle;
            this.lblWaiting.Text = UtilitiesResources.WaitingMessage;
            this.cmdCancel.Text = UtilitiesResources.Cancel;

            this.ResizeBasedOnText();
        }

        /// <summary>
        /// Creates an instance of <see cref="WaitDialog"/>.
        /// This constructor is only used to support the designer.
        /// </summary>
        protected WaitDialog()
        {
            this.InitializeComponent();
        }

        #region Helper functions for callers

        /// <summary>
        /// Does the specified action, but if the action takes longer than
        /// the specified milliseconds before dialog, then shows the wait dialog.
        /// </summary>
        /// <param name="millisecondsBeforeDialog">
        /// The milliseconds before dialog.
        /// </param>
        /// <param name="action">
        /// The action to perform.
        /// </param>
        /// <returns>
        /// True if the process completed normally or if the dialog wasn't shown.
        /// False if the process was canceled.
        /// </returns>
        public static bool DoAction(
            int millisecondsBeforeDialog,
            Action<QueryCancel> action)
        {
            return DoAction(millisecondsBeforeDialog, action, CreateWaitDialogByDefault);
        }

        /// <summary>
        /// Does the specified action, but if the action takes longer than
        /// the specified milliseconds before dialog, then shows the wait dialog.
        /// </summary>
        /// <param name="millisecondsBeforeDialog">
        /// The milliseconds before dialog.
        /// </param>
        /// <param name="action">
        /// The action to perform.
        /// </param>
        /// <param name="dialogCreator">Method that creates the wait dialog.</param>
        /// <returns>
        /// True if the process completed normally or if the dialog wasn't shown.
        /// False if the process was canceled.
        /// </returns>
        public static bool DoAction(
            int millisecondsBeforeDialog,
            Action<QueryCancel> action,
            CreateWaitDialog dialogCreator)
        {
            // One handle signals both completion and cancellation. A ManualResetEvent stays set,
            // so the timer, the action's cancel query and this method all see the same signal.
            ManualResetEvent waitHandle = new ManualResetEvent(false);
            Exception exception = null;

            ThreadPool.QueueUserWorkItem(
                delegate
                    {
                        try
                        {
                            // The action polls this without blocking. It turns true once the user
                            // cancels, because the cancel path sets the handle.
                            action(() => waitHandle.WaitOne(0, false));
                        }
                        catch (Exception exp)
                        {
                            // Captured rather than left unhandled, since an unhandled exception on
                            // a thread-pool thread ends the process. It is rethrown on the calling
                            // thread.
                            exception = exp;
                        }
                        finally
                        {
                            // The handle is set even when the action throws, or neither this
                            // method's wait nor the dialog's timer would ever finish.
                            waitHandle.Set();
                        }
                    });

            // With 500 ms, an action that ends in 200 ms returns here and no dialog is shown. -1
            // waits without limit; other negative values throw ArgumentOutOfRangeException.
            if (waitHandle.WaitOne(millisecondsBeforeDialog, false))
            {
                // normal completion, don't show dialog
                if (exception != null)
                {
                    throw new TargetInvocationException(exception);
                }

                return true;
            }

            using (Form waitDialog = dialogCreator(waitHandle))
            {
                if (waitDialog.ShowDialog() == DialogResult.Cancel)
                {
                    // canceled dialog
                    waitHandle.Set();
                    // Returns without waiting for the action, which keeps running until it checks
                    // its cancel query. Anything it throws after this is not reported.
                    return false;
                }
            }

            // The timer closed the dialog, so the action has finished and any exception was stored
            // before the handle was set.
            if (exception != null)
            {
                // exception while processing
                throw new TargetInvocationException(exception);
            }

            return true;
        }

        /// <summary>
        /// Method that creates a wait dialog.
        /// </summary>
        /// <param name="waitHandle">Indicates that the processing is done and the dialog can be closed</param>
        /// <returns>A dialog where the user can wait for processing to finish</returns>
        public delegate Form CreateWaitDialog(EventWaitHandle waitHandle);

        /// <summary>
        /// Determines whether the query should be canceled.
        /// </summary>
        /// <returns>True if the wait dialog is canceled, false otherwise.</returns>
        public delegate bool QueryCancel();
        #endregion

        #region Helper functions for implementer

        /// <summary>
        /// Updates the text displayed on the wait dialog.
        /// </summary>
        /// <param name="text">The text to display.</param>
        public void UpdateText(string text)
        {
            // Like any control property, this must be set on the thread that owns the dialog, not
            // from the action's pool thread.
            this.lblWaiting.Text = text;
            this.ResizeBasedOnText();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Runs every 500 ms, so the dialog can stay up to that long after the action ends. Setting
        /// DialogResult closes the modal form.
        /// </summary>
        private void checkDoneTimer_Tick(object sender, EventArgs e)
        {
            if (this.waitHandle != null && this.waitHandle.WaitOne(0, false))
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Width only grows and is at least 300; a 400-pixel label at Left 12 gives 424. The
        /// label's top margin is reused as the gap above the button and at the bottom.
        /// </summary>
        private void ResizeBasedOnText()
        {
            // auto-resize if the text when wider
            this.Width = Math.Max(this.Width, Math.Max((this.lblWaiting.Width + (this.lblWaiting.Left * 2)), 300));

            if (this.waitHandle != null)
            {
                // resize buttons to fit below
                this.cmdCancel.Location = new Point(
                    (this.Width - this.cmdCancel.Width) / 2,
                    this.lblWaiting.Bottom + this.lblWaiting.Top);

                this.Height = this.cmdCancel.Bottom + this.lblWaiting.Top;
            }
            else
            {
                this.cmdCancel.Visible = false;

                // no cancel button, adjust to fit
                this.Height = this.lblWaiting.Bottom + this.lblWaiting.Top;
            }
        }

        private static Form CreateWaitDialogByDefault(EventWaitHandle waitHandle)
        {
            return new WaitDialog(waitHandle);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitDialog));
            this.lblWaiting = new System.Windows.Forms.Label();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.checkDoneTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblWaiting
            // 
            resources.ApplyResources(this.lblWaiting, "lblWaiting");
            this.lblWaiting.Name = "lblWaiting";
            // 
            // cmdCancel
            // 
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // checkDoneTimer
            // 
            this.checkDoneTimer.Enabled = true;
            this.checkDoneTimer.Interval = 500;
            this.checkDoneTimer.Tick += new System.EventHandler(this.checkDoneTimer_Tick);
            // 
            // WaitDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.lblWaiting);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WaitDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
