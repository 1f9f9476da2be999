// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System;
using System.Data;

namespace Ice.BO
{
	public partial class UpdExtFavoriteDataSet : DataSet
	{
		public UpdExtFavoriteDataSet()
		{
			this.DataSetName = "UpdExtFavoriteDataSet";
			this.Tables.Add(new FavFolderDataTable());
			this.Tables.Add(new FavItemsDataTable());
			this.Relations.Add(new DataRelation("FavFolderFavItems", new[] { this.FavFolder.Columns["UserID"], this.FavFolder.Columns["FolderSeq"] }, new[] { this.FavItems.Columns["UserID"], this.FavItems.Columns["FolderSeq"] }, false));
		}

		public FavFolderDataTable FavFolder
		{
			get { return (FavFolderDataTable)this.Tables["FavFolder"]; }
		}

		public FavItemsDataTable FavItems
		{
			get { return (FavItemsDataTable)this.Tables["FavItems"]; }
		}

		public partial class FavFolderDataTable : TypedTable<FavFolderRow>
		{
			public FavFolderDataTable()
				: base("FavFolder")
			{
				this.Column<string>("UserID");
				this.Column<int>("FolderSeq");
				this.Column<string>("Description");
				this.Column<bool>("AutoLoadContents");
				this.Column<bool>("AutoLoadSessionChange");
				this.Column<int>("YPos");
				this.Column<Guid>("SysRowID");
				this.Column<long>("SysRevID");
				this.Column<string>("RowMod");
				this.Key("UserID", "FolderSeq");
			}

			public FavFolderRow NewFavFolderRow()
			{
				return (FavFolderRow)this.NewRow();
			}

			public void AddFavFolderRow(FavFolderRow row)
			{
				this.Rows.Add(row);
			}

			public FavFolderRow FindByUserIDFolderSeq(string userID, int folderSeq)
			{
				return this.FindByKey(userID, folderSeq);
			}

		}

		public partial class FavFolderRow : TypedRow
		{
			internal FavFolderRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string UserID
			{
				get { return this.Get<string>("UserID"); }
				set { this.Set("UserID", value); }
			}

			public int FolderSeq
			{
				get { return this.Get<int>("FolderSeq"); }
				set { this.Set("FolderSeq", value); }
			}

			public string Description
			{
				get { return this.Get<string>("Description"); }
				set { this.Set("Description", value); }
			}

			public bool AutoLoadContents
			{
				get { return this.Get<bool>("AutoLoadContents"); }
				set { this.Set("AutoLoadContents", value); }
			}

			public bool AutoLoadSessionChange
			{
				get { return this.Get<bool>("AutoLoadSessionChange"); }
				set { this.Set("AutoLoadSessionChange", value); }
			}

			public int YPos
			{
				get { return this.Get<int>("YPos"); }
				set { this.Set("YPos", value); }
			}

			public Guid SysRowID
			{
				get { return this.Get<Guid>("SysRowID"); }
				set { this.Set("SysRowID", value); }
			}

			public long SysRevID
			{
				get { return this.Get<long>("SysRevID"); }
				set { this.Set("SysRevID", value); }
			}

			public string RowMod
			{
				get { return this.Get<string>("RowMod"); }
				set { this.Set("RowMod", value); }
			}

			public FavItemsRow[] GetFavItemsRows()
			{
				return Array.ConvertAll(this.GetChildRows(this.Table.DataSet.Relations["FavFolderFavItems"]), r => (FavItemsRow)r);
			}
		}

		public partial class FavItemsDataTable : TypedTable<FavItemsRow>
		{
			public FavItemsDataTable()
				: base("FavItems")
			{
				this.Column<string>("UserID");
				this.Column<int>("FolderSeq");
				this.Column<int>("ItemSeq");
				this.Column<string>("ItemType");
				this.Column<string>("ItemName");
				this.Column<string>("Description");
				this.Column<string>("MenuName");
				this.Column<string>("AppServerURL");
				this.Column<string>("CompanyID");
				this.Column<string>("PlantID");
				this.Column<int>("YPos");
				this.Column<Guid>("SysRowID");
				this.Column<long>("SysRevID");
				this.Column<string>("RowMod");
				this.Key("UserID", "FolderSeq", "ItemSeq");
			}

			public FavItemsRow NewFavItemsRow()
			{
				return (FavItemsRow)this.NewRow();
			}

			public void AddFavItemsRow(FavItemsRow row)
			{
				this.Rows.Add(row);
			}

			public FavItemsRow FindByUserIDFolderSeqItemSeq(string userID, int folderSeq, int itemSeq)
			{
				return this.FindByKey(userID, folderSeq, itemSeq);
			}

		}

		public partial class FavItemsRow : TypedRow
		{
			internal FavItemsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string UserID
			{
				get { return this.Get<string>("UserID"); }
				set { this.Set("UserID", value); }
			}

			public int FolderSeq
			{
				get { return this.Get<int>("FolderSeq"); }
				set { this.Set("FolderSeq", value); }
			}

			public int ItemSeq
			{
				get { return this.Get<int>("ItemSeq"); }
				set { this.Set("ItemSeq", value); }
			}

			public string ItemType
			{
				get { return this.Get<string>("ItemType"); }
				set { this.Set("ItemType", value); }
			}

			public string ItemName
			{
				get { return this.Get<string>("ItemName"); }
				set { this.Set("ItemName", value); }
			}

			public string Description
			{
				get { return this.Get<string>("Description"); }
				set { this.Set("Description", value); }
			}

			public string MenuName
			{
				get { return this.Get<string>("MenuName"); }
				set { this.Set("MenuName", value); }
			}

			public string AppServerURL
			{
				get { return this.Get<string>("AppServerURL"); }
				set { this.Set("AppServerURL", value); }
			}

			public string CompanyID
			{
				get { return this.Get<string>("CompanyID"); }
				set { this.Set("CompanyID", value); }
			}

			public string PlantID
			{
				get { return this.Get<string>("PlantID"); }
				set { this.Set("PlantID", value); }
			}

			public int YPos
			{
				get { return this.Get<int>("YPos"); }
				set { this.Set("YPos", value); }
			}

			public Guid SysRowID
			{
				get { return this.Get<Guid>("SysRowID"); }
				set { this.Set("SysRowID", value); }
			}

			public long SysRevID
			{
				get { return this.Get<long>("SysRevID"); }
				set { this.Set("SysRevID", value); }
			}

			public string RowMod
			{
				get { return this.Get<string>("RowMod"); }
				set { this.Set("RowMod", value); }
			}

			public FavFolderRow FavFolderRow
			{
				get { return (FavFolderRow)this.GetParentRow(this.Table.DataSet.Relations["FavFolderFavItems"]); }
			}
		}
	}
}
