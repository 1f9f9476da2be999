namespace Erp.UI.App.SampleEntry
{
    partial class SampleForm
    {
        private System.Windows.Forms.TextBox txtQty;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnCount;
        private System.Windows.Forms.Label lblTotal;

        private void InitializeComponent()
        {
            this.txtQty = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnCount = new System.Windows.Forms.Button();
            this.lblTotal = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.txtQty.Location = new System.Drawing.Point(12, 12);
            this.txtQty.Name = "txtQty";
            this.btnAdd.Location = new System.Drawing.Point(120, 10);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.btnCount.Location = new System.Drawing.Point(200, 10);
            this.btnCount.Name = "btnCount";
            this.btnCount.Text = "Count";
            this.btnCount.Click += new System.EventHandler(this.btnCount_Click);
            this.lblTotal.Location = new System.Drawing.Point(12, 40);
            this.lblTotal.Name = "lblTotal";
            this.ClientSize = new System.Drawing.Size(300, 80);
            this.Controls.Add(this.txtQty);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCount);
            this.Controls.Add(this.lblTotal);
            this.Name = "SampleForm";
            this.Text = "Sample";
            this.ResumeLayout(false);
        }
    }
}
