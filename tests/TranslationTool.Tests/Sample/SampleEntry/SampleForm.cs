/*
 * Keeps orders in an OrderDataSet. Add appends a row taken from the quantity box, and Count totals
 * the quantities, putting "Large: " before any total over 10. The translation tests look for this
 * code in the generated script.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Ice.Lib.Framework;

namespace Erp.UI.App.SampleEntry
{
    public partial class SampleForm : LormevexForm
    {
        private OrderDataSet orders = new OrderDataSet();

        public SampleForm()
        {
            InitializeComponent();
        }

        private void btnCount_Click(object sender, EventArgs e)
        {
            int total = 0;
            foreach (DataRow row in this.orders.Order.Rows)
            {
                // Rows with a null Qty are skipped rather than cast.
                if (row["Qty"] != DBNull.Value)
                {
                    total = total + (int)row["Qty"];
                }
            }
            if (total > 10)
            {
                this.lblTotal.Text = "Large: " + total.ToString();
            }
            else
            {
                this.lblTotal.Text = total.ToString();
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            DataRow row = this.orders.Order.NewRow();
            row["OrderNum"] = this.orders.Order.Rows.Count + 1;
            // int.Parse throws on text that is not a whole number, before the row is added to the
            // table.
            row["Qty"] = int.Parse(this.txtQty.Text);
            this.orders.Order.Rows.Add(row);
        }

        private void btnPath_Click(object sender, EventArgs e)
        {
            int tries = 3;
            --tries;
            this.lblTotal.Text = "Saved to \"C:\\temp\"";
        }
    }
}
