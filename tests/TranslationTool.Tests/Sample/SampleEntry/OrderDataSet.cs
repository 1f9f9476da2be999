/*
 * Builds a DataSet holding one Order table with integer OrderNum and Qty columns, keyed on
 * OrderNum, and exposes that table through the Order property.
 */
using System.Data;

namespace Erp.UI.App.SampleEntry
{
    public class OrderDataSet : DataSet
    {
        public OrderDataSet()
        {
            this.DataSetName = "OrderDataSet";
            DataTable order = new DataTable("Order");
            order.Columns.Add("OrderNum", typeof(int));
            order.Columns.Add("Qty", typeof(int));
            order.PrimaryKey = new DataColumn[] { order.Columns["OrderNum"] };
            this.Tables.Add(order);
        }

        public DataTable Order
        {
            get { return this.Tables["Order"]; }
        }
    }
}
