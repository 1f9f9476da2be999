/*
 * Keeps the in-memory user options dataset for layouts, with rows keyed by company ID and a row
 * with an empty company ID used as the fallback. The dataset is loaded from and saved to the
 * server through the shell layout wrapper, using the current home page type, subtype and personal
 * layout ID. Row lookup, creation and deletion are available on the held dataset and, through
 * static overloads, on any dataset passed in. Before saving or exporting, each row gets its
 * row-mod marker set through LayoutManager, and logo file paths can be converted into stored
 * images referenced by row ID.
 */
using System;
using System.Data;
using System.Linq;
using Ice.Core;
using Ice.Lib;
using IceShell.Apps.Adapters;
using IceShell.Resources;

namespace IceShell.Apps.Layout
{
    /// <summary>
    /// Class that the UserOptions data that is displayed and managed for layouts.  This also includes
    /// persistence/retrieval of this data.
    /// </summary>
    public class UserOptionsDataManager
    {
        #region Constants
        private const string OPTIONS_ID = "ShellUserOptions";
        #endregion

        #region Member Variables
        /// <summary>
        /// Starts as an empty dataset so the instance methods work before anything is loaded.
        /// </summary>
        private Ice.BO.UserOptionsDataSet optionsData = new Ice.BO.UserOptionsDataSet();
        private readonly IShellLayoutBOWrapper shellLayoutBOWrapper;

        private readonly SessionManager sessionManager;
        #endregion

        #region Constructors
        public UserOptionsDataManager(IShellLayoutBOWrapper layoutBOWrapper, SessionManager sessionManager)
        {
            this.shellLayoutBOWrapper = layoutBOWrapper;
            this.sessionManager = sessionManager;
        }
        #endregion

        #region Internal Methods

        internal void Clear()
        {
            optionsData.Clear();
        }

        internal string GetUserOptionsDataAsXmlString()
        {
            return optionsData.GetXml();
        }

        internal Ice.BO.UserOptionsDataSet GetUserOptionsDatasetForExport()
        {
            SetRowMod();
            return optionsData;
        }

        internal void LoadUserOptionsFromXmlString(string newUserOptions)
        {
            optionsData.ReadXml(new System.IO.StringReader(newUserOptions));
        }

        internal void ReloadUserOptionsFromDataSet(Ice.BO.UserOptionsDataSet newUserOptions)
        {
            // Merge with preserveChanges false lets incoming values overwrite the current values
            // of matching rows.
            optionsData.Merge(newUserOptions, false);
        }

        internal void DeleteUserOptionRowForCompany(string companyID)
        {
            DeleteUserOptionRowForCompany(this.optionsData, companyID);
        }

        internal Ice.BO.UserOptionsDataSet.UserOptionsRow GetUserOptionsRow(string companyID)
        {
            return GetUserOptionsRow(this.optionsData, companyID);
        }

        internal static Ice.BO.UserOptionsDataSet.UserOptionsRow GetUserOptionsRow(Ice.BO.UserOptionsDataSet optionsData, string companyID)
        {
            // Company matching ignores case, so "c1" finds a row stored as "C1"; with duplicates
            // the first row in table order wins, and no match returns null.
            return optionsData.UserOptions.
                Cast<Ice.BO.UserOptionsDataSet.UserOptionsRow>().
                Where(row => String.Equals(row.CompanyID, companyID, StringComparison.OrdinalIgnoreCase)).
                FirstOrDefault();
        }

        internal Ice.BO.UserOptionsDataSet.UserOptionsRow GetUserOptionsRowForSpecifiedOrDefaultCompany(string companyID)
        {
            return GetUserOptionsRowForSpecifiedOrDefaultCompany(this.optionsData, companyID);
        }

        internal static Ice.BO.UserOptionsDataSet.UserOptionsRow GetUserOptionsRowForSpecifiedOrDefaultCompany(Ice.BO.UserOptionsDataSet optionsData, string companyID)
        {
            // Keeps rows for the given company (case-insensitive) plus the empty-ID default row;
            // ordering on false before true puts the company row first. Example: rows "" and "C1"
            // with companyID "c1" return the C1 row, while "C2" falls back to the "" row.
            IOrderedEnumerable<Ice.BO.UserOptionsDataSet.UserOptionsRow> rows = optionsData.UserOptions.Cast<Ice.BO.UserOptionsDataSet.UserOptionsRow>()
                .Where(row => String.Equals(row.CompanyID, companyID, StringComparison.OrdinalIgnoreCase) || row.CompanyID == "")
                .OrderBy(row => String.IsNullOrEmpty(row.CompanyID));

            if (rows.Any())
            {
                return rows.First();
            }

            return null;

        }

        internal Ice.BO.UserOptionsDataSet.UserOptionsRow GetOrCreateUserOptionsRow(string companyID)
        {
            return GetOrCreateUserOptionsRow(this.optionsData, companyID);
        }

        /// <summary>
        /// Returns the existing row when there is one, so repeated calls for the same company add
        /// no duplicates; a new row has only CompanyID set.
        /// </summary>
        internal static Ice.BO.UserOptionsDataSet.UserOptionsRow GetOrCreateUserOptionsRow(Ice.BO.UserOptionsDataSet optionsData, string companyID)
        {
            Ice.BO.UserOptionsDataSet.UserOptionsRow desiredRow = GetUserOptionsRow(optionsData, companyID);

            if (desiredRow != null)
            {
                return desiredRow;
            }

            Ice.BO.UserOptionsDataSet.UserOptionsRow newRow = optionsData.UserOptions.NewUserOptionsRow();
            newRow.CompanyID = companyID;
            optionsData.UserOptions.AddUserOptionsRow(newRow);
            return newRow;
        }

        /// <summary>
        /// Only the first matching row is removed; when nothing matches the dataset is left
        /// unchanged.
        /// </summary>
        internal static void DeleteUserOptionRowForCompany(Ice.BO.UserOptionsDataSet optionsData, string companyID)
        {
            var rowToDelete = GetUserOptionsRow(optionsData, companyID);

            if (rowToDelete != null)
            {
                optionsData.UserOptions.RemoveUserOptionsRow(rowToDelete);
            }
        }
        /// <summary>
        /// Update the current UserOptions data on the server
        /// </summary>
        internal void UpdateUserOptions()
        {
            try
            {
                // Row-mod markers are set before the call so the server receives each row's state;
                // any exception is shown to the user and not rethrown, so callers get no signal
                // that the save failed.
                SetRowMod();
                int rowCount = optionsData.UserOptions.Rows.Count;

                shellLayoutBOWrapper.CallBOMethod(bo => 
                    bo.UpdateUserOptionsForUser(HomePageType.GetCurrentHomepageType(),
                        HomePageType.GetCurrentHomepageSubType(sessionManager.WebHomePageMode),
                        HomePageType.GetCurrentPersonalLayoutID(sessionManager.WebHomePageMode),
                        optionsData));
                                

            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex, Strings.UserOptionsUpdateFailed);
            }
        }

        private void SetRowMod()
        {
            // Get the RowMod info
            foreach (System.Data.DataRow row in optionsData.UserOptions.Rows)
                LayoutManager.SetUpdatedRowModOnRow((Ice.BO.UserOptionsDataSet.UserOptionsRow)row);
        }

        internal Ice.BO.UserOptionsDataSet LoadUserOptions(Session session)
        {
            Ice.BO.UserOptionsDataSet userOptionsDataFromDB =
                shellLayoutBOWrapper.CallBOMethod(bo =>
                    bo.GetUserOptionsForUser(HomePageType.GetCurrentHomepageType(),
                        HomePageType.GetCurrentHomepageSubType(sessionManager.WebHomePageMode),
                        HomePageType.GetCurrentPersonalLayoutID(sessionManager.WebHomePageMode))
                );

            // Only a non-empty result replaces the held data, by clearing and then merging; a null
            // or empty result returns null and leaves the current options as they were.
            if (userOptionsDataFromDB != null && userOptionsDataFromDB.UserOptions.Rows.Count > 0)
            {
                this.optionsData.Clear();
                this.ReloadUserOptionsFromDataSet(userOptionsDataFromDB);
                return optionsData;
            }
            else
                return null;
        }
        #endregion

        internal void ResetData()
        {
            // Replaces the dataset object rather than clearing it, so a dataset handed out earlier
            // by the export method keeps its rows.
            optionsData = new Ice.BO.UserOptionsDataSet();
        }

        /// <summary>
        /// Parse user options dataset and find if AppLogoFile contains
        /// path to image file. Convert single image into byte array
        /// and store it to image table. AppLogoRowID is used as reference
        /// for image row
        /// </summary>
        /// <param name="userOptionsData">UserOptionsDataset</param>
        internal bool ConvertImageFromPathToBlob(Ice.BO.UserOptionsDataSet userOptionsData)
        {

            // Selects rows that have a logo path but no image row ID yet, so rows already
            // converted are skipped on later calls.
            var optionRows = userOptionsData.UserOptions.Cast<Ice.BO.UserOptionsDataSet.UserOptionsRow>()
                .Where(row => !row.IsAppLogoFileNull() && !String.IsNullOrEmpty(row.AppLogoFile) && row.AppLogoRowID == Guid.Empty);

            bool newImage = false; // return value - weather new images are added to dataset
            byte[] blob;
            foreach (Ice.BO.UserOptionsDataSet.UserOptionsRow row in optionRows)
            {
                // Reset for each row so a row never receives bytes left from a previous iteration.
                blob = null;

                try
                {
                    // A failure is shown to the user and the loop moves on to the next row,
                    // leaving that row's path and empty ID as they were.
                    row.AppLogoRowID = sessionManager.ImageHelper.CreateImage(row.AppLogoFile, 
                        sessionManager.CurrentCompanyID, sessionManager.CurrentTenantID, out blob);
                }
                catch (Exception exception)
                {
                    ExceptionBox.Show(exception, Strings.CannotLoadImageFromPath(row.AppLogoFile));
                }

                // update logo path with new Image ID
                if (row.AppLogoRowID != Guid.Empty)
                {
                    // On success the bytes are kept on the row too, and the path is cleared so the
                    // row is not selected for conversion again.
                    newImage = true;
                    row.AppLogoBlob = blob;
                    row.AppLogoFile = ""; // remove since it isn't file path anymore
                }

            }

            // True when at least one row received a new image ID, telling the caller whether the
            // dataset was changed.
            return newImage;
        }
    }
}
