using IceShell.Apps.Home;
using Ice.BO;
using System;
using System.Collections.Generic;
using System.Data;
using Ice.Core;

namespace IceShell.Apps.Adapters
{
    /// <summary>
    /// Collection of methods to access the home page API methods.
    /// </summary>
    public class HomePageAdapter
    {
        #region Home page manipulation and access

        /// <summary>
        /// Accessor property to the home page data.
        /// </summary>
        public HomePageDataSet HomePageData
        {
            // Fetched again on each access, with this adapter passed to the layout manager.
            get { return BaseApp.SessionMgr.LayoutManager.HomePageLayoutManager.GetHomePageData(this); }
        }

        /// <summary>
        /// Set the tile group title given an id of the group and a new title.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="title"></param>
        public void SetTileGroupTitle(int groupID, string title)
        {
            HomePageDataSet.HomeTileGroupRow row = HomePageData.HomeTileGroup.FindByGroupID(groupID);
            if (row != null)
            {
                row.Title = title;
                // Edits are saved only when the row exists. An unknown group id is a silent no-op.
                UpdateHomePageData();
            }
        }

        /// <summary>
        /// Add a new tile group given the title of the new tile.
        /// </summary>
        /// <param name="title"></param>
        public HomePageDataSet.HomeTileGroupRow AddTileGroup(string title)
        {
            HomePageDataSet.HomeTileGroupRow newRow;
            // Throws when the title is null because Trim is called on it.
            newRow = BaseApp.SessionMgr.LayoutManager.HomePageLayoutManager.CreateNewHomeTileGroupRow(title.Trim());
            UpdateHomePageData();
            return newRow;
        }

        /// <summary>
        /// Gets the Favorites tile group. 
        /// Creates it if it doesn't exist.
        /// </summary>
        /// <returns></returns>
        public HomePageDataSet.HomeTileGroupRow GetFavoritesTileGroup()
        {
            HomePageDataSet.HomeTileGroupRow newRow;
            // Select filters on the IsFaveDefault column. When several groups match, the first one
            // is returned.
            DataRow[] rows = HomePageData.HomeTileGroup.Select("IsFaveDefault=true");
            if (rows.Length == 0)
            {
                newRow = this.AddTileGroup(IceShell.Resources.Strings.App_HomePage_Favorites);
                newRow.IsFaveDefault = true;
                UpdateHomePageData();
            }
            else
            {
                newRow = (HomePageDataSet.HomeTileGroupRow)rows[0];
            }
            return newRow;
        }

        /// <summary>
        /// Delete a tile group from the database.
        /// This first searches through child tiles and checks if they
        /// are favorites, which will determine if
        /// we delete an associated favorites folder
        /// </summary>
        /// <param name="tileGroupID"></param>
        public void DeleteTileGroup(int tileGroupID)
        {
            HomePageDataSet.HomeTileGroupRow row = HomePageData.HomeTileGroup.FindByGroupID(tileGroupID);
            // The filter string is built from an int, so it always parses as a number comparison.
            DataRow[] tileRows = HomePageData.HomeTile.Select("GroupID=" + tileGroupID.ToString());
            foreach (HomePageDataSet.HomeTileRow tileRow in tileRows)
            {
                // Removes the linked favorite folder only when the tile has a positive
                // FavoriteFolderSeq.
                if (!tileRow.IsFavoriteFolderSeqNull() && tileRow.FavoriteFolderSeq > 0)
                {
                    BaseApp.SessionMgr.MenuDataManager.RemoveFavoriteFolder(tileRow.FavoriteFolderSeq);
                }
                tileRow.Delete();
            }
            // Throws when the group id does not exist, but only after that group's tiles have been
            // deleted.
            row.Delete();
            UpdateHomePageData();
        }

        /// <summary>
        /// Delete a tile.
        /// </summary>
        /// <param name="tileGroupId"></param>
        /// <param name="tileID"></param>
        public void DeleteTile(int tileGroupId, int tileID)
        {
            HomePageDataSet.HomeTileRow row = HomePageData.HomeTile.FindByGroupIDTileID(tileGroupId, tileID);
            // An unknown group and tile pair throws here because the row is not null-checked.
            row.Delete();
            UpdateHomePageData();
        }

        /// <summary>
        /// Set the sequences of tiles based upon their positions in the given lists of tiles.
        /// </summary>
        /// <param name="tiles"></param>
        public void ResequenceTiles(List<Tile> tiles)
        {
            // A tile's sequence becomes its list index starting at 0. Tiles whose rows cannot be
            // found keep their old sequence.
            for (int i = 0; i <= tiles.Count - 1; i++)
            {
                HomePageDataSet.HomeTileRow row = HomePageData.HomeTile.FindByGroupIDTileID(tiles[i].Group.GroupID, tiles[i].TileID);
                if (row != null)
                    row.Sequence = i;
            }
            UpdateHomePageData();
        }

        /// <summary>
        /// Set the sequence of the tile group.
        /// </summary>
        /// <param name="tileGroupID"></param>
        /// <param name="sequence"></param>
        public void SetTileGroupSequence(int tileGroupID, int sequence)
        {
            HomePageDataSet.HomeTileGroupRow row = HomePageData.HomeTileGroup.FindByGroupID(tileGroupID);
            // The save runs even when the row is missing.
            if (row != null) row.Sequence = sequence;
            UpdateHomePageData();
        }

        /// <summary>
        /// Change the tile's group id.
        /// </summary>
        /// <param name="tileID"></param>
        /// <param name="oldTileGroupId"></param>
        /// <param name="newTileGroupId"></param>
        public void SetTileGroup(int tileID, int oldTileGroupId, int newTileGroupId)
        {
            HomePageDataSet.HomeTileRow row = HomePageData.HomeTile.FindByGroupIDTileID(oldTileGroupId, tileID);
            // Saves only when the group really changes. The tile is looked up under its old group
            // id.
            if (row != null && row.GroupID != newTileGroupId)
            {
                row.GroupID = newTileGroupId;
                UpdateHomePageData();
            }
        }

        /// <summary>
        /// Add a Favorites tile to the home page, give a specified group, size, and
        /// favorite folder seq.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="title"></param>
        /// <param name="color"></param>
        /// <param name="defaultSize"></param>
        /// <param name="maxSize"></param>
        /// <param name="favoriteFolderSeq"></param>
        /// <returns></returns>
        public HomePageDataSet.HomeTileRow AddFavoritesTile(int groupID, string title, string color,
                                                    TileSize defaultSize, TileSize maxSize, int favoriteFolderSeq)
        {
            // Type codes: V favorites, B BAQ, M metric, K link, G general.
            HomePageDataSet.HomeTileRow newRow = CreateNewTileRow("V", groupID, color, defaultSize, maxSize);
            newRow.FavoriteFolderSeq = favoriteFolderSeq;
            newRow.Title = title;
            UpdateHomePageData();
            return newRow;
        }

        /// <summary>
        /// Add a BAQ tile.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="color"></param>
        /// <param name="defaultSize"></param>
        /// <param name="maxSize"></param>
        /// <param name="baqId"></param>
        /// <param name="linkType"></param>
        /// <param name="path"></param>
        /// <param name="lineLinkType"></param>
        /// <param name="linePath"></param>
        /// <param name="columns"></param>
        /// <param name="refreshInterval"></param>
        /// <param name="baqContextColumn">Added 10.2.500, Combine comma separated column list control number/table symbol (no spaces)
        /// to get context from a select in list field. Example: QuoteHed__QuoteNum,SalesRepList__SalesRepCode</param>
        /// <returns></returns>
        public HomePageDataSet.HomeTileRow AddBaqTile(int groupID, string color,
                                                          TileSize defaultSize, TileSize maxSize,
                                                          string baqId, string linkType, string path,
                                                          string lineLinkType, string linePath,
                                                          string columns, double refreshInterval, string baqContextColumn = null)
        {
            HomePageDataSet.HomeTileRow newRow = CreateNewTileRow("B", groupID, color, defaultSize, maxSize);
            newRow.BaqId = baqId;
            newRow.LinkType = linkType;
            // Null strings are stored as empty strings for these columns. The metric and link
            // tiles below store the values as given.
            newRow.Path = (path != null) ? path : "";
            newRow.LineLinkType = lineLinkType;
            newRow.LinePath = (linePath != null) ? linePath : "";
            newRow.BaqColumnList = (columns != null) ? columns : "";
            newRow.RefreshInterval = (decimal)refreshInterval;
            newRow.BaqContextColumn = (baqContextColumn != null) ? baqContextColumn : "";

            UpdateHomePageData();
            return newRow;
        }

        /// <summary>
        /// Add a metric tile.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="color"></param>
        /// <param name="defaultSize"></param>
        /// <param name="maxSize"></param>
        /// <param name="baqId"></param>
        /// <param name="linkType"></param>
        /// <param name="path"></param>
        /// <param name="columns"></param>
        /// <param name="refreshInterval"></param>
        /// <param name="title"></param>
        /// <param name="aggName"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <param name="fontSize"></param>
        /// <param name="imageUrl"></param>
        /// <returns></returns>
        public HomePageDataSet.HomeTileRow AddMetricTile(int groupID, string color,
                                                         TileSize defaultSize, TileSize maxSize,
                                                         string baqId, string linkType, string path,
                                                         string columns, double refreshInterval, string title,
                                                         string aggName, string prefix, string suffix, double fontSize, string imageUrl)
        {
            HomePageDataSet.HomeTileRow newRow = CreateNewTileRow("M", groupID, color, defaultSize, maxSize);
            newRow.BaqId = baqId;
            newRow.LinkType = linkType;
            newRow.Path = path;
            newRow.Title = title;
            newRow.BaqColumnList = columns;
            newRow.RefreshInterval = (decimal)refreshInterval;
            newRow.MetricAggregate = aggName;
            newRow.MetricTextPrefix = prefix;
            newRow.MetricTextSuffix = suffix;
            newRow.MetricTextFontSize = (decimal)fontSize;
            newRow.MetricImage = imageUrl;
            UpdateHomePageData();
            return newRow;
        }

        /// <summary>
        /// Add a link tile.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="color"></param>
        /// <param name="defaultSize"></param>
        /// <param name="maxSize"></param>
        /// <param name="title"></param>
        /// <param name="path"></param>
        /// <param name="linkType"></param>
        /// <param name="displayType"></param>
        /// <param name="displayPath"></param>
        /// <param name="imageRowID"></param>
        /// <param name="refreshInterval"></param>
        /// <param name="company"></param>
        /// <param name="appserver"></param>
        /// <param name="plant"></param>
        /// <returns></returns>
        public Ice.BO.HomePageDataSet.HomeTileRow AddLinkTile(int groupID, string color,
                                                              TileSize defaultSize, TileSize maxSize,
                                                              string title, string path, string linkType,
                                                              string displayType, string displayPath, Guid imageRowID,
                                                              double refreshInterval, string company = null, string appserver = null, string plant = null)
        {
            HomePageDataSet.HomeTileRow newRow = CreateNewTileRow("K", groupID, color, defaultSize, maxSize);
            newRow.Title = title;
            newRow.Path = path;
            newRow.LinkType = linkType;
            newRow.DisplayType = displayType;
            newRow.DisplayPath = displayPath;
            newRow.ImageRowID = imageRowID;
            newRow.RefreshInterval = (decimal)refreshInterval;
            newRow.Company = company;
            newRow.Appserver = appserver;
            newRow.Plant = plant;

            UpdateHomePageData();
            return newRow;
        }

        /// <summary>
        /// Add a general tile.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="color"></param>
        /// <param name="defaultSize"></param>
        /// <param name="maxSize"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public Ice.BO.HomePageDataSet.HomeTileRow AddGeneralTile(int groupID, string color,
                                                                 TileSize defaultSize, TileSize maxSize, string type)
        {
            HomePageDataSet.HomeTileRow newRow = CreateNewTileRow("G", groupID, color, defaultSize, maxSize);
            newRow.Path = type;
            // Only the recents tile starts out expanded.
            if (type == "recents")
                newRow.ExpandedFlag = true;
            UpdateHomePageData();
            return newRow;
        }

        /// <summary>
        /// Change tile expanded property.
        /// </summary>
        /// <param name="tileGroupId"></param>
        /// <param name="tileID"></param>
        /// <param name="expandedFlg"></param>
        public void ChangeTileExpanded(int tileGroupId, int tileID, bool expandedFlg)
        {
            HomePageDataSet.HomeTileRow tileRow = HomePageData.HomeTile.FindByGroupIDTileID(tileGroupId, tileID);
            // Throws when the tile is not found. The save is skipped when the flag does not
            // change.
            if (tileRow.ExpandedFlag != expandedFlg)
            {
                tileRow.ExpandedFlag = expandedFlg;
                UpdateHomePageData();
            }
        }

        /// <summary>
        /// Create a new Tile and return it after adding it to the dataset.
        /// </summary>
        /// <param name="tileType"></param>
        /// <param name="groupID"></param>
        /// <param name="color"></param>
        /// <param name="defaultSize"></param>
        /// <param name="maxSize"></param>
        /// <returns></returns>
        private HomePageDataSet.HomeTileRow CreateNewTileRow(string tileType, int groupID, string color,
                                                             TileSize defaultSize, TileSize maxSize)
        {
            HomePageDataSet.HomeTileRow newTileRow;
            // The new row is created through the layout manager. Callers set the remaining fields
            // and then save it.
            newTileRow = BaseApp.SessionMgr.LayoutManager.HomePageLayoutManager.CreateNewHomeTileRow(groupID, tileType);
            newTileRow.Color = color;
            newTileRow.DefaultWidth = defaultSize.UnitsAcross;
            newTileRow.DefaultHeight = defaultSize.UnitsDown;
            newTileRow.MaxHeight = maxSize.UnitsDown;
            newTileRow.MaxWidth = maxSize.UnitsAcross;
            newTileRow.ExpandedFlag = false;
            return newTileRow;
        }

        /// <summary>
        /// To sync local dataset with server use this method.
        /// </summary>
        public void UpdateHomePageData()
        {
            // Changes are saved only when the personal layout can be unlocked. Otherwise edits
            // remain in the local dataset only.
            if (BaseApp.SessionMgr.LayoutManager.UnlockPersonalLayoutForUpdate())
            {
                BaseApp.SessionMgr.LayoutManager.HomePageLayoutManager.Update();
            }
        }

        #endregion Home page manipulation and access

        #region Reset to defaults 

        public void ResetData(HomePageDataSet homePageData = null)
        {
            // When a dataset is passed in, it is only used to enumerate the groups to delete.
            // Deletion and the new rows go through HomePageData.
            if (homePageData == null)
                homePageData = HomePageData;

            // Remove all tile groups. This will drop the tiles within them
            List<int> groupIDs = new List<int>();
            foreach (DataRow existingGroup in homePageData.HomeTileGroup.Rows)
            {
                if (existingGroup.RowState != DataRowState.Deleted)
                    groupIDs.Add(Convert.ToInt32(existingGroup["GroupID"]));
            }
            foreach (int groupID in groupIDs)
            {
                // Each tile group still present in the home page data
                HomePageDataSet.HomeTileGroupRow currentGroup = HomePageData.HomeTileGroup.FindByGroupID(groupID);
                if (currentGroup != null && currentGroup.RowState != DataRowState.Deleted)
                    DeleteTileGroup(groupID);
            }

            HomePageDataSet.HomeTileGroupRow groupRow;
            TileSize defSize, maxSize;

            // Create a first tile group with general (system) tiles in it.
            groupRow = AddTileGroup("");

            // Sizes are given in tile units, across then down. The recents tile starts 2 wide and
            // 1 high and can grow to 2 by 2.
            defSize = new TileSize(2, 1);
            maxSize = new TileSize(2, 2);
            AddGeneralTile(groupRow.GroupID, "FaveColor4", defSize, maxSize, "recents");

            // Add the Favorites tile group and favorite folders in that tile group.
            groupRow = AddTileGroup(FavTileGroupName);
            groupRow.IsFaveDefault = true;
            defSize = new TileSize(1, 1);
            maxSize = new TileSize(2, 3);
            List<FavoriteFolder> faveOfolders = BaseApp.SessionMgr.MenuDataManager.GetFavoriteFolders();
            foreach (FavoriteFolder folder in faveOfolders)
            {
                AddFavoritesTile(groupRow.GroupID, folder.Description, "FaveColor5", defSize, maxSize, folder.FolderSeq);
            }

            // Add a group with the general tiles.
            groupRow = AddTileGroup(IceShell.Resources.Strings.App_HomePage_Brironix);
            defSize = new TileSize(1, 1);
            maxSize = new TileSize(1, 1);
            AddGeneralTile(groupRow.GroupID, "FaveColor1", defSize, maxSize, "menu");
            AddGeneralTile(groupRow.GroupID, "FaveColor2", defSize, maxSize, "settings");
            AddGeneralTile(groupRow.GroupID, "FaveColor3", defSize, maxSize, "help");

            // Each add has already saved, so this last save also covers the IsFaveDefault change.
            UpdateHomePageData();
        }

        #endregion Reset to defaults

        public static readonly string FavTileGroupName = "Favorites";
    }
}
