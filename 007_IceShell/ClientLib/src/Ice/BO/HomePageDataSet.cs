// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class HomePageDataSet : DataSet
	{
		/// <summary>
		/// Builds both tables in this order. The HomeTileGroup and HomeTile properties find them
		/// again by the name each table passes to its base constructor, so if a name changes in one
		/// place and not the other, the property returns null.
		/// </summary>
		public HomePageDataSet()
		{
			// DataSetName is used as the root element name when this DataSet is written to or read
			// from XML.
			this.DataSetName = "HomePageDataSet";
			this.Tables.Add(new HomeTileGroupDataTable());
			this.Tables.Add(new HomeTileDataTable());
		}

		public HomeTileGroupDataTable HomeTileGroup
		{
			get { return (HomeTileGroupDataTable)this.Tables["HomeTileGroup"]; }
		}

		public HomeTileDataTable HomeTile
		{
			get { return (HomeTileDataTable)this.Tables["HomeTile"]; }
		}

		public partial class HomeTileGroupDataTable : TypedTable<HomeTileGroupRow>
		{
			/// <summary>
			/// Every column here is made with Column&lt;T&gt;, so a new row already reads GroupID
			/// 0, Title "", Sequence 0, IsFaveDefault false and RowMod "" before anything is set.
			/// </summary>
			public HomeTileGroupDataTable()
				: base("HomeTileGroup")
			{
				this.Column<int>("GroupID");
				this.Column<string>("Title");
				this.Column<int>("Sequence");
				this.Column<bool>("IsFaveDefault");
				this.Column<string>("RowMod");
				// Making GroupID the primary key makes it unique and non-null. Two rows added
				// without setting GroupID both carry the default 0, and adding the second one
				// fails on the key constraint.
				this.Key("GroupID");
			}

			/// <summary>
			/// NewRow goes through TypedTable.NewRowFromBuilder, which is why the cast to
			/// HomeTileGroupRow holds. The row is filled with the column defaults but stays
			/// detached until it is passed to Rows.Add.
			/// </summary>
			public HomeTileGroupRow NewHomeTileGroupRow()
			{
				return (HomeTileGroupRow)this.NewRow();
			}

			/// <summary>
			/// Goes through Rows.Find on the GroupID key and returns null when no row holds that
			/// value.
			/// </summary>
			public HomeTileGroupRow FindByGroupID(int groupID)
			{
				return this.FindByKey(groupID);
			}

		}

		public partial class HomeTileGroupRow : TypedRow
		{
			/// <summary>
			/// Being internal, rows are created only by their table. TypedTable.NewRowFromBuilder
			/// reaches this constructor by reflection with the non-public binding flag.
			/// </summary>
			internal HomeTileGroupRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			/// <summary>
			/// Each property reads through TypedRow.Get, which turns DBNull into "" for strings and
			/// into the type's zero value otherwise. Each writes through Set, which stores DBNull
			/// for a null value.
			/// </summary>
			public int GroupID
			{
				get { return this.Get<int>("GroupID"); }
				set { this.Set("GroupID", value); }
			}

			public string Title
			{
				get { return this.Get<string>("Title"); }
				set { this.Set("Title", value); }
			}

			public int Sequence
			{
				get { return this.Get<int>("Sequence"); }
				set { this.Set("Sequence", value); }
			}

			public bool IsFaveDefault
			{
				get { return this.Get<bool>("IsFaveDefault"); }
				set { this.Set("IsFaveDefault", value); }
			}

			public string RowMod
			{
				get { return this.Get<string>("RowMod"); }
				set { this.Set("RowMod", value); }
			}
		}

		public partial class HomeTileDataTable : TypedTable<HomeTileRow>
		{
			/// <summary>
			/// Columns made with Column&lt;T&gt; get a default ("" or the value type's zero).
			/// Columns added straight through Columns.Add (Title, Path, DisplayPath, LinkType,
			/// LinePath, LineLinkType, Color, Plant, BaqId, FavoriteFolderSeq, ImageBlob) have no
			/// default and hold DBNull in a new row. Exactly these columns get an Is…Null method on
			/// HomeTileRow.
			/// </summary>
			public HomeTileDataTable()
				: base("HomeTile")
			{
				this.Column<int>("GroupID");
				this.Column<int>("TileID");
				this.Column<int>("Sequence");
				this.Column<string>("Type");
				this.Columns.Add("Title", typeof(string));
				this.Columns.Add("Path", typeof(string));
				this.Columns.Add("DisplayPath", typeof(string));
				this.Column<string>("DisplayType");
				this.Columns.Add("LinkType", typeof(string));
				this.Columns.Add("LinePath", typeof(string));
				this.Columns.Add("LineLinkType", typeof(string));
				this.Columns.Add("Color", typeof(string));
				this.Column<string>("Company");
				this.Columns.Add("Plant", typeof(string));
				this.Column<string>("Appserver");
				this.Column<int>("DefaultHeight");
				this.Column<int>("DefaultWidth");
				this.Column<int>("MaxHeight");
				this.Column<int>("MaxWidth");
				this.Column<bool>("ExpandedFlag");
				this.Column<decimal>("RefreshInterval");
				// A new row holds Guid.Empty here, and 0m in RefreshInterval and
				// MetricTextFontSize, because Column<T> gives value types their zero value.
				this.Column<Guid>("ImageRowID");
				this.Columns.Add("BaqId", typeof(string));
				this.Column<string>("BaqColumnList");
				this.Column<string>("BaqContextColumn");
				this.Column<string>("MetricAggregate");
				this.Column<string>("MetricImage");
				this.Column<decimal>("MetricTextFontSize");
				this.Column<string>("MetricTextPrefix");
				this.Column<string>("MetricTextSuffix");
				this.Column<string>("WebProperties");
				this.Columns.Add("FavoriteFolderSeq", typeof(int));
				this.Columns.Add("ImageBlob", typeof(byte[]));
				this.Column<string>("RowMod");
				// The key is the pair (GroupID, TileID), so the same TileID may appear under
				// different groups. FindByGroupIDTileID passes its values in this same column
				// order.
				this.Key("GroupID", "TileID");
			}

			public HomeTileRow NewHomeTileRow()
			{
				return (HomeTileRow)this.NewRow();
			}

			/// <summary>
			/// Attaches a row made by NewHomeTileRow. Adding a row whose (GroupID, TileID) pair is
			/// already present fails on the key constraint, and so does adding a row that already
			/// belongs to a table.
			/// </summary>
			public void AddHomeTileRow(HomeTileRow row)
			{
				this.Rows.Add(row);
			}

			/// <summary>
			/// Rows.Find must match both values in key order and returns null otherwise. For
			/// example, (2, 5) finds the row with GroupID 2 and TileID 5, not one with GroupID 5
			/// and TileID 2.
			/// </summary>
			public HomeTileRow FindByGroupIDTileID(int groupID, int tileID)
			{
				return this.FindByKey(groupID, tileID);
			}

		}

		public partial class HomeTileRow : TypedRow
		{
			internal HomeTileRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public int GroupID
			{
				get { return this.Get<int>("GroupID"); }
				set { this.Set("GroupID", value); }
			}

			public int TileID
			{
				get { return this.Get<int>("TileID"); }
				set { this.Set("TileID", value); }
			}

			public int Sequence
			{
				get { return this.Get<int>("Sequence"); }
				set { this.Set("Sequence", value); }
			}

			public string Type
			{
				get { return this.Get<string>("Type"); }
				set { this.Set("Type", value); }
			}

			/// <summary>
			/// Title's getter returns "" both for a stored empty string and for DBNull, so this
			/// check is what tells the two apart.
			/// </summary>
			public bool IsTitleNull()
			{
				return this.IsNull("Title");
			}

			public string Title
			{
				get { return this.Get<string>("Title"); }
				set { this.Set("Title", value); }
			}

			public bool IsPathNull()
			{
				return this.IsNull("Path");
			}

			public string Path
			{
				get { return this.Get<string>("Path"); }
				set { this.Set("Path", value); }
			}

			public bool IsDisplayPathNull()
			{
				return this.IsNull("DisplayPath");
			}

			public string DisplayPath
			{
				get { return this.Get<string>("DisplayPath"); }
				set { this.Set("DisplayPath", value); }
			}

			public string DisplayType
			{
				get { return this.Get<string>("DisplayType"); }
				set { this.Set("DisplayType", value); }
			}

			public bool IsLinkTypeNull()
			{
				return this.IsNull("LinkType");
			}

			public string LinkType
			{
				get { return this.Get<string>("LinkType"); }
				set { this.Set("LinkType", value); }
			}

			public bool IsLinePathNull()
			{
				return this.IsNull("LinePath");
			}

			public string LinePath
			{
				get { return this.Get<string>("LinePath"); }
				set { this.Set("LinePath", value); }
			}

			public bool IsLineLinkTypeNull()
			{
				return this.IsNull("LineLinkType");
			}

			public string LineLinkType
			{
				get { return this.Get<string>("LineLinkType"); }
				set { this.Set("LineLinkType", value); }
			}

			public bool IsColorNull()
			{
				return this.IsNull("Color");
			}

			public string Color
			{
				get { return this.Get<string>("Color"); }
				set { this.Set("Color", value); }
			}

			public string Company
			{
				get { return this.Get<string>("Company"); }
				set { this.Set("Company", value); }
			}

			public bool IsPlantNull()
			{
				return this.IsNull("Plant");
			}

			public string Plant
			{
				get { return this.Get<string>("Plant"); }
				set { this.Set("Plant", value); }
			}

			public string Appserver
			{
				get { return this.Get<string>("Appserver"); }
				set { this.Set("Appserver", value); }
			}

			public int DefaultHeight
			{
				get { return this.Get<int>("DefaultHeight"); }
				set { this.Set("DefaultHeight", value); }
			}

			public int DefaultWidth
			{
				get { return this.Get<int>("DefaultWidth"); }
				set { this.Set("DefaultWidth", value); }
			}

			public int MaxHeight
			{
				get { return this.Get<int>("MaxHeight"); }
				set { this.Set("MaxHeight", value); }
			}

			public int MaxWidth
			{
				get { return this.Get<int>("MaxWidth"); }
				set { this.Set("MaxWidth", value); }
			}

			public bool ExpandedFlag
			{
				get { return this.Get<bool>("ExpandedFlag"); }
				set { this.Set("ExpandedFlag", value); }
			}

			public decimal RefreshInterval
			{
				get { return this.Get<decimal>("RefreshInterval"); }
				set { this.Set("RefreshInterval", value); }
			}

			/// <summary>
			/// Reads Guid.Empty both when the column was never set and when it holds DBNull.
			/// </summary>
			public Guid ImageRowID
			{
				get { return this.Get<Guid>("ImageRowID"); }
				set { this.Set("ImageRowID", value); }
			}

			public bool IsBaqIdNull()
			{
				return this.IsNull("BaqId");
			}

			public string BaqId
			{
				get { return this.Get<string>("BaqId"); }
				set { this.Set("BaqId", value); }
			}

			public string BaqColumnList
			{
				get { return this.Get<string>("BaqColumnList"); }
				set { this.Set("BaqColumnList", value); }
			}

			public string BaqContextColumn
			{
				get { return this.Get<string>("BaqContextColumn"); }
				set { this.Set("BaqContextColumn", value); }
			}

			public string MetricAggregate
			{
				get { return this.Get<string>("MetricAggregate"); }
				set { this.Set("MetricAggregate", value); }
			}

			public string MetricImage
			{
				get { return this.Get<string>("MetricImage"); }
				set { this.Set("MetricImage", value); }
			}

			public decimal MetricTextFontSize
			{
				get { return this.Get<decimal>("MetricTextFontSize"); }
				set { this.Set("MetricTextFontSize", value); }
			}

			public string MetricTextPrefix
			{
				get { return this.Get<string>("MetricTextPrefix"); }
				set { this.Set("MetricTextPrefix", value); }
			}

			public string MetricTextSuffix
			{
				get { return this.Get<string>("MetricTextSuffix"); }
				set { this.Set("MetricTextSuffix", value); }
			}

			public string WebProperties
			{
				get { return this.Get<string>("WebProperties"); }
				set { this.Set("WebProperties", value); }
			}

			public bool IsFavoriteFolderSeqNull()
			{
				return this.IsNull("FavoriteFolderSeq");
			}

			/// <summary>
			/// When the column is DBNull the getter returns 0, the same as a stored 0, so callers
			/// check IsFavoriteFolderSeqNull first. The setter always stores a number.
			/// </summary>
			public int FavoriteFolderSeq
			{
				get { return this.Get<int>("FavoriteFolderSeq"); }
				set { this.Set("FavoriteFolderSeq", value); }
			}

			public bool IsImageBlobNull()
			{
				return this.IsNull("ImageBlob");
			}

			/// <summary>
			/// Returns null when the column is DBNull, because default(byte[]) is null and Get only
			/// maps DBNull to "" for strings.
			/// </summary>
			public byte[] ImageBlob
			{
				get { return this.Get<byte[]>("ImageBlob"); }
				set { this.Set("ImageBlob", value); }
			}

			public string RowMod
			{
				get { return this.Get<string>("RowMod"); }
				set { this.Set("RowMod", value); }
			}
		}
	}
}
