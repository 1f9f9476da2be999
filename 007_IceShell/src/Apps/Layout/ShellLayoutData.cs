/*
 * Bundles a layout ID with its home page, user options and favorites datasets. It is built either
 * from existing dataset objects or by parsing XML strings taken from the first row of a
 * ShellLayoutDataSet. An empty layout ID marks the instance as empty, and the parameterless
 * constructor produces such an instance with new empty datasets. The properties are get-only, so
 * the dataset objects are fixed at construction, though their rows can still change.
 */
using System.IO;
using Ice.BO;
using Ice.Lib;

namespace IceShell.Apps.Layout
{
    /// <summary>
    /// Class that manages data portion of the HomeTile for a persisted layout.
    /// </summary>
    public class ShellLayoutData
    {
        #region Properties
        /// <summary>
        /// The ID of the layout.
        /// </summary>
        public string LayoutID { get; }
        /// <summary>
        /// The home page data.
        /// </summary>
        public Ice.BO.HomePageDataSet HomePageData { get;}
        /// <summary>
        /// The user options/appearance data.
        /// </summary>
        public Ice.BO.UserOptionsDataSet UserOptionsData { get;}
        /// <summary>
        /// The user favorites data.
        /// </summary>
        public Ice.BO.FavoriteDataSet FavoritesData { get; }
        /// <summary>
        /// Returns a bool indicating whether the layout ID is empty.
        /// </summary>
        public bool IsEmpty
        {
            // Null, empty and whitespace-only IDs all count as empty.
            get { return string.IsNullOrWhiteSpace(LayoutID); }
        }
        #endregion

        #region Constructors
        public ShellLayoutData() : this("", new Ice.BO.HomePageDataSet(), new Ice.BO.UserOptionsDataSet(), new Ice.BO.FavoriteDataSet())
        { }

        /// <summary>
        /// Stores the given dataset references as they are, so the caller and this instance share
        /// the same dataset objects.
        /// </summary>
        private ShellLayoutData(string layoutId, Ice.BO.HomePageDataSet homePageData, 
            Ice.BO.UserOptionsDataSet userOptionsData, Ice.BO.FavoriteDataSet favoritesData)
        {
            this.LayoutID = layoutId;
            this.HomePageData = homePageData;
            this.UserOptionsData = userOptionsData;
            this.FavoritesData = favoritesData;
        }

        /// <summary>
        /// Each dataset is always created, so the properties are never null; a null or empty string
        /// leaves that dataset empty instead of reaching ReadXml.
        /// </summary>
        internal ShellLayoutData(string layoutId, string serializedHomePage = null,
            string serializedUserOptions = null, string serializedFavorites = null)
        {

            this.LayoutID = layoutId;
            HomePageData = new Ice.BO.HomePageDataSet();
            if (!string.IsNullOrEmpty(serializedHomePage))
            {
                HomePageData.ReadXml(new StringReader(serializedHomePage));
            }

            UserOptionsData = new Ice.BO.UserOptionsDataSet();
            if (!string.IsNullOrEmpty(serializedUserOptions))
            {
                UserOptionsData.ReadXml(new StringReader(serializedUserOptions));
            }

            FavoritesData = new Ice.BO.FavoriteDataSet();
            if (!string.IsNullOrEmpty(serializedFavorites))
            {
                FavoritesData.ReadXml(new StringReader(serializedFavorites));
            }
        }
        #endregion

        #region Static Methods

        public static ShellLayoutData CreateFromShellLayoutDataset(Ice.BO.ShellLayoutDataSet layoutDs)
        {
            // A null dataset, or one whose first table has no rows, yields an empty layout rather
            // than null.
            if (layoutDs == null || layoutDs.Tables[0].Rows.Count == 0)
            {
                return new ShellLayoutData();
            }
            // Only the first row is used; a failed cast or XML parse is shown to the user and null
            // is returned, so callers must handle null as well as an empty layout.
            try
            {
                var row = (Ice.BO.ShellLayoutDataSet.ShellLayoutRow)layoutDs.ShellLayout.Rows[0];
                return new ShellLayoutData(row.LayoutID, row.ShellHomePage,
                    row.ShellUserOptions, row.FavoriteItems);
            }
            catch (System.Exception ex)
            {
                ExceptionBox.Show(ex);
                return null;
            }
        }

        public static ShellLayoutData CreateFromDatasets(string layoutId,
            Ice.BO.HomePageDataSet homePageData, Ice.BO.UserOptionsDataSet userOptionsData,
            Ice.BO.FavoriteDataSet favoritesData)
        {
            return new ShellLayoutData(layoutId, homePageData, userOptionsData, favoritesData);
        }
        #endregion
    }
}
