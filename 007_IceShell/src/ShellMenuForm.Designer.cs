using IceShell.Apps.Controls;

namespace IceShell
{
    partial class ShellMenuForm
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager res = new System.ComponentModel.ComponentResourceManager(typeof(ShellMenuForm));
            this.shellControlHost = new WinformsControlHost();
            this.SuspendLayout();
            // 
            // shellControlHost
            // 
            this.shellControlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shellControlHost.Location = new System.Drawing.Point(0, 0);
            this.shellControlHost.Name = "shellControlHost";
            this.shellControlHost.Size = new System.Drawing.Size(584, 362);
            this.shellControlHost.TabIndex = 0;
            res.ApplyResources(this.shellControlHost, "shellControlHost");
            this.shellControlHost.Child = null;
            // 
            // ShellMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.shellControlHost);
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "ShellMenuForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShellMenuForm_FormClosing);
            this.KeyPreview = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ShellMenuForm_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion

        private WinformsControlHost shellControlHost;
    }
}
