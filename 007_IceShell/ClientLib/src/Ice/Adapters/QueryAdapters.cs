using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Ice.Core;
using Ice.Lib.Framework;
using Ice.Lib.Searches;
using Ice.Proxy.BO;

namespace Ice.Adapters
{
	/// <summary>
	/// Searches the business activity queries (BAQs) of the server.
	/// </summary>
	public class BAQDesignerAdapter
	{
		public enum BAQQueryType
		{
			All,
			Dashboard,
		}

		private DynamicQueryImpl impl;

		public BAQDesignerAdapter(ILaunch sender)
		{
			this.Sender = sender;
		}

		public ILaunch Sender { get; }

		/// <summary>
		/// The kind of queries a search offers.
		/// </summary>
		public BAQQueryType QueryToProcess { get; set; }

		/// <summary>
		/// The queries the last search returned: table DynamicQueryDesignerList.
		/// </summary>
		public BAQDesignerListDataSet BAQDesignerList { get; private set; } = new BAQDesignerListDataSet();

		/// <summary>
		/// Connects to the server's query service.
		/// </summary>
		public void BOConnect()
		{
			this.impl = WCFServiceSupport.CreateImpl<DynamicQueryImpl>((Session)this.Sender.Session, DynamicQueryImpl.UriPath);
		}

		/// <summary>
		/// Lists the queries (dashboard queries only when QueryToProcess says so) for the user to
		/// pick from; the rows picked are left in BAQDesignerList (none when the user cancels).
		/// </summary>
		public bool InvokeSearch(SearchOptions options)
		{
			bool morePages;
			string where = this.QueryToProcess == BAQQueryType.Dashboard ? "IsDashboard = true" : string.Empty;
			var found = this.impl.GetList(where, 0, 0, out morePages).Tables["DynamicQueryDesignerList"];
			var picked = new BAQDesignerListDataSet();
			var rows = found.Rows.Cast<DataRow>().ToList();

			using (var form = new Form { Text = "Business Activity Queries", StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(360, 260) })
			{
				var list = new ListBox { Location = new Point(12, 12), Size = new Size(336, 200), SelectionMode = options.SelectMode == Ice.Lib.Searches.SelectMode.Single ? System.Windows.Forms.SelectionMode.One : System.Windows.Forms.SelectionMode.MultiExtended };
				list.Items.AddRange(rows.Select(r => (object)(r["QueryID"] + " - " + r["Description"])).ToArray());
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 224), Size = new Size(75, 25) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 224), Size = new Size(75, 25) };
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.Controls.AddRange(new Control[] { list, ok, cancel });

				if (form.ShowDialog() == DialogResult.OK)
				{
					foreach (int index in list.SelectedIndices)
					{
						picked.DynamicQueryDesignerList.ImportRow(rows[index]);
					}
				}
			}

			this.BAQDesignerList = picked;
			return picked.DynamicQueryDesignerList.Rows.Count > 0;
		}
	}

	/// <summary>
	/// The queries a BAQ search returned.
	/// </summary>
	public class BAQDesignerListDataSet : DataSet
	{
		public BAQDesignerListDataSet()
		{
			var table = this.Tables.Add("DynamicQueryDesignerList");
			table.Columns.Add("QueryID");
			table.Columns.Add("Description");
			table.Columns.Add("IsDashboard", typeof(bool));
		}

		public DataTable DynamicQueryDesignerList
		{
			get { return this.Tables["DynamicQueryDesignerList"]; }
		}
	}

	/// <summary>
	/// Reads a query's definition: the columns its results have.
	/// </summary>
	public class DynamicQueryAdapter
	{
		private DynamicQueryImpl impl;
		private DataTable fields;

		public DynamicQueryAdapter(ILaunch sender)
		{
			this.Sender = sender;
		}

		public ILaunch Sender { get; }

		public void BOConnect()
		{
			this.impl = WCFServiceSupport.CreateImpl<DynamicQueryImpl>((Session)this.Sender.Session, DynamicQueryImpl.UriPath);
		}

		/// <summary>
		/// Loads the query queryID (the server refuses an unknown one).
		/// </summary>
		public void GetDashboardQuery(string queryID)
		{
			this.fields = this.impl.GetByID(queryID).Tables["QueryField"];
		}

		public string[] GetReturnColumns()
		{
			return this.Fields().Select(r => (string)r["FieldName"]).ToArray();
		}

		/// <summary>
		/// The column names with their captions.
		/// </summary>
		public Dictionary<string, string> GetReturnColumnsAndCaptions()
		{
			return this.Fields().ToDictionary(r => (string)r["FieldName"], r => Convert.ToString(r["FieldLabel"]));
		}

		private IEnumerable<DataRow> Fields()
		{
			if (this.fields == null)
			{
				throw new InvalidOperationException("No query is loaded.");
			}

			return this.fields.Rows.Cast<DataRow>();
		}
	}
}
