namespace Ice.Bpm.Context
{
	using System;
	using System.Data;

	/// <summary>
	/// The BPM call context as a typed DataSet. Its tables and columns match the rows of
	/// <see cref="Ice.Tablesets.ContextTableset"/> (BpmData, CallStack, CallState, Client,
	/// ClientHandler, InfoMessage), so DatasetAdapter can copy between the two by column name.
	/// </summary>
	public partial class ContextDataSet : DataSet
	{
		public ContextDataSet()
		{
			this.DataSetName = "ContextDataSet";
			this.Tables.Add(new BpmDataDataTable());
			this.Tables.Add(new CallStackDataTable());
			this.Tables.Add(new CallStateDataTable());
			this.Tables.Add(new ClientDataTable());
			this.Tables.Add(new ClientHandlerDataTable());
			this.Tables.Add(new InfoMessageDataTable());
		}


		public BpmDataDataTable BpmData => (BpmDataDataTable)this.Tables["BpmData"];

		public CallStackDataTable CallStack => (CallStackDataTable)this.Tables["CallStack"];

		public CallStateDataTable CallState => (CallStateDataTable)this.Tables["CallState"];

		public ClientDataTable Client => (ClientDataTable)this.Tables["Client"];

		public ClientHandlerDataTable ClientHandler => (ClientHandlerDataTable)this.Tables["ClientHandler"];

		public InfoMessageDataTable InfoMessage => (InfoMessageDataTable)this.Tables["InfoMessage"];

		/// <summary> The BpmData table. </summary>
			public partial class BpmDataDataTable : DataTable
		{
			public BpmDataDataTable()
			{
				this.TableName = "BpmData";
				this.Columns.Add("Password", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ButtonValue", typeof(int)).DefaultValue = 0;
				this.Columns.Add("Character01", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character02", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character03", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character04", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character05", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character06", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character07", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character08", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character09", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character10", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character11", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character12", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character13", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character14", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character15", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character16", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character17", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character18", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character19", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Character20", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Number01", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number02", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number03", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number04", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number05", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number06", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number07", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number08", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number09", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number10", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number11", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number12", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number13", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number14", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number15", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number16", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number17", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number18", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number19", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Number20", typeof(decimal)).DefaultValue = 0m;
				this.Columns.Add("Date01", typeof(DateTime));
				this.Columns.Add("Date02", typeof(DateTime));
				this.Columns.Add("Date03", typeof(DateTime));
				this.Columns.Add("Date04", typeof(DateTime));
				this.Columns.Add("Date05", typeof(DateTime));
				this.Columns.Add("Date06", typeof(DateTime));
				this.Columns.Add("Date07", typeof(DateTime));
				this.Columns.Add("Date08", typeof(DateTime));
				this.Columns.Add("Date09", typeof(DateTime));
				this.Columns.Add("Date10", typeof(DateTime));
				this.Columns.Add("Checkbox01", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox02", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox03", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox04", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox05", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox06", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox07", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox08", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox09", typeof(bool)).DefaultValue = false;
				this.Columns.Add("Checkbox10", typeof(bool)).DefaultValue = false;
				this.Columns.Add("ShortChar01", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar02", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar03", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar04", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar05", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar06", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar07", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar08", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar09", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ShortChar10", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("SysRowID", typeof(Guid)).DefaultValue = Guid.Empty;
				this.Columns.Add("RowMod", typeof(string)).DefaultValue = string.Empty;
			}


			public int Count => this.Rows.Count;

			public BpmDataRow this[int index] => (BpmDataRow)this.Rows[index];

			protected override DataTable CreateInstance()
			{
				return new BpmDataDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(BpmDataRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new BpmDataRow(builder);
			}
		}

		/// <summary> A row of one of the tables; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public abstract class ContextRow : DataRow
		{
			internal ContextRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			protected object GetValue(string columnName)
			{
				var value = this[columnName];
				if (value == DBNull.Value)
				{
					throw new StrongTypingException("The value for column '" + columnName + "' in table '" + this.Table.TableName + "' is DBNull.", null);
				}

				return value;
			}
		}

		/// <summary> A row of the BpmData table; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public partial class BpmDataRow : ContextRow
		{
			internal BpmDataRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string Password
			{
				get { return (string)this.GetValue("Password"); }
				set { this["Password"] = value; }
			}

			public int ButtonValue
			{
				get { return (int)this.GetValue("ButtonValue"); }
				set { this["ButtonValue"] = value; }
			}

			public string Character01
			{
				get { return (string)this.GetValue("Character01"); }
				set { this["Character01"] = value; }
			}

			public string Character02
			{
				get { return (string)this.GetValue("Character02"); }
				set { this["Character02"] = value; }
			}

			public string Character03
			{
				get { return (string)this.GetValue("Character03"); }
				set { this["Character03"] = value; }
			}

			public string Character04
			{
				get { return (string)this.GetValue("Character04"); }
				set { this["Character04"] = value; }
			}

			public string Character05
			{
				get { return (string)this.GetValue("Character05"); }
				set { this["Character05"] = value; }
			}

			public string Character06
			{
				get { return (string)this.GetValue("Character06"); }
				set { this["Character06"] = value; }
			}

			public string Character07
			{
				get { return (string)this.GetValue("Character07"); }
				set { this["Character07"] = value; }
			}

			public string Character08
			{
				get { return (string)this.GetValue("Character08"); }
				set { this["Character08"] = value; }
			}

			public string Character09
			{
				get { return (string)this.GetValue("Character09"); }
				set { this["Character09"] = value; }
			}

			public string Character10
			{
				get { return (string)this.GetValue("Character10"); }
				set { this["Character10"] = value; }
			}

			public string Character11
			{
				get { return (string)this.GetValue("Character11"); }
				set { this["Character11"] = value; }
			}

			public string Character12
			{
				get { return (string)this.GetValue("Character12"); }
				set { this["Character12"] = value; }
			}

			public string Character13
			{
				get { return (string)this.GetValue("Character13"); }
				set { this["Character13"] = value; }
			}

			public string Character14
			{
				get { return (string)this.GetValue("Character14"); }
				set { this["Character14"] = value; }
			}

			public string Character15
			{
				get { return (string)this.GetValue("Character15"); }
				set { this["Character15"] = value; }
			}

			public string Character16
			{
				get { return (string)this.GetValue("Character16"); }
				set { this["Character16"] = value; }
			}

			public string Character17
			{
				get { return (string)this.GetValue("Character17"); }
				set { this["Character17"] = value; }
			}

			public string Character18
			{
				get { return (string)this.GetValue("Character18"); }
				set { this["Character18"] = value; }
			}

			public string Character19
			{
				get { return (string)this.GetValue("Character19"); }
				set { this["Character19"] = value; }
			}

			public string Character20
			{
				get { return (string)this.GetValue("Character20"); }
				set { this["Character20"] = value; }
			}

			public decimal Number01
			{
				get { return (decimal)this.GetValue("Number01"); }
				set { this["Number01"] = value; }
			}

			public decimal Number02
			{
				get { return (decimal)this.GetValue("Number02"); }
				set { this["Number02"] = value; }
			}

			public decimal Number03
			{
				get { return (decimal)this.GetValue("Number03"); }
				set { this["Number03"] = value; }
			}

			public decimal Number04
			{
				get { return (decimal)this.GetValue("Number04"); }
				set { this["Number04"] = value; }
			}

			public decimal Number05
			{
				get { return (decimal)this.GetValue("Number05"); }
				set { this["Number05"] = value; }
			}

			public decimal Number06
			{
				get { return (decimal)this.GetValue("Number06"); }
				set { this["Number06"] = value; }
			}

			public decimal Number07
			{
				get { return (decimal)this.GetValue("Number07"); }
				set { this["Number07"] = value; }
			}

			public decimal Number08
			{
				get { return (decimal)this.GetValue("Number08"); }
				set { this["Number08"] = value; }
			}

			public decimal Number09
			{
				get { return (decimal)this.GetValue("Number09"); }
				set { this["Number09"] = value; }
			}

			public decimal Number10
			{
				get { return (decimal)this.GetValue("Number10"); }
				set { this["Number10"] = value; }
			}

			public decimal Number11
			{
				get { return (decimal)this.GetValue("Number11"); }
				set { this["Number11"] = value; }
			}

			public decimal Number12
			{
				get { return (decimal)this.GetValue("Number12"); }
				set { this["Number12"] = value; }
			}

			public decimal Number13
			{
				get { return (decimal)this.GetValue("Number13"); }
				set { this["Number13"] = value; }
			}

			public decimal Number14
			{
				get { return (decimal)this.GetValue("Number14"); }
				set { this["Number14"] = value; }
			}

			public decimal Number15
			{
				get { return (decimal)this.GetValue("Number15"); }
				set { this["Number15"] = value; }
			}

			public decimal Number16
			{
				get { return (decimal)this.GetValue("Number16"); }
				set { this["Number16"] = value; }
			}

			public decimal Number17
			{
				get { return (decimal)this.GetValue("Number17"); }
				set { this["Number17"] = value; }
			}

			public decimal Number18
			{
				get { return (decimal)this.GetValue("Number18"); }
				set { this["Number18"] = value; }
			}

			public decimal Number19
			{
				get { return (decimal)this.GetValue("Number19"); }
				set { this["Number19"] = value; }
			}

			public decimal Number20
			{
				get { return (decimal)this.GetValue("Number20"); }
				set { this["Number20"] = value; }
			}

			public DateTime? Date01
			{
				get { return this.IsNull("Date01") ? null : (DateTime?)this["Date01"]; }
				set { this["Date01"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date02
			{
				get { return this.IsNull("Date02") ? null : (DateTime?)this["Date02"]; }
				set { this["Date02"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date03
			{
				get { return this.IsNull("Date03") ? null : (DateTime?)this["Date03"]; }
				set { this["Date03"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date04
			{
				get { return this.IsNull("Date04") ? null : (DateTime?)this["Date04"]; }
				set { this["Date04"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date05
			{
				get { return this.IsNull("Date05") ? null : (DateTime?)this["Date05"]; }
				set { this["Date05"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date06
			{
				get { return this.IsNull("Date06") ? null : (DateTime?)this["Date06"]; }
				set { this["Date06"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date07
			{
				get { return this.IsNull("Date07") ? null : (DateTime?)this["Date07"]; }
				set { this["Date07"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date08
			{
				get { return this.IsNull("Date08") ? null : (DateTime?)this["Date08"]; }
				set { this["Date08"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date09
			{
				get { return this.IsNull("Date09") ? null : (DateTime?)this["Date09"]; }
				set { this["Date09"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public DateTime? Date10
			{
				get { return this.IsNull("Date10") ? null : (DateTime?)this["Date10"]; }
				set { this["Date10"] = value.HasValue ? (object)value.Value : DBNull.Value; }
			}

			public bool Checkbox01
			{
				get { return (bool)this.GetValue("Checkbox01"); }
				set { this["Checkbox01"] = value; }
			}

			public bool Checkbox02
			{
				get { return (bool)this.GetValue("Checkbox02"); }
				set { this["Checkbox02"] = value; }
			}

			public bool Checkbox03
			{
				get { return (bool)this.GetValue("Checkbox03"); }
				set { this["Checkbox03"] = value; }
			}

			public bool Checkbox04
			{
				get { return (bool)this.GetValue("Checkbox04"); }
				set { this["Checkbox04"] = value; }
			}

			public bool Checkbox05
			{
				get { return (bool)this.GetValue("Checkbox05"); }
				set { this["Checkbox05"] = value; }
			}

			public bool Checkbox06
			{
				get { return (bool)this.GetValue("Checkbox06"); }
				set { this["Checkbox06"] = value; }
			}

			public bool Checkbox07
			{
				get { return (bool)this.GetValue("Checkbox07"); }
				set { this["Checkbox07"] = value; }
			}

			public bool Checkbox08
			{
				get { return (bool)this.GetValue("Checkbox08"); }
				set { this["Checkbox08"] = value; }
			}

			public bool Checkbox09
			{
				get { return (bool)this.GetValue("Checkbox09"); }
				set { this["Checkbox09"] = value; }
			}

			public bool Checkbox10
			{
				get { return (bool)this.GetValue("Checkbox10"); }
				set { this["Checkbox10"] = value; }
			}

			public string ShortChar01
			{
				get { return (string)this.GetValue("ShortChar01"); }
				set { this["ShortChar01"] = value; }
			}

			public string ShortChar02
			{
				get { return (string)this.GetValue("ShortChar02"); }
				set { this["ShortChar02"] = value; }
			}

			public string ShortChar03
			{
				get { return (string)this.GetValue("ShortChar03"); }
				set { this["ShortChar03"] = value; }
			}

			public string ShortChar04
			{
				get { return (string)this.GetValue("ShortChar04"); }
				set { this["ShortChar04"] = value; }
			}

			public string ShortChar05
			{
				get { return (string)this.GetValue("ShortChar05"); }
				set { this["ShortChar05"] = value; }
			}

			public string ShortChar06
			{
				get { return (string)this.GetValue("ShortChar06"); }
				set { this["ShortChar06"] = value; }
			}

			public string ShortChar07
			{
				get { return (string)this.GetValue("ShortChar07"); }
				set { this["ShortChar07"] = value; }
			}

			public string ShortChar08
			{
				get { return (string)this.GetValue("ShortChar08"); }
				set { this["ShortChar08"] = value; }
			}

			public string ShortChar09
			{
				get { return (string)this.GetValue("ShortChar09"); }
				set { this["ShortChar09"] = value; }
			}

			public string ShortChar10
			{
				get { return (string)this.GetValue("ShortChar10"); }
				set { this["ShortChar10"] = value; }
			}

			public Guid SysRowID
			{
				get { return (Guid)this.GetValue("SysRowID"); }
				set { this["SysRowID"] = value; }
			}

			public string RowMod
			{
				get { return (string)this.GetValue("RowMod"); }
				set { this["RowMod"] = value; }
			}
		}

		/// <summary> The CallStack table. </summary>
			public partial class CallStackDataTable : DataTable
		{
			public CallStackDataTable()
			{
				this.TableName = "CallStack";
				this.Columns.Add("FullMethodName", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("LevelType", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("SysRowID", typeof(Guid)).DefaultValue = Guid.Empty;
				this.Columns.Add("RowMod", typeof(string)).DefaultValue = string.Empty;
			}


			public int Count => this.Rows.Count;

			public CallStackRow this[int index] => (CallStackRow)this.Rows[index];

			protected override DataTable CreateInstance()
			{
				return new CallStackDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(CallStackRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new CallStackRow(builder);
			}
		}

		/// <summary> A row of the CallStack table; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public partial class CallStackRow : ContextRow
		{
			internal CallStackRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string FullMethodName
			{
				get { return (string)this.GetValue("FullMethodName"); }
				set { this["FullMethodName"] = value; }
			}

			public string LevelType
			{
				get { return (string)this.GetValue("LevelType"); }
				set { this["LevelType"] = value; }
			}

			public Guid SysRowID
			{
				get { return (Guid)this.GetValue("SysRowID"); }
				set { this["SysRowID"] = value; }
			}

			public string RowMod
			{
				get { return (string)this.GetValue("RowMod"); }
				set { this["RowMod"] = value; }
			}
		}

		/// <summary> The CallState table. </summary>
			public partial class CallStateDataTable : DataTable
		{
			public CallStateDataTable()
			{
				this.TableName = "CallState";
				this.Columns.Add("StateId", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Value", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("SysRowID", typeof(Guid)).DefaultValue = Guid.Empty;
				this.Columns.Add("RowMod", typeof(string)).DefaultValue = string.Empty;
				this.PrimaryKey = new[] { this.Columns["StateId"] };
			}


			public int Count => this.Rows.Count;

			public CallStateRow this[int index] => (CallStateRow)this.Rows[index];

			protected override DataTable CreateInstance()
			{
				return new CallStateDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(CallStateRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new CallStateRow(builder);
			}
		}

		/// <summary> A row of the CallState table; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public partial class CallStateRow : ContextRow
		{
			internal CallStateRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string StateId
			{
				get { return (string)this.GetValue("StateId"); }
				set { this["StateId"] = value; }
			}

			public string Value
			{
				get { return (string)this.GetValue("Value"); }
				set { this["Value"] = value; }
			}

			public Guid SysRowID
			{
				get { return (Guid)this.GetValue("SysRowID"); }
				set { this["SysRowID"] = value; }
			}

			public string RowMod
			{
				get { return (string)this.GetValue("RowMod"); }
				set { this["RowMod"] = value; }
			}
		}

		/// <summary> The Client table. </summary>
			public partial class ClientDataTable : DataTable
		{
			public ClientDataTable()
			{
				this.TableName = "Client";
				this.Columns.Add("ClientType", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ProcessId", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("AssemblyName", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("CustomizationId", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("CurrentUserId", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("CurrentCompany", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("CurrentPlant", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("CGCCode", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("SysRowID", typeof(Guid)).DefaultValue = Guid.Empty;
				this.Columns.Add("RowMod", typeof(string)).DefaultValue = string.Empty;
			}


			public int Count => this.Rows.Count;

			public ClientRow this[int index] => (ClientRow)this.Rows[index];

			protected override DataTable CreateInstance()
			{
				return new ClientDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(ClientRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ClientRow(builder);
			}
		}

		/// <summary> A row of the Client table; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public partial class ClientRow : ContextRow
		{
			internal ClientRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string ClientType
			{
				get { return (string)this.GetValue("ClientType"); }
				set { this["ClientType"] = value; }
			}

			public string ProcessId
			{
				get { return (string)this.GetValue("ProcessId"); }
				set { this["ProcessId"] = value; }
			}

			public string AssemblyName
			{
				get { return (string)this.GetValue("AssemblyName"); }
				set { this["AssemblyName"] = value; }
			}

			public string CustomizationId
			{
				get { return (string)this.GetValue("CustomizationId"); }
				set { this["CustomizationId"] = value; }
			}

			public string CurrentUserId
			{
				get { return (string)this.GetValue("CurrentUserId"); }
				set { this["CurrentUserId"] = value; }
			}

			public string CurrentCompany
			{
				get { return (string)this.GetValue("CurrentCompany"); }
				set { this["CurrentCompany"] = value; }
			}

			public string CurrentPlant
			{
				get { return (string)this.GetValue("CurrentPlant"); }
				set { this["CurrentPlant"] = value; }
			}

			public string CGCCode
			{
				get { return (string)this.GetValue("CGCCode"); }
				set { this["CGCCode"] = value; }
			}

			public Guid SysRowID
			{
				get { return (Guid)this.GetValue("SysRowID"); }
				set { this["SysRowID"] = value; }
			}

			public string RowMod
			{
				get { return (string)this.GetValue("RowMod"); }
				set { this["RowMod"] = value; }
			}
		}

		/// <summary> The ClientHandler table. </summary>
			public partial class ClientHandlerDataTable : DataTable
		{
			public ClientHandlerDataTable()
			{
				this.TableName = "ClientHandler";
				this.Columns.Add("HandlerId", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Data", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("ClientFeedback", typeof(bool)).DefaultValue = false;
				this.Columns.Add("SysRowID", typeof(Guid)).DefaultValue = Guid.Empty;
				this.Columns.Add("RowMod", typeof(string)).DefaultValue = string.Empty;
				this.PrimaryKey = new[] { this.Columns["HandlerId"] };
			}


			public int Count => this.Rows.Count;

			public ClientHandlerRow this[int index] => (ClientHandlerRow)this.Rows[index];

			public ClientHandlerRow AddClientHandlerRow(string HandlerId, string Data, bool ClientFeedback, Guid SysRowID, string RowMod)
			{
				var row = (ClientHandlerRow)this.NewRow();
				row.ItemArray = new object[] { HandlerId, Data, ClientFeedback, SysRowID, RowMod };
				this.Rows.Add(row);
				return row;
			}

			protected override DataTable CreateInstance()
			{
				return new ClientHandlerDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(ClientHandlerRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ClientHandlerRow(builder);
			}
		}

		/// <summary> A row of the ClientHandler table; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public partial class ClientHandlerRow : ContextRow
		{
			internal ClientHandlerRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string HandlerId
			{
				get { return (string)this.GetValue("HandlerId"); }
				set { this["HandlerId"] = value; }
			}

			public string Data
			{
				get { return (string)this.GetValue("Data"); }
				set { this["Data"] = value; }
			}

			public bool ClientFeedback
			{
				get { return (bool)this.GetValue("ClientFeedback"); }
				set { this["ClientFeedback"] = value; }
			}

			public Guid SysRowID
			{
				get { return (Guid)this.GetValue("SysRowID"); }
				set { this["SysRowID"] = value; }
			}

			public string RowMod
			{
				get { return (string)this.GetValue("RowMod"); }
				set { this["RowMod"] = value; }
			}
		}

		/// <summary> The InfoMessage table. </summary>
			public partial class InfoMessageDataTable : DataTable
		{
			public InfoMessageDataTable()
			{
				this.TableName = "InfoMessage";
				this.Columns.Add("BO", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Method", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("UserIdent", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Company", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Plant", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("Version", typeof(int)).DefaultValue = 0;
				this.Columns.Add("DisplayMode", typeof(int)).DefaultValue = 0;
				this.Columns.Add("Severity", typeof(int)).DefaultValue = 0;
				this.Columns.Add("MessageText", typeof(string)).DefaultValue = string.Empty;
				this.Columns.Add("SysRowID", typeof(Guid)).DefaultValue = Guid.Empty;
				this.Columns.Add("RowMod", typeof(string)).DefaultValue = string.Empty;
			}


			public int Count => this.Rows.Count;

			public InfoMessageRow this[int index] => (InfoMessageRow)this.Rows[index];

			protected override DataTable CreateInstance()
			{
				return new InfoMessageDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(InfoMessageRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new InfoMessageRow(builder);
			}
		}

		/// <summary> A row of the InfoMessage table; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public partial class InfoMessageRow : ContextRow
		{
			internal InfoMessageRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string BO
			{
				get { return (string)this.GetValue("BO"); }
				set { this["BO"] = value; }
			}

			public string Method
			{
				get { return (string)this.GetValue("Method"); }
				set { this["Method"] = value; }
			}

			public string UserIdent
			{
				get { return (string)this.GetValue("UserIdent"); }
				set { this["UserIdent"] = value; }
			}

			public string Company
			{
				get { return (string)this.GetValue("Company"); }
				set { this["Company"] = value; }
			}

			public string Plant
			{
				get { return (string)this.GetValue("Plant"); }
				set { this["Plant"] = value; }
			}

			public int Version
			{
				get { return (int)this.GetValue("Version"); }
				set { this["Version"] = value; }
			}

			public int DisplayMode
			{
				get { return (int)this.GetValue("DisplayMode"); }
				set { this["DisplayMode"] = value; }
			}

			public int Severity
			{
				get { return (int)this.GetValue("Severity"); }
				set { this["Severity"] = value; }
			}

			public string MessageText
			{
				get { return (string)this.GetValue("MessageText"); }
				set { this["MessageText"] = value; }
			}

			public Guid SysRowID
			{
				get { return (Guid)this.GetValue("SysRowID"); }
				set { this["SysRowID"] = value; }
			}

			public string RowMod
			{
				get { return (string)this.GetValue("RowMod"); }
				set { this["RowMod"] = value; }
			}
		}

	}
}
