// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class TokenServiceDataSet : DataSet
	{
		/// <summary>
		/// Adds the single TokenService table, which the TokenService property finds again by that
		/// name.
		/// </summary>
		public TokenServiceDataSet()
		{
			this.DataSetName = "TokenServiceDataSet";
			this.Tables.Add(new TokenServiceDataTable());
		}

		public TokenServiceDataTable TokenService
		{
			get { return (TokenServiceDataTable)this.Tables["TokenService"]; }
		}

		public partial class TokenServiceDataTable : TypedTable<TokenServiceRow>
		{
			/// <summary>
			/// No primary key is set, so several token rows may coexist and Rows.Find cannot be
			/// used. A new row reads AccessToken "" and ExpiresIn 0 until they are set.
			/// </summary>
			public TokenServiceDataTable()
				: base("TokenService")
			{
				this.Column<string>("AccessToken");
				this.Column<int>("ExpiresIn");
			}

			public TokenServiceRow NewTokenServiceRow()
			{
				return (TokenServiceRow)this.NewRow();
			}

			/// <summary>
			/// Attaches a row made by NewTokenServiceRow; nothing checks for rows with the same
			/// values.
			/// </summary>
			public void AddTokenServiceRow(TokenServiceRow row)
			{
				this.Rows.Add(row);
			}

		}

		public partial class TokenServiceRow : TypedRow
		{
			internal TokenServiceRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string AccessToken
			{
				get { return this.Get<string>("AccessToken"); }
				set { this.Set("AccessToken", value); }
			}

			public int ExpiresIn
			{
				get { return this.Get<int>("ExpiresIn"); }
				set { this.Set("ExpiresIn", value); }
			}
		}
	}
}
