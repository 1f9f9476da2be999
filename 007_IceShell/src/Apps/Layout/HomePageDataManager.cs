using System;
using System.Linq;
using Ice.Lib;
using IceShell.Apps.Adapters;
using IceShell.Resources;
using System.Data;

namespace IceShell.Apps.Layout
{
    /// <summary>
    /// Class that manages the HomePageData (get from,  
    /// create new, update, etc.).
    /// </summary>
    public class HomePageDataManager
    {
        #region Member Variables

        private Ice.BO.HomePageDataSet homePageData;
        private readonly IShellLayoutBOWrapper shellLayoutBOWrapper;
        private readonly SessionManager sessionManager;

        #endregion

        #region Constructors

        public HomePageDataManager(IShellLayoutBOWrapper layoutBOWrapper, SessionManager sessionManager)
        {
            this.shellLayoutBOWrapper = layoutBOWrapper;
            this.sessionManager = sessionManager;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the cached dataset's XML; throws if no data has been loaded or reloaded yet,
        /// since the field starts null.
        /// </summary>
        internal string GetHomePageDataAsXmlString()
        {
            return homePageData.GetXml();
        }

        /// <summary>
        /// Marks every group and tile row as updated before handing out the same instance, so the
        /// export carries RowMod values and changes the live data.
        /// </summary>
        internal Ice.BO.HomePageDataSet GetHomePageDatasetForExport()
        {
            SetRowMod();
            return homePageData;
        }

        /// <summary>
        /// Loads from the server only on first use; later calls return the cached dataset until
        /// ResetData clears it.
        /// </summary>
        internal Ice.BO.HomePageDataSet GetHomePageData(HomePageAdapter homePageAdapter)
        {
            if (homePageData != null)
            {
                return homePageData;
            }

            // A load with no tiles, including no server data, lets the adapter fill in default
            // content on the fresh empty dataset.
            if (!LoadHomePageData())
            {
                homePageAdapter.ResetData(homePageData);
            }

            return homePageData;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Update the current HomePage data on the server
        /// </summary>
        public void Update()
        {
            try
            {
                // AcceptChanges runs before SetRowMod, so row states are reset and the server sees
                // the RowMod flags set here rather than DataRow states.
                homePageData.AcceptChanges();
                SetRowMod();
                Ice.Core.Session sessionFromCache = BaseApp.SessionMgr.SessionCache.CurrentSession;

                shellLayoutBOWrapper.CallBOMethod(bo =>
                    bo.UpdateHomePageForUser(HomePageType.GetCurrentHomepageType(),
                        HomePageType.GetCurrentHomepageSubType(sessionManager.WebHomePageMode),
                        HomePageType.GetCurrentPersonalLayoutID(sessionManager.WebHomePageMode),
                        homePageData));
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex, Strings.HomePageUpdateFailed);
            }
        }
        /// <summary>
        /// Creates a new home page tile group row in the current home page data.
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public Ice.BO.HomePageDataSet.HomeTileGroupRow CreateNewHomeTileGroupRow(string title)
        {
            Ice.BO.HomePageDataSet.HomeTileGroupRow newHomeTileGroupRow = homePageData.HomeTileGroup.NewHomeTileGroupRow();
            // GroupID and Sequence are both one more than the current maximum in the table, so an
            // empty table gives 0 for each.
            newHomeTileGroupRow.GroupID = GetNextAutoincrementValueForHomeTileGroup(homePageData.HomeTileGroup, "GroupID");
            // Throws if title is null; surrounding whitespace is dropped.
            newHomeTileGroupRow.Title = title.Trim();
            newHomeTileGroupRow.Sequence = GetNextAutoincrementValueForHomeTileGroup(homePageData.HomeTileGroup, "Sequence");
            newHomeTileGroupRow.IsFaveDefault = false;
            homePageData.HomeTileGroup.Rows.Add(newHomeTileGroupRow);
            return newHomeTileGroupRow;
        }
        /// <summary>
        /// Returns the autoincrement value for a column in the HomePageDataset.HomeTileGroup table using
        /// the highest current value for that column as the base.
        /// </summary>
        /// <param name="groupTable">The HomeTileGroup table from which to auto increment.</param>
        /// <param name="autoIncrementColumnName">The column name on which to base the autoincrement.</param>
        /// <returns></returns>
        internal static int GetNextAutoincrementValueForHomeTileGroup(Ice.BO.HomePageDataSet.HomeTileGroupDataTable groupTable, string autoIncrementColumnName)
        {
            // Reads the named column by name and casts it to int, so the column must exist and
            // hold non-null ints. Example: values 0, 2 and 5 give 6; no rows give -1 + 1 = 0. Gaps
            // are never reused.
            return groupTable.
                Cast<Ice.BO.HomePageDataSet.HomeTileGroupRow>().
                Select(groupRow => (int)groupRow[autoIncrementColumnName]).DefaultIfEmpty(-1).Max() + 1;
        }


        /// <summary>
        /// Creates a new home page tile row in the current home page data.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="tileType"></param>
        /// <returns></returns>
        public Ice.BO.HomePageDataSet.HomeTileRow CreateNewHomeTileRow(int groupID, string tileType)
        {
            Ice.BO.HomePageDataSet.HomeTileRow newHomeTileRow = homePageData.HomeTile.NewHomeTileRow();
            newHomeTileRow.GroupID = groupID;
            // TileID is unique across all groups, while Sequence restarts per group.
            newHomeTileRow.TileID = GetNextHomeTileId(homePageData.HomeTile);
            newHomeTileRow.Sequence = GetNextHomeTileSequence(homePageData.HomeTile, groupID);
            newHomeTileRow.Type = tileType;
            homePageData.HomeTile.AddHomeTileRow(newHomeTileRow);
            return newHomeTileRow;
        }

        /// <summary>
        /// Gets the maximum value for the tile record autoincrement (TileID field) 
        /// using the provided table.  Use -1 as a starting point when none of the rows 
        /// provide a value to work with (so that in that case new TileID is 0).  To auto increment 
        /// generate a number larger than this.
        /// </summary>
        /// <param name="tileTable">The HomePageDataset.HomeTile table.</param>
        /// <returns></returns>
        internal static int GetNextHomeTileId(Ice.BO.HomePageDataSet.HomeTileDataTable tileTable)
        {
            return tileTable.
                Cast<Ice.BO.HomePageDataSet.HomeTileRow>().
                Select(tileRow => tileRow.TileID).
                DefaultIfEmpty(-1).
                Max() + 1;
        }

        /// <summary>
        /// Gets the maximum value for the tile record autoincrement (Sequence field).
        /// Use -1 as a starting point when none of the rows 
        /// provide a value to work with (so that in that case new Sequence is 0).  To auto increment 
        /// generate a number larger than this.
        /// </summary>
        /// <param name="tileTable">The HomePageDataset.HomeTile table.</param>
        /// <param name="groupId">The ID of the group for which to generate the number.</param>
        /// <returns></returns>
        internal static int GetNextHomeTileSequence(Ice.BO.HomePageDataSet.HomeTileDataTable tileTable, int groupId)
        {
            // Only tiles of the given group count. Example: group 3 holding sequences 0 and 1
            // gives 2, and an unused group gives 0.
            return tileTable.
                Cast<Ice.BO.HomePageDataSet.HomeTileRow>().
                Where(tileRow => tileRow.GroupID == groupId).
                Select(tileRow => tileRow.Sequence).
                DefaultIfEmpty(-1).
                Max() + 1;
        }

        /// <summary>
        /// Always replaces the cached dataset, even when the server returns nothing, so callers see
        /// an empty dataset rather than null. Returns true only when tiles were loaded.
        /// </summary>
        internal bool LoadHomePageData()
        {
            homePageData = new Ice.BO.HomePageDataSet();
            Ice.Core.Session sessionFromCache = BaseApp.SessionMgr.SessionCache.CurrentSession;

            string noAccessWarning = null;

            Ice.BO.HomePageDataSet homePageDataFromDB =
                shellLayoutBOWrapper.CallBOMethod(bo =>
                bo.GetHomePageForUser(HomePageType.GetCurrentHomepageType(),
                    HomePageType.GetCurrentHomepageSubType(sessionManager.WebHomePageMode),
                    HomePageType.GetCurrentPersonalLayoutID(sessionManager.WebHomePageMode), ref noAccessWarning));

            // Shows the server's no-access text but continues with whatever data came back.
            if (!String.IsNullOrEmpty(noAccessWarning))
            {
                LormevexMessageBox.Show(noAccessWarning, Strings.NoAccessToLayout);
            }

            // Data that has groups but no tiles counts as empty and is not merged.
            if (homePageDataFromDB != null && homePageDataFromDB.HomeTile.Rows.Count > 0)
            {
                // preserveChanges is false, so incoming values overwrite any matching rows.
                homePageData.Merge(homePageDataFromDB, false);

                return homePageData.HomeTile.Rows.Count > 0;
            }
            else
                return false;
        }

        private void SetRowMod()
        {
            // Get the RowMod info
            foreach (var row in homePageData.HomeTileGroup.Rows)
                LayoutManager.SetUpdatedRowModOnRow((Ice.BO.HomePageDataSet.HomeTileGroupRow)row);

            foreach (var row in homePageData.HomeTile.Rows)
                LayoutManager.SetUpdatedRowModOnRow((Ice.BO.HomePageDataSet.HomeTileRow)row);
        }

        /// <summary>
        /// Replaces the contents while keeping the same dataset instance, so holders of the
        /// reference see the new layout.
        /// </summary>
        internal void ReloadHomePageDataFromDataset(Ice.BO.HomePageDataSet newHomePageData)
        {
            if (homePageData == null)
            {
                homePageData = new Ice.BO.HomePageDataSet();
            }
            // Clear the home page first (so that any data that shouldn't be there isn't).
            homePageData.Clear();
            // Merge the new layout's home page tiles//groups.
            homePageData.Merge(newHomePageData);
        }

        /// <summary>
        /// Repoints favourite tiles of type "V" from one folder sequence to another. It works on
        /// the given dataset or the cached one and does nothing if both are null.
        /// </summary>
        internal void UpdateFolderSeqForFavoriteTiles(int oldSeq, int newSeq, Ice.BO.HomePageDataSet hpDataset = null)
        {
            var hpData = hpDataset ?? this.homePageData;
            if (hpData == null)
                return;

            // The list is taken before the loop so that changing FavoriteFolderSeq does not alter
            // the query being enumerated.
            var tilesToUpdate = hpData.HomeTile.Cast<Ice.BO.HomePageDataSet.HomeTileRow>()
                .Where(row => row.Type == "V" && !row.IsFavoriteFolderSeqNull() && row.FavoriteFolderSeq == oldSeq)
                .ToList();

            tilesToUpdate
                .ForEach(row => { row.FavoriteFolderSeq = newSeq; });

        }

        internal void ResetData()
        {
            homePageData = null;
        }

        /// <summary>
        /// Parse home page dataset header tiles and find those
        /// that have image on path. Convert path to byte array.
        /// Store new image to image table by server and use it
        /// for current tiles << ImageRowID
        /// </summary>
        /// <param name="homePageData">HomePageDataset</param>
        internal bool ConvertImagesFromPathToBlob(Ice.BO.HomePageDataSet homePageData)
        {
            // Only "K" tiles shown as "I" that have a path but no image row yet are picked, so a
            // converted tile is never sent again.
            var headerTiles = homePageData.HomeTile.Cast<Ice.BO.HomePageDataSet.HomeTileRow>()
                .Where(tileRow => tileRow.Type == "K" && tileRow.DisplayType == "I" &&
                    tileRow.ImageRowID == Guid.Empty && !String.IsNullOrEmpty(tileRow.DisplayPath));

            bool newImage = false;
            byte[] blob;
            // transform all flat file paths to image row ids
            foreach (Ice.BO.HomePageDataSet.HomeTileRow tile in headerTiles)
            {
                // Reset for each tile so that a failed CreateImage leaves Guid.Empty and the tile
                // is left unchanged.
                Guid imageRowId = Guid.Empty;

                try
                {
                    imageRowId = sessionManager.ImageHelper.CreateImage(tile.DisplayPath,
                        sessionManager.CurrentCompanyID, sessionManager.CurrentTenantID, out blob);

                }
                catch (Exception exception)
                {
                    // A failed image is reported and skipped; the remaining tiles are still
                    // processed.
                    ExceptionBox.Show(exception, Strings.CannotLoadImageFromPath(tile.DisplayPath));
                }

                // Update the path with the image
                if (imageRowId != Guid.Empty)
                {
                    newImage = true;
                    tile.ImageRowID = imageRowId;
                    tile.DisplayPath = null; // imagePath is succesfully saved, so remove it
                }

            };

            // True when at least one tile now points to a stored image, which tells the caller the
            // data changed.
            return newImage;
        }
        #endregion
    }
}
