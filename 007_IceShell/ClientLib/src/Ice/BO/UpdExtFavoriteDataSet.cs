// Hand-written typed DataSet: the tables, columns and finders the client code uses.
using System.Data;

namespace Ice.BO
{
	/// <summary>
	/// The favourites sent to UpdateExt: the tables of <see cref="FavoriteDataSet"/> under this
	/// DataSet's own name.
	/// </summary>
	public partial class UpdExtFavoriteDataSet : DataSet
	{
		public UpdExtFavoriteDataSet()
		{
			this.DataSetName = "UpdExtFavoriteDataSet";
			this.Tables.Add(new FavoriteDataSet.FavFolderDataTable());
			this.Tables.Add(new FavoriteDataSet.FavItemsDataTable());
			this.Relations.Add(new DataRelation("FavFolderFavItems", new[] { this.FavFolder.Columns["UserID"], this.FavFolder.Columns["FolderSeq"] }, new[] { this.FavItems.Columns["UserID"], this.FavItems.Columns["FolderSeq"] }, false));
		}

		public FavoriteDataSet.FavFolderDataTable FavFolder
		{
			get { return (FavoriteDataSet.FavFolderDataTable)this.Tables["FavFolder"]; }
		}

		public FavoriteDataSet.FavItemsDataTable FavItems
		{
			get { return (FavoriteDataSet.FavItemsDataTable)this.Tables["FavItems"]; }
		}
	}
}
