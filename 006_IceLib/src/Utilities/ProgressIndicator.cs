/*
 * Shows a current-action caption with an optional progress readout below it, either as a progress
 * bar or as a formatted number. A Maximum of zero or more selects the bar, and a negative Maximum
 * selects the numeric text label. The property setters store values in private fields and then
 * call the Update helpers. These helpers switch which readout is visible, refresh the label texts
 * and, when AutoSize is on, resize the control from the measured label and bar heights.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

namespace Ice.Lib.Utilities
{
    public class ProgressIndicator : System.Windows.Forms.UserControl
    {
        public ProgressIndicator()
        {
            // AutoSize is set before the child controls exist, so later Text and ShowProgress
            // changes resize the control through UpdateSize.
            this.AutoSize = true;
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to 0, which selects the bar readout. A negative value switches to the numeric
        /// label.
        /// </summary>
        private int maximum;
        private bool showProgress = true;
        private string textProgressFormat = "{0}";
        private int value;

        [Browsable(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public int Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                this.maximum = value;
                // A negative value is only kept in the field, because ProgressBar.Maximum rejects
                // negatives.
                if (value >= 0)
                {
                    this.prgProgress.Maximum = value;
                }
                this.UpdateProgressVisibility();
            }
        }

        public bool ShowProgress
        {
            get
            {
                return this.showProgress;
            }
            set
            {
                // Visibility and size are only recomputed when the value actually changes.
                if (this.showProgress != value)
                {
                    this.showProgress = value;
                    this.UpdateProgressVisibility();
                    this.UpdateSize();
                }
            }
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this.UpdateText();
            }
        }

        public string TextProgressFormat
        {
            get
            {
                return this.textProgressFormat;
            }
            set
            {
                this.textProgressFormat = value;
                this.UpdateProgressText();
            }
        }

        public int Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
                // In bar mode the value goes to the ProgressBar, which throws if it falls outside
                // its Minimum..Maximum range. In label mode only the text is refreshed.
                if (this.maximum >= 0)
                {
                    this.prgProgress.Value = value;
                }
                else
                {
                    this.UpdateProgressText();
                }
            }
        }

        /// <summary>
        /// Height is the caption plus whichever readout is active, or just the caption when
        /// progress is hidden. With a 17-pixel caption and the 23-pixel bar, the result is 40.
        /// GrowAndShrink returns that value as is, while other modes never go below the current
        /// Height.
        /// </summary>
        private int CalculateDesiredHeight()
        {
            if (this.showProgress)
            {
                int contentHeight;
                if (this.maximum >= 0)
                {
                    contentHeight = this.lblCurrentAction.Height + this.prgProgress.Height;
                }
                else
                {
                    contentHeight = this.lblCurrentAction.Height + this.lblProgress.Height;
                }
                if (this.AutoSizeMode == System.Windows.Forms.AutoSizeMode.GrowAndShrink)
                {
                    return contentHeight;
                }
                return Math.Max(contentHeight, this.Height);
            }
            if (this.AutoSizeMode == System.Windows.Forms.AutoSizeMode.GrowAndShrink)
            {
                return this.lblCurrentAction.Height;
            }
            return Math.Max(this.Height, this.lblCurrentAction.Height);
        }

        private int CalculateDesiredWidth()
        {
            // Width follows the caption label only, and outside GrowAndShrink it never shrinks
            // below the current Width.
            if (this.AutoSizeMode == System.Windows.Forms.AutoSizeMode.GrowAndShrink)
            {
                return this.lblCurrentAction.Width;
            }
            return Math.Max(this.Width, this.lblCurrentAction.Width);
        }

        private void UpdateProgressText()
        {
            // The value is formatted with N0 before being inserted. For example, format "{0}
            // items" with value 12345 gives "12,345 items" under an en-US culture.
            this.lblProgress.Text = string.Format(CultureInfo.CurrentCulture, this.TextProgressFormat, this.Value.ToString("N0", CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Only one readout is shown at a time: the bar when Maximum &gt;= 0, the label when it is
        /// negative, and neither when ShowProgress is false.
        /// </summary>
        private void UpdateProgressVisibility()
        {
            if (this.showProgress)
            {
                if (this.maximum >= 0)
                {
                    this.lblProgress.Visible = false;
                    this.prgProgress.Visible = true;
                    return;
                }
                this.prgProgress.Visible = false;
                this.lblProgress.Visible = true;
                return;
            }
            this.lblProgress.Visible = false;
            this.prgProgress.Visible = false;
        }

        private void UpdateSize()
        {
            if (this.AutoSize)
            {
                this.Size = new System.Drawing.Size(this.CalculateDesiredWidth(), this.CalculateDesiredHeight());
            }
        }

        private void UpdateText()
        {
            // The control's own Text is mirrored into the caption label, and the control is then
            // resized to fit.
            this.lblCurrentAction.Text = this.Text;
            this.UpdateSize();
        }

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ProgressBar prgProgress;
        private System.Windows.Forms.Label lblCurrentAction;

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label lblProgress;
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.prgProgress = new System.Windows.Forms.ProgressBar();
            this.lblCurrentAction = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // prgProgress
            // 
            this.prgProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.prgProgress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.prgProgress.Location = new System.Drawing.Point(0, 20);
            this.prgProgress.Name = "prgProgress";
            this.prgProgress.Size = new System.Drawing.Size(463, 23);
            this.prgProgress.TabIndex = 4;
            this.prgProgress.Visible = false;

            // 
            // lblCurrentAction
            // 
            this.lblCurrentAction.AutoSize = true;
            this.lblCurrentAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.lblCurrentAction.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblCurrentAction.Location = new System.Drawing.Point(0, 0);
            this.lblCurrentAction.Name = "lblCurrentAction";
            this.lblCurrentAction.Size = new System.Drawing.Size(0, 17);
            this.lblCurrentAction.TabIndex = 3;

            // 
            // lblProgress
            // 
            this.lblProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.lblProgress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblProgress.Location = new System.Drawing.Point(0, -3);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(463, 23);
            this.lblProgress.TabIndex = 5;
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.lblProgress.Visible = false;

            // 
            // ProgressIndicator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.prgProgress);
            this.Controls.Add(this.lblCurrentAction);
            this.Name = "ProgressIndicator";
            this.Size = new System.Drawing.Size(463, 43);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
