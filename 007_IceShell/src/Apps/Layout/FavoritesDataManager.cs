/*
 * Keeps the current user's favorite folders and their items in a FavoriteDataSet that is loaded on
 * first read, and writes changes back through a Favorite business object that is created on first
 * use. The first read fetches the user's stored rows. If no folder comes back, it seeds them from
 * the default layout through the injected replace callback, or else creates one empty folder.
 * ReplaceFavoritesDataset deletes the fetched rows, inserts the new set renumbered from 1, and
 * reloads the cache. ResetData clears the cache so the next read fetches again.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Ice.BO;

using Ice.Proxy.BO;
using Ice.Contracts;
using Ice.Lib.Framework;

using Ice.Lib.ExtensionMethods;
using System.Data;

namespace IceShell.Apps.Layout
{
	public class FavoritesDataManager
	{
		private FavoriteImpl _favoriteBO;
		private FavoriteImpl FavoriteBO
		{
			get
			{
				if (_favoriteBO == null)
				{
					// The business object is built once, from the initial session, and every later
					// call reuses it.
					_favoriteBO = WCFServiceSupport.CreateImpl<FavoriteImpl>(BaseApp.SessionMgr.SessionCache.InitialSession, FavoriteImpl.UriPath);
				}
				return _favoriteBO;
			}
		}

		private FavoriteDataSet favoriteDS = null;

		private readonly Func<ShellLayoutData> getDefaultLayout;
		private readonly Action<FavoriteDataSet, HomePageDataSet> replaceFavoritesInDatasetAndHomePage;

		/// <summary>
		/// Reading this property loads the data set on first use. UpdateFavorites and SaveFavorites
		/// read the field directly, so they see null until this property or GetFavoriteDS has run.
		/// </summary>
		private FavoriteDataSet FavoriteMenuData
		{
			get
			{
				if (favoriteDS == null)
				{
					GetFavoriteDS();
				}

				return favoriteDS;
			}
		}

		internal bool HasFavItems
		{
			get { return FavoriteMenuData.FavItems.Count > 0; }
		}

		/// <summary>
		/// Seeding the field here means FavoriteMenuData skips its first server fetch.
		/// </summary>
		internal FavoritesDataManager(FavoriteDataSet favoritesDataSet, Func<ShellLayoutData> getDefaultLayout, Action<FavoriteDataSet, HomePageDataSet> replaceFavoritesInDatasetAndHomePage)
			: this(getDefaultLayout, replaceFavoritesInDatasetAndHomePage)
		{
			favoriteDS = favoritesDataSet;
		}

		public FavoritesDataManager(Func<ShellLayoutData> getDefaultLayout, Action<FavoriteDataSet, HomePageDataSet> replaceFavoritesInDatasetAndHomePage)
		{
			this.getDefaultLayout = getDefaultLayout;
			this.replaceFavoritesInDatasetAndHomePage = replaceFavoritesInDatasetAndHomePage;
		}

		internal void UpdateFavorites()
		{
			// Unlike SaveFavorites, this sends the set even with no pending changes, then accepts
			// changes so its rows count as unchanged afterward.
			FavoriteBO.Update(favoriteDS);
			favoriteDS?.AcceptChanges();
		}

		internal void SaveFavorites()
		{
			if (favoriteDS != null && favoriteDS.HasChanges())
			{
				FavoriteBO.Update(favoriteDS);
			}
		}

		//test access to Favorite BO for another attempt at setting up local Favorites DB if it won't create it the first time
		internal bool TestAccessToFavoriteBO()
		{
			try
			{
				FavoriteDataSet ds = new FavoriteDataSet();
				// An empty data set exercises the service without changing any rows; any exception
				// is shown to the user and reported as false.
				FavoriteBO.Update(ds);
				return true;
			}
			catch (Exception exc)
			{
				Ice.Lib.ExceptionBox.Show(exc);
			}
			return false;
		}

		private FavoriteDataSet GetCurrentFavorites()
		{
			string userId = BaseApp.SessionMgr.UserID;
			// Single quotes in the user ID are doubled so the value stays inside the literal, e.g.
			// O'Neil becomes 'O''Neil'.
			string whereClause = "UserId = '" + userId?.Replace("'", "''") + "' by yPos";
			bool morePages;
			// The page arguments are passed as zero and the morePages result is ignored.
			return FavoriteBO.GetRows(whereClause, "", 0, 0, out morePages);
		}

		internal void GetFavoriteDS()
		{
			favoriteDS = GetCurrentFavorites();
			// Seeding happens only when the folder table is empty; stored items alone do not
			// prevent it.
			if (favoriteDS.FavFolder.Rows.Count == 0)
			{
				// Get favorites
				FavoriteDataSet startFavDS = GetDefaultFavorites(getDefaultLayout);

				if (startFavDS.FavFolder.Rows.Count > 0)
				{
					// Replace Favorites with the data received. Don't replace Apps in HomePage
					replaceFavoritesInDatasetAndHomePage(startFavDS, null);
				}
				else
				{
					// Empty Folder
					CreateNewEmptyFavFolder();
				}
			}
		}

		private void CreateNewEmptyFavFolder()
		{
			// Initialize New Item
			FavoriteBO.GetNewFavFolder(this.favoriteDS, BaseApp.SessionMgr.UserID);

			// This runs only when the set had no folders, so index 0 is the folder just created.
			FavoriteDataSet.FavFolderRow row = this.favoriteDS.FavFolder[0];
			row.Description = Resources.Strings.App_HomePage_Favorites;
			row.FolderSeq = 1;
			row.AutoLoadContents = false;
			row.AutoLoadSessionChange = false;
			this.FavoriteBO.Update(this.favoriteDS);
		}
		
		// Returns a favorites data set based on the xml contained within the default layout for the startup company
		internal static FavoriteDataSet GetDefaultFavorites(Func<ShellLayoutData> getDefaultLayout)
		{
			return getDefaultLayout().FavoritesData;
		}

		internal string GetFavoritesDataAsXmlString()
		{
			return FavoriteMenuData.GetXml();
		}

		internal Dictionary<int, int> ReplaceFavoritesDataset(FavoriteDataSet newFavds)
		{
			// Maps an old folder seq to its new seq, only for folders whose number changed. Null
			// means null input or a failure; an empty map means nothing was renumbered.
			var renumberedFolderSeqs = new Dictionary<int, int>();

			if (newFavds == null)
				return null;

			try
			{
				string userId = BaseApp.SessionMgr.UserID;
				FavoriteDataSet currentFavDs = GetCurrentFavorites();

				//To delete existing, mark as deleted
				bool hasFavorites = false;
				// The same set carries the deletes now and is reused for the inserts below.
				UpdExtFavoriteDataSet deleteFaves = new UpdExtFavoriteDataSet();
				deleteFaves.EnforceConstraints = false;
				foreach (FavoriteDataSet.FavFolderRow folderRow in currentFavDs.FavFolder)
				{
					// OR-ing with true simply sets the flag.
					hasFavorites |= true;
					folderRow.RowMod = "[Delete]";
					deleteFaves.FavFolder.ImportRow(folderRow);
					//delete items of folder
					foreach (FavoriteDataSet.FavItemsRow itemRow in folderRow.GetFavItemsRows())
					{
						itemRow.RowMod = "[Delete]";
						deleteFaves.FavItems.ImportRow(itemRow);
					}
				}
				bool deletesToProcess;
				// The delete call is skipped when the user has no stored folders.
				if (hasFavorites)
					FavoriteBO.UpdateExt(deleteFaves, false, true, out deletesToProcess);

				//Load new rows- Delete was Out of Scope error
				newFavds.EnforceConstraints = false;

				int newFolderSeq = 1;
				hasFavorites = false;
				// Folders are taken in FolderSeq order so renumbering keeps their relative order,
				// e.g. seqs 2, 5, 9 become 1, 2, 3 and the map gets 2→1, 5→2, 9→3.
				var ordFavSets = from row in newFavds.FavFolder.Cast<FavoriteDataSet.FavFolderRow>()
				                 orderby row.FolderSeq
				                 select row;

				//go through all new rows
				foreach (FavoriteDataSet.FavFolderRow folderRow in ordFavSets)
				{
					hasFavorites = true;

					// The child rows are fetched here, before FolderSeq is rewritten below; only
					// the sorting waits until the item loop runs.
					var itemRows = folderRow.GetFavItemsRows().OrderBy(row => row.ItemSeq);

					folderRow.UserID = userId;
					// An empty SysRowID and a zero SysRevID, together with RowMod "A", clear the
					// identity carried over from the source set.
					folderRow.SysRowID = Guid.Empty;
					folderRow.SysRevID = 0;

					//Key is the original Folder and Value is the New Folder seq
					if (folderRow.FolderSeq != newFolderSeq)
					{
						renumberedFolderSeqs.Add(folderRow.FolderSeq, newFolderSeq);
						folderRow.FolderSeq = newFolderSeq;
					}

					folderRow.RowMod = "A";
					deleteFaves.FavFolder.ImportRow(folderRow);

					// Item seqs restart at 1 in each folder in ItemSeq order, e.g. 3, 7 become 1,
					// 2; item renumbering is not reported in the returned map.
					int newItemSeq = 1;
					foreach (FavoriteDataSet.FavItemsRow itemRow in itemRows)
					{
						itemRow.FolderSeq = newFolderSeq;
						if (itemRow.ItemSeq != newItemSeq)
						{
							itemRow.ItemSeq = newItemSeq;
						}
						itemRow.UserID = userId;
						itemRow.SysRowID = Guid.Empty;
						itemRow.RowMod = "A";
						deleteFaves.FavItems.ImportRow(itemRow);

						newItemSeq++;
					}

					newFolderSeq++;
				}
				if (hasFavorites)
					FavoriteBO.UpdateExt(deleteFaves, false, true, out deletesToProcess);

				// The cache is reloaded from the server so it holds the rows as they were stored.
				favoriteDS = GetCurrentFavorites();
				return renumberedFolderSeqs;
			}
			catch (Exception exc)
			{
				// A failure gives the same null result as null input, even if the delete step was
				// already sent.
				Ice.Lib.ExceptionBox.Show(exc);
				return null;
			}
		}

		internal FavoriteDataSet.FavItemsRow GetNewFavoriteItem(int folderSeq)
		{
			FavoriteBO.GetNewFavItems(FavoriteMenuData, BaseApp.SessionMgr.UserID, folderSeq);
			// The new row is taken as the first row in Added state.
			return (FavoriteDataSet.FavItemsRow)favoriteDS.FavItems.Select(null, null, DataViewRowState.Added)[0];
		}

		internal FavoriteDataSet.FavFolderRow GetNewFavoriteFolder()
		{
			FavoriteBO.GetNewFavFolder(FavoriteMenuData, BaseApp.SessionMgr.UserID);
			return (FavoriteDataSet.FavFolderRow)favoriteDS.FavFolder.Select(null, null, DataViewRowState.Added)[0];
		}

		internal void ResetData()
		{
			favoriteDS = null;
		}

		internal FavoriteDataSet.FavFolderRow GetFavFolderRowForUserAndFolderSeq(string userId, int folderSeq)
		{
			return FavoriteMenuData.FavFolder.FindByUserIDFolderSeq(userId, folderSeq);
		}

		internal IEnumerable<FavoriteDataSet.FavFolderRow> GetAllFavFolderRowsOrderedByYPos(bool ascendingOrder)
		{
			return
				FavoriteMenuData.FavFolder.Cast<FavoriteDataSet.FavFolderRow>()
					.OrderBy(folderRow => ascendingOrder ? folderRow.YPos : -folderRow.YPos);
		}

		internal System.Data.DataRow[] GetFavItemsForFolderSeq(int folderSeq)
		{
			// The filter and sort use DataTable expression syntax: items of one folder, ordered by
			// yPos.
			return FavoriteMenuData.FavItems.Select("FolderSeq = " + folderSeq, "yPos");
		}

		internal FavoriteDataSet.FavItemsRow GetFavItemsRowForUserAndFolderSeqAndItemSeq(string userId, int folderSeq, int itemSeq)
		{
			return FavoriteMenuData.FavItems.FindByUserIDFolderSeqItemSeq(userId, folderSeq, itemSeq);
		}

		internal int GetNextAvailableYPos()
		{
			// Count minus one, e.g. 4 items gives 3, and an empty table gives -1.
			return FavoriteMenuData.FavItems.Rows.Count - 1;
		}

		internal int GetNextAvailableYPosGroup()
		{
			return FavoriteMenuData.FavFolder.Rows.Count - 1;
		}
	}
}
