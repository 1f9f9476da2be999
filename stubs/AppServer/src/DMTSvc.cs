// Stand-in for the application server (not available here): the services the DMT calls — the
// user's security manager flag and menu rights, BAQ results, and the user-defined table UD01
// that the DMT's UD01 import writes to. The rows, rights and flags live in memory per server
// state; a BAQ named like a table ("UD01") returns that table's rows of the session's company.
// The contracts are those of Brironix.DMT.Lib.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ServiceModel;

using Brironix.DMT.Lib.Contracts;

using Ice;
using Ice.Common;

namespace AppServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class DMTSvc : ServiceBase, DMTSvcContract, UD01SvcContract
	{
		private static readonly ConditionalWeakTable<ServerState, DMTData> data = new ConditionalWeakTable<ServerState, DMTData>();

		public DMTSvc(ServerState state)
			: base(state)
		{
		}

		/// <summary>
		/// The DMT data the server keeps for this state.
		/// </summary>
		public static DMTData GetData(ServerState state)
		{
			return data.GetValue(state, s => new DMTData());
		}

		private DMTData Data
		{
			get { return GetData(this.State); }
		}

		public bool IsSecurityManager()
		{
			var session = this.GetSession(this.Receive(nameof(IsSecurityManager)));
			this.ReturnContext();
			return this.Data.SecurityManagers.Contains(session.User.UserID);
		}

		public string[] GetMenusWithoutAccess(string[] menuIDs)
		{
			var session = this.GetSession(this.Receive(nameof(GetMenusWithoutAccess)));

			HashSet<string> denied;
			if (!this.Data.MenusWithoutAccess.TryGetValue(session.User.UserID, out denied))
			{
				denied = new HashSet<string>();
			}

			this.ReturnContext();
			return (menuIDs ?? new string[0]).Where(denied.Contains).ToArray();
		}

		public BAQResultPage ExecuteBAQ(string queryID, int pageSize, int absolutePage)
		{
			var session = this.GetSession(this.Receive(nameof(ExecuteBAQ)));

			if (!string.Equals(queryID, "UD01", StringComparison.OrdinalIgnoreCase))
			{
				throw Fault(new RecordNotFoundException(string.Format("BAQ {0} not found.", queryID)));
			}

			if (pageSize < 1 || absolutePage < 1)
			{
				throw Fault(new BLException("Page size and page must be above zero."));
			}

			List<UD01Row> rows;
			lock (this.Data.UD01)
			{
				rows = this.Data.UD01.Values
					.Where(r => string.Equals(r.Company, session.Company?.CompanyID, StringComparison.OrdinalIgnoreCase))
					.OrderBy(r => r.Key1).ThenBy(r => r.Key2).ThenBy(r => r.Key3).ThenBy(r => r.Key4).ThenBy(r => r.Key5)
					.ToList();
			}

			var page = rows.Skip((absolutePage - 1) * pageSize).Take(pageSize).Select(r => new[]
			{
				r.Company, r.Key1, r.Key2, r.Key3, r.Key4, r.Key5, r.Character01,
				r.Number01.ToString(CultureInfo.InvariantCulture),
				r.Date01.HasValue ? r.Date01.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty,
				r.CheckBox01.ToString(),
			}).ToArray();

			this.ReturnContext();
			return new BAQResultPage
			{
				FieldNames = new[] { "UD01_Company", "UD01_Key1", "UD01_Key2", "UD01_Key3", "UD01_Key4", "UD01_Key5", "UD01_Character01", "UD01_Number01", "UD01_Date01", "UD01_CheckBox01" },
				FieldLabels = new[] { "Company", "Key 1", "Key 2", "Key 3", "Key 4", "Key 5", "Character 01", "Number 01", "Date 01", "Check Box 01" },
				Rows = page,
				HasMorePage = absolutePage * pageSize < rows.Count,
			};
		}

		public UD01Row GetByID(string company, string key1, string key2, string key3, string key4, string key5)
		{
			var session = this.GetSession(this.Receive(nameof(GetByID)));
			CheckCompany(session, company);

			UD01Row row;
			lock (this.Data.UD01)
			{
				this.Data.UD01.TryGetValue(Key(company, key1, key2, key3, key4, key5), out row);
			}

			this.ReturnContext();
			return row;
		}

		public void Update(UD01Row row)
		{
			var session = this.GetSession(this.Receive(nameof(Update)));
			if (row == null)
			{
				throw Fault(new BLException("No row was sent."));
			}

			CheckCompany(session, row.Company);

			if (string.IsNullOrWhiteSpace(row.Key1))
			{
				throw Fault(new BLException("Key1 is required.", "UD01", "Key1"));
			}

			string key = Key(row.Company, row.Key1, row.Key2, row.Key3, row.Key4, row.Key5);
			lock (this.Data.UD01)
			{
				bool exists = this.Data.UD01.ContainsKey(key);
				if (row.RowMod == "A" && exists)
				{
					throw Fault(new DuplicateRecordException("UD01 record already exists.", "UD01"));
				}

				if (row.RowMod == "U" && !exists)
				{
					throw Fault(new RecordNotFoundException("UD01 record not found."));
				}

				if (row.RowMod != "A" && row.RowMod != "U")
				{
					throw Fault(new BLException("RowMod must be A or U.", "UD01", "RowMod"));
				}

				row.RowMod = string.Empty;
				this.Data.UD01[key] = row;
			}

			this.ReturnContext();
		}

		public void DeleteByID(string company, string key1, string key2, string key3, string key4, string key5)
		{
			var session = this.GetSession(this.Receive(nameof(DeleteByID)));
			CheckCompany(session, company);

			lock (this.Data.UD01)
			{
				if (!this.Data.UD01.Remove(Key(company, key1, key2, key3, key4, key5)))
				{
					throw Fault(new RecordNotFoundException("UD01 record not found."));
				}
			}

			this.ReturnContext();
		}

		/// <summary>
		/// A row can only be written to one of the session user's companies.
		/// </summary>
		private static void CheckCompany(ServerSession session, string company)
		{
			if (!session.User.Companies.Any(c => string.Equals(c.CompanyID, company, StringComparison.OrdinalIgnoreCase)))
			{
				throw Fault(new UnauthorizedAccessException(string.Format("User {0} has no access to company {1}.", session.User.UserID, company)));
			}
		}

		private static string Key(params string[] parts)
		{
			return string.Join("\u001f", parts.Select(p => (p ?? string.Empty).Trim().ToUpperInvariant()));
		}
	}

	/// <summary>
	/// What the DMT services keep: the UD01 rows, the security managers and the menus each user
	/// has no rights to.
	/// </summary>
	public class DMTData
	{
		public Dictionary<string, UD01Row> UD01 { get; } = new Dictionary<string, UD01Row>();

		public HashSet<string> SecurityManagers { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public Dictionary<string, HashSet<string>> MenusWithoutAccess { get; } = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
	}
}
