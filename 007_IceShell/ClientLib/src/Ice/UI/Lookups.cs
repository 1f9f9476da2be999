/*
 * Lets the user pick one code from a server list in a small modal dialog. LookupBase keeps which
 * business object and which two columns to read. Pick fetches those rows through BOReaderImpl,
 * lists them as "id - description", preselects the caller's current id and copies the chosen row
 * back. Each subclass only names its business object and columns and calls Pick with an empty
 * filter.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Ice.Core;
using Ice.Lib.Framework;
using Ice.Proxy.Lib;

namespace Ice.UI
{
	/// <summary>
	/// A list of codes and descriptions read from the server (BOReader), to pick one from.
	/// </summary>
	public abstract class LookupBase : IDisposable
	{
		/// <summary>
		/// Used only to open the BOReader connection when Pick runs.
		/// </summary>
		private readonly Session session;
		private readonly string businessObject;
		private readonly string idColumn;
		private readonly string descriptionColumn;

		protected LookupBase(Session session, string businessObject, string idColumn, string descriptionColumn)
		{
			this.session = session;
			this.businessObject = businessObject;
			this.idColumn = idColumn;
			this.descriptionColumn = descriptionColumn;
		}

		/// <summary>
		/// Shows the list with id selected; true when the user picked a row (id and description are then its values).
		/// </summary>
		protected bool Pick(string whereClause, ref string id, out string description)
		{
			// description is null whenever Pick returns false.
			description = null;
			DataTable table;
			// The reader is disposed as soon as the rows are read, before the dialog opens.
			using (var reader = WCFServiceSupport.CreateImpl<BOReaderImpl>(this.session, BOReaderImpl.UriPath))
			{
				// Only two columns are asked for, and only the first table of the reply is used.
				table = reader.GetList(this.businessObject, whereClause, this.idColumn + "," + this.descriptionColumn).Tables[0];
			}

			using (var form = new Form { Text = "Select", StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(320, 260), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false })
			{
				var list = new ListBox { Location = new Point(12, 12), Size = new Size(296, 200) };
				// rows keeps the same order as the list items, so a list index also indexes rows.
				var rows = table.Rows.Cast<DataRow>().ToList();
				foreach (var row in rows)
				{
					list.Items.Add(row[this.idColumn] + " - " + row[this.descriptionColumn]);
				}

				string current = id;
				// The current id is matched ignoring case: "abc" selects the row whose id is
				// "ABC". With no match FindIndex gives -1, which leaves nothing selected.
				list.SelectedIndex = rows.FindIndex(r => string.Equals(Convert.ToString(r[this.idColumn]), current, StringComparison.OrdinalIgnoreCase));
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 224), Size = new Size(75, 25) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 224), Size = new Size(75, 25) };
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.Controls.AddRange(new Control[] { list, ok, cancel });

				// Cancel, closing the window, or OK with no row selected all return false and
				// leave id as it was.
				if (form.ShowDialog() != DialogResult.OK || list.SelectedIndex < 0)
				{
					return false;
				}

				// id and description are read from the row itself, not parsed from the displayed
				// text.
				id = Convert.ToString(rows[list.SelectedIndex][this.idColumn]);
				description = Convert.ToString(rows[list.SelectedIndex][this.descriptionColumn]);
				return true;
			}
		}

		/// <summary>
		/// Holds nothing to release; it lets callers wrap a lookup in using.
		/// </summary>
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The solutions of the session's company.
	/// </summary>
	public class SolutionLku : LookupBase
	{
		public SolutionLku(Session session)
			: base(session, "Ice:BO:Solution", "SolutionID", "Description")
		{
		}

		public bool Lookup(ref string solutionID, out string description)
		{
			// The empty where clause lists every row the server returns for the business object.
			return this.Pick(string.Empty, ref solutionID, out description);
		}
	}

	/// <summary>
	/// The languages.
	/// </summary>
	public class LangNameLku : LookupBase
	{
		public LangNameLku(Session session)
			: base(session, "Ice:BO:LangName", "LangNameID", "Description")
		{
		}

		public bool Lookup(ref string languageID, out string description)
		{
			return this.Pick(string.Empty, ref languageID, out description);
		}
	}

	/// <summary>
	/// The workstations a user may work at.
	/// </summary>
	public class WorkstationLku : LookupBase
	{
		public WorkstationLku(Session session)
			: base(session, "Ice:BO:Workstation", "WorkstationID", "Description")
		{
		}

		public bool Lookup(string userID, ref string workstationID, out string description, bool allowNone)
		{
			// The filter is empty here as well, so the list is the same as for any other caller.
			return this.Pick(string.Empty, ref workstationID, out description);
		}
	}
}
