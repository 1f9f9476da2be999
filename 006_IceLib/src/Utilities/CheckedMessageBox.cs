/*
 * Shows a modal message with an OK button and a "Do not show again." checkbox, and returns whether
 * the box was ticked. The constructor is private, so callers use the static Show method. Show
 * builds the form, sets its caption and message, sizes the window around the message label, shows
 * it modally and reads the checkbox after it closes.
 */
using System.Windows.Forms;

namespace Ice.Lib.Utilities
{
    public class CheckedMessageBox : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;

        // Required designer variable.

        private CheckedMessageBox()
            : base()
        {
            //This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        public bool IsChecked
        {
            get
            {
                return this.chkChecked.Checked;
            }
            set
            {
                this.chkChecked.Checked = value;
            }
        }

        public static bool Show(string text, string caption) {
            using(CheckedMessageBox dialogBox = new CheckedMessageBox()) {
                dialogBox.Text = caption;
                dialogBox.lblText.Text = text;
                // Width is the label width plus its left margin on both sides, and height is the
                // label height plus its top margin twice plus the button row. With the designer
                // values (client height 50, button top 17, label at 12,9), a 200x13 label gives
                // 224 by 13+18+33=64.
                dialogBox.ClientSize = new System.Drawing.Size(dialogBox.lblText.Width + dialogBox.lblText.Left * 2, dialogBox.lblText.Height + dialogBox.lblText.Top * 2 + dialogBox.ClientSize.Height - dialogBox.btnOK.Top);
                dialogBox.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                dialogBox.ShowDialog();
                // btnOK is both AcceptButton and CancelButton, and its DialogResult is Cancel, so
                // Enter, Esc and OK all close the dialog. The checkbox state is returned however
                // the dialog was closed.
                return dialogBox.chkChecked.Checked;
            }
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it was set, and only on an explicit Dispose.
            if (disposing)
            {
                if (!(components == null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        private System.Windows.Forms.CheckBox chkChecked;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblText;
        [System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
        {
        this.chkChecked = new System.Windows.Forms.CheckBox();
        this.btnOK = new System.Windows.Forms.Button();
        this.lblText = new System.Windows.Forms.Label();
        this.SuspendLayout();
        //
        //chkChecked
        //
        this.chkChecked.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
        this.chkChecked.AutoSize = true;
        this.chkChecked.Location = new System.Drawing.Point(12, 21);
        this.chkChecked.Name = "chkChecked";
        this.chkChecked.Size = new System.Drawing.Size(118, 17);
        this.chkChecked.TabIndex = 0;
        this.chkChecked.Text = "Do not show again.";
        this.chkChecked.UseVisualStyleBackColor = true;
        //
        //btnOK
        //
        this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
        this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnOK.Location = new System.Drawing.Point(246, 17);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(85, 23);
        this.btnOK.TabIndex = 2;
        this.btnOK.Text = "OK";
        this.btnOK.UseVisualStyleBackColor = true;
        //
        //lblText
        //
        this.lblText.AutoSize = true;
        this.lblText.Location = new System.Drawing.Point(12, 9);
        this.lblText.Name = "lblText";
        this.lblText.Size = new System.Drawing.Size(0, 13);
        this.lblText.TabIndex = 3;
        //
        //CheckedMessageBox
        //
        this.AcceptButton = this.btnOK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Control;
        this.CancelButton = this.btnOK;
        this.ClientSize = new System.Drawing.Size(343, 50);
        this.Controls.Add(this.lblText);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.chkChecked);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "CheckedMessageBox";
        this.Text = "CheckedMessageBox";
        this.ResumeLayout(false);
        this.PerformLayout();
        }
    }
}
