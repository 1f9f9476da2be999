/*
 * Builds a strongly typed DataSet that holds the BPM call context: six fixed tables, each a
 * ContextTable subclass whose constructor adds its columns with their default values and then the
 * SysRowID and RowMod columns. Each table hands its base a factory, so every row that DataTable
 * creates for it is the matching ContextRow subclass. Those row classes expose one property per
 * column, and each property reads and writes the column that has the same name, with the name
 * supplied by CallerMemberName. Reading a DBNull cell throws, except on date columns, which read
 * it as null.
 */
namespace Ice.Bpm.Context
{
	using System;
	using System.Data;
	using System.Linq;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// The BPM call context as a typed DataSet. Its tables and columns match the rows of
	/// <see cref="Ice.Tablesets.ContextTableset"/> (BpmData, CallStack, CallState, Client,
	/// ClientHandler, InfoMessage), so DatasetAdapter can copy between the two by column name.
	/// Each table's columns are the public properties of its row class (IceColumnListBuilder
	/// reads them to find the columns BufferCopy copies), so every column keeps its property.
	/// </summary>
	public partial class ContextDataSet : DataSet
	{
		public ContextDataSet()
		{
			// The constructor adds the six tables in a fixed order; the accessors below look them
			// up by name, so a table's TableName must match the string its accessor uses.
			this.DataSetName = "ContextDataSet";
			this.Tables.Add(new BpmDataDataTable());
			this.Tables.Add(new CallStackDataTable());
			this.Tables.Add(new CallStateDataTable());
			this.Tables.Add(new ClientDataTable());
			this.Tables.Add(new ClientHandlerDataTable());
			this.Tables.Add(new InfoMessageDataTable());
		}


		/// <summary>
		/// Each accessor casts the table found by name, so it gives null only when that table has
		/// been removed from the set.
		/// </summary>
		public BpmDataDataTable BpmData => (BpmDataDataTable)this.Tables["BpmData"];

		public CallStackDataTable CallStack => (CallStackDataTable)this.Tables["CallStack"];

		public CallStateDataTable CallState => (CallStateDataTable)this.Tables["CallState"];

		public ClientDataTable Client => (ClientDataTable)this.Tables["Client"];

		public ClientHandlerDataTable ClientHandler => (ClientHandlerDataTable)this.Tables["ClientHandler"];

		public InfoMessageDataTable InfoMessage => (InfoMessageDataTable)this.Tables["InfoMessage"];

		/// <summary> The names prefix01 to prefixNN, as the numbered BpmData columns are named. </summary>
		private static string[] Numbered(string prefix, int count)
		{
			// For example, Numbered("Date", 10) gives Date01 to Date10; the "00" format pads to
			// two digits, so a count above 99 would give three-digit names such as Character100.
			return Enumerable.Range(1, count).Select(i => prefix + i.ToString("00")).ToArray();
		}

		/// <summary> A table of the context; its columns end with SysRowID and RowMod. </summary>
		public abstract class ContextTable<TRow> : DataTable
			where TRow : ContextRow
		{
			/// <summary>
			/// This factory is the constructor of the concrete row class, passed in by each derived
			/// table; NewRowFromBuilder calls it for every new row.
			/// </summary>
			private readonly Func<DataRowBuilder, TRow> newRow;

			internal ContextTable(string tableName, Func<DataRowBuilder, TRow> newRow)
			{
				this.TableName = tableName;
				this.newRow = newRow;
			}

			/// <summary>
			/// Count and the indexer read the Rows collection directly; the cast in the indexer
			/// holds because every row in the table comes from the typed factory.
			/// </summary>
			public int Count => this.Rows.Count;

			public TRow this[int index] => (TRow)this.Rows[index];

			/// <summary> Adds the columns of one type; a null default leaves the column's default DBNull. </summary>
			protected void AddColumns(Type type, object defaultValue, params string[] names)
			{
				// Columns are appended in the order of the names, and that order fixes the slots
				// of ItemArray. Adding a name that the table already has makes Columns.Add throw.
				foreach (var name in names)
				{
					var column = this.Columns.Add(name, type);
					if (defaultValue != null)
					{
						// A default value applies to rows that are created afterwards, so a new
						// row starts with "", 0, 0m or false instead of DBNull.
						column.DefaultValue = defaultValue;
					}
				}
			}

			protected void AddSystemColumns()
			{
				// Derived constructors call this after their own columns, which places SysRowID
				// and RowMod last. New rows get Guid.Empty and an empty RowMod.
				this.AddColumns(typeof(Guid), Guid.Empty, "SysRowID");
				this.AddColumns(typeof(string), string.Empty, "RowMod");
			}

			protected override DataTable CreateInstance()
			{
				// DataTable uses CreateInstance when it clones or copies a table, so a clone is
				// the same typed table, built through its public parameterless constructor, which
				// adds its columns again.
				return (DataTable)Activator.CreateInstance(this.GetType());
			}

			protected override Type GetRowType()
			{
				// This tells DataTable which row class its rows have; it must name the same class
				// that the factory creates.
				return typeof(TRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				// DataTable.NewRow ends up here, which is why the cast to the typed row in
				// AddClientHandlerRow is valid.
				return this.newRow(builder);
			}
		}

		/// <summary> A row of one of the tables; reading a column that holds DBNull throws a StrongTypingException. </summary>
		public abstract class ContextRow : DataRow
		{
			internal ContextRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			/// <summary>
			/// The property name is the column name, so renaming a property without renaming its
			/// column breaks both the getter and the setter.
			/// </summary>
			public Guid SysRowID { get => this.Get<Guid>(); set => this.Set(value); }

			public string RowMod { get => this.Get<string>(); set => this.Set(value); }

			/// <summary> The value of the column the calling property is named after. </summary>
			protected T Get<T>([CallerMemberName] string columnName = null)
			{
				// columnName is the name of the calling property, so Get works only from a
				// property named exactly like a column of the table.
				var value = this[columnName];
				if (value == DBNull.Value)
				{
					// Cells hold DBNull only when they were set to it, when a column has no
					// default, or when a row was filled through ItemArray; the defaults keep new
					// rows out of this branch.
					throw new StrongTypingException("The value for column '" + columnName + "' in table '" + this.Table.TableName + "' is DBNull.", null);
				}

				// This is an unboxing cast, so T must be the column's exact DataType: Get<int>
				// works on the int columns, but Get<decimal> on an int column would throw
				// InvalidCastException.
				return (T)value;
			}

			/// <summary> A date column reads DBNull as null instead of throwing. </summary>
			protected DateTime? GetDate([CallerMemberName] string columnName = null)
			{
				// The date columns are added without a default, so a new row holds DBNull in
				// Date01 to Date10, and this method returns null for them instead of throwing.
				return this.IsNull(columnName) ? null : (DateTime?)this[columnName];
			}

			protected void Set(object value, [CallerMemberName] string columnName = null)
			{
				// The value is written as it is; only the date setters turn null into DBNull
				// before calling this.
				this[columnName] = value;
			}
		}

		/// <summary> The BpmData table. </summary>
		public partial class BpmDataDataTable : ContextTable<BpmDataRow>
		{
			public BpmDataDataTable()
				: base("BpmData", builder => new BpmDataRow(builder))
			{
				// The constructor adds Password and ButtonValue first, then the numbered blocks,
				// then the system columns, so the properties of BpmDataRow have to match the names
				// that Numbered produces.
				this.AddColumns(typeof(string), string.Empty, "Password");
				this.AddColumns(typeof(int), 0, "ButtonValue");
				this.AddColumns(typeof(string), string.Empty, Numbered("Character", 20));
				this.AddColumns(typeof(decimal), 0m, Numbered("Number", 20));
				// A null default leaves the date columns with DBNull, which GetDate reads as null.
				this.AddColumns(typeof(DateTime), null, Numbered("Date", 10));
				this.AddColumns(typeof(bool), false, Numbered("Checkbox", 10));
				this.AddColumns(typeof(string), string.Empty, Numbered("ShortChar", 10));
				this.AddSystemColumns();
			}
		}

		/// <summary> A row of the BpmData table. </summary>
		public partial class BpmDataRow : ContextRow
		{
			internal BpmDataRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string Password { get => this.Get<string>(); set => this.Set(value); }
			public int ButtonValue { get => this.Get<int>(); set => this.Set(value); }
			public string Character01 { get => this.Get<string>(); set => this.Set(value); }
			public string Character02 { get => this.Get<string>(); set => this.Set(value); }
			public string Character03 { get => this.Get<string>(); set => this.Set(value); }
			public string Character04 { get => this.Get<string>(); set => this.Set(value); }
			public string Character05 { get => this.Get<string>(); set => this.Set(value); }
			public string Character06 { get => this.Get<string>(); set => this.Set(value); }
			public string Character07 { get => this.Get<string>(); set => this.Set(value); }
			public string Character08 { get => this.Get<string>(); set => this.Set(value); }
			public string Character09 { get => this.Get<string>(); set => this.Set(value); }
			public string Character10 { get => this.Get<string>(); set => this.Set(value); }
			public string Character11 { get => this.Get<string>(); set => this.Set(value); }
			public string Character12 { get => this.Get<string>(); set => this.Set(value); }
			public string Character13 { get => this.Get<string>(); set => this.Set(value); }
			public string Character14 { get => this.Get<string>(); set => this.Set(value); }
			public string Character15 { get => this.Get<string>(); set => this.Set(value); }
			public string Character16 { get => this.Get<string>(); set => this.Set(value); }
			public string Character17 { get => this.Get<string>(); set => this.Set(value); }
			public string Character18 { get => this.Get<string>(); set => this.Set(value); }
			public string Character19 { get => this.Get<string>(); set => this.Set(value); }
			public string Character20 { get => this.Get<string>(); set => this.Set(value); }
			public decimal Number01 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number02 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number03 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number04 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number05 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number06 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number07 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number08 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number09 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number10 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number11 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number12 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number13 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number14 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number15 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number16 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number17 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number18 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number19 { get => this.Get<decimal>(); set => this.Set(value); }
			public decimal Number20 { get => this.Get<decimal>(); set => this.Set(value); }
			/// <summary>
			/// A null date is stored as DBNull, so GetDate returns null again when it is read, e.g.
			/// Date01 = null, then Date01 == null.
			/// </summary>
			public DateTime? Date01 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date02 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date03 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date04 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date05 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date06 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date07 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date08 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date09 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public DateTime? Date10 { get => this.GetDate(); set => this.Set((object)value ?? DBNull.Value); }
			public bool Checkbox01 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox02 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox03 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox04 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox05 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox06 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox07 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox08 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox09 { get => this.Get<bool>(); set => this.Set(value); }
			public bool Checkbox10 { get => this.Get<bool>(); set => this.Set(value); }
			public string ShortChar01 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar02 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar03 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar04 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar05 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar06 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar07 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar08 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar09 { get => this.Get<string>(); set => this.Set(value); }
			public string ShortChar10 { get => this.Get<string>(); set => this.Set(value); }
		}

		/// <summary> The CallStack table. </summary>
		public partial class CallStackDataTable : ContextTable<CallStackRow>
		{
			public CallStackDataTable()
				: base("CallStack", builder => new CallStackRow(builder))
			{
				// Both columns are strings that default to "", so a new call-stack row reads ""
				// rather than throwing.
				this.AddColumns(typeof(string), string.Empty, "FullMethodName", "LevelType");
				this.AddSystemColumns();
			}
		}

		/// <summary> A row of the CallStack table. </summary>
		public partial class CallStackRow : ContextRow
		{
			internal CallStackRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string FullMethodName { get => this.Get<string>(); set => this.Set(value); }
			public string LevelType { get => this.Get<string>(); set => this.Set(value); }
		}

		/// <summary> The CallState table, keyed by StateId. </summary>
		public partial class CallStateDataTable : ContextTable<CallStateRow>
		{
			public CallStateDataTable()
				: base("CallState", builder => new CallStateRow(builder))
			{
				this.AddColumns(typeof(string), string.Empty, "StateId", "Value");
				this.AddSystemColumns();
				// Setting StateId as the primary key also makes it unique and non-null, so adding
				// a second row with the same StateId throws a ConstraintException.
				this.PrimaryKey = new[] { this.Columns["StateId"] };
			}
		}

		/// <summary> A row of the CallState table. </summary>
		public partial class CallStateRow : ContextRow
		{
			internal CallStateRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string StateId { get => this.Get<string>(); set => this.Set(value); }
			public string Value { get => this.Get<string>(); set => this.Set(value); }
		}

		/// <summary> The Client table. </summary>
		public partial class ClientDataTable : ContextTable<ClientRow>
		{
			public ClientDataTable()
				: base("Client", builder => new ClientRow(builder))
			{
				// Every Client column is a string that defaults to "", so a new row can be read
				// without any value being set first.
				this.AddColumns(typeof(string), string.Empty, "ClientType", "ProcessId", "AssemblyName", "CustomizationId", "CurrentUserId", "CurrentCompany", "CurrentPlant", "CGCCode");
				this.AddSystemColumns();
			}
		}

		/// <summary> A row of the Client table. </summary>
		public partial class ClientRow : ContextRow
		{
			internal ClientRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string ClientType { get => this.Get<string>(); set => this.Set(value); }
			public string ProcessId { get => this.Get<string>(); set => this.Set(value); }
			public string AssemblyName { get => this.Get<string>(); set => this.Set(value); }
			public string CustomizationId { get => this.Get<string>(); set => this.Set(value); }
			public string CurrentUserId { get => this.Get<string>(); set => this.Set(value); }
			public string CurrentCompany { get => this.Get<string>(); set => this.Set(value); }
			public string CurrentPlant { get => this.Get<string>(); set => this.Set(value); }
			public string CGCCode { get => this.Get<string>(); set => this.Set(value); }
		}

		/// <summary> The ClientHandler table, keyed by HandlerId. </summary>
		public partial class ClientHandlerDataTable : ContextTable<ClientHandlerRow>
		{
			public ClientHandlerDataTable()
				: base("ClientHandler", builder => new ClientHandlerRow(builder))
			{
				this.AddColumns(typeof(string), string.Empty, "HandlerId", "Data");
				this.AddColumns(typeof(bool), false, "ClientFeedback");
				this.AddSystemColumns();
				// HandlerId is the key, so each handler id may appear only once in the table.
				this.PrimaryKey = new[] { this.Columns["HandlerId"] };
			}

			public ClientHandlerRow AddClientHandlerRow(string HandlerId, string Data, bool ClientFeedback, Guid SysRowID, string RowMod)
			{
				// NewRow gives a ClientHandlerRow, because it runs through NewRowFromBuilder with
				// this table's factory.
				var row = (ClientHandlerRow)this.NewRow();
				// The array follows the order in which the constructor added the columns:
				// HandlerId, Data, ClientFeedback, then SysRowID and RowMod. Reordering those
				// AddColumns calls would put values into the wrong columns.
				row.ItemArray = new object[] { HandlerId, Data, ClientFeedback, SysRowID, RowMod };
				// Adding the row enforces the HandlerId key, so a duplicate id throws here and the
				// row is not added.
				this.Rows.Add(row);
				return row;
			}
		}

		/// <summary> A row of the ClientHandler table. </summary>
		public partial class ClientHandlerRow : ContextRow
		{
			internal ClientHandlerRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string HandlerId { get => this.Get<string>(); set => this.Set(value); }
			public string Data { get => this.Get<string>(); set => this.Set(value); }
			public bool ClientFeedback { get => this.Get<bool>(); set => this.Set(value); }
		}

		/// <summary> The InfoMessage table. </summary>
		public partial class InfoMessageDataTable : ContextTable<InfoMessageRow>
		{
			public InfoMessageDataTable()
				: base("InfoMessage", builder => new InfoMessageRow(builder))
			{
				this.AddColumns(typeof(string), string.Empty, "BO", "Method", "UserIdent", "Company", "Plant");
				// Version, DisplayMode and Severity are int columns, so their properties read them
				// with Get<int>; a different type argument would fail to unbox.
				this.AddColumns(typeof(int), 0, "Version", "DisplayMode", "Severity");
				this.AddColumns(typeof(string), string.Empty, "MessageText");
				// MessageText is added after the int columns, so it comes just before SysRowID and
				// RowMod in the column order.
				this.AddSystemColumns();
			}
		}

		/// <summary> A row of the InfoMessage table. </summary>
		public partial class InfoMessageRow : ContextRow
		{
			internal InfoMessageRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string BO { get => this.Get<string>(); set => this.Set(value); }
			public string Method { get => this.Get<string>(); set => this.Set(value); }
			public string UserIdent { get => this.Get<string>(); set => this.Set(value); }
			public string Company { get => this.Get<string>(); set => this.Set(value); }
			public string Plant { get => this.Get<string>(); set => this.Set(value); }
			public int Version { get => this.Get<int>(); set => this.Set(value); }
			public int DisplayMode { get => this.Get<int>(); set => this.Set(value); }
			public int Severity { get => this.Get<int>(); set => this.Set(value); }
			public string MessageText { get => this.Get<string>(); set => this.Set(value); }
		}
	}
}
