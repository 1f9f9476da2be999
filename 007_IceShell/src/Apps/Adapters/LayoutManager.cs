/*
 * Runs the shell's layout actions through an IShellLayoutBOWrapper that calls a ShellLayoutImpl
 * proxy: publish, unpublish, load, import, export and reset. Each call is scoped by the current
 * home page type and subtype, and most also by the personal layout ID. A layout that comes back
 * from the server goes through ApplyLayout, which feeds three data managers in a fixed order: home
 * page, then favorites, then user options. Favorites go second because replacing them remaps
 * folder sequences on favorite tiles inside the home page dataset that was just loaded. A cached
 * read-only flag records whether the current personal layout must be copied before it can be
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ice.Lib;
using Ice.Lib.Framework;
using Ice.Proxy.BO;
using Ice.Contracts;
using Ice.BO;
using Ice.Core;
using IceShell.Properties;
using IceShell.Apps.Layout;
using IceShell.Resources;

namespace IceShell.Apps.Adapters
{
	public class LayoutManager
	{
		internal event EventHandler<bool> ReloadLayoutOnHomepage;
		internal event EventHandler ReloadUserOptionsOnHomepage;

		private readonly IShellLayoutBOWrapper layoutBOWrapper;
		/// <summary>
		/// Null until first read through IsCurrentLayoutReadonly, which then asks the server. It is
		/// set to true after a published or reset layout is loaded, and to false after an import or
		/// an unlock.
		/// </summary>
		private bool? isCurrentLayoutReadonly;
		private SessionManager sessionManager;

		public LayoutManager(SessionManager sessionManager)
		{
			// The session is passed as a delegate, so it is read whenever the wrapper invokes it
			// rather than once here.
			this.layoutBOWrapper = new ShellLayoutBOWrapper(() => sessionManager.SessionCache.CurrentSession);
			this.HomePageLayoutManager = new HomePageDataManager(this.layoutBOWrapper, sessionManager);
			this.UserOptionsManager = new UserOptionsDataManager(this.layoutBOWrapper, sessionManager);
			// The favorites manager gets callbacks into this instance instead of the wrapper: one
			// to fetch the default layout and one to push replaced favorites into the home page.
			this.FavoritesManager = new FavoritesDataManager(this.GetDefaultLayout, this.ReplaceFavoritesInDatasetAndHomePage);
			this.sessionManager = sessionManager;
		}

		internal HomePageDataManager HomePageLayoutManager { get; }
		internal UserOptionsDataManager UserOptionsManager { get; }
		internal FavoritesDataManager FavoritesManager { get; }

		/// <summary>
		/// Lazily filled from the server on first get. The setter only overwrites the cache and
		/// does not contact the server.
		/// </summary>
		private bool IsCurrentLayoutReadonly
		{
			get
			{
				if (!this.isCurrentLayoutReadonly.HasValue)
				{
					this.isCurrentLayoutReadonly = this.IsPersonalLayoutReadonly();
				}
				return this.isCurrentLayoutReadonly.Value;
			}
			set { this.isCurrentLayoutReadonly = value; }
		}

		private string CurrentPersonalLayoutID
		{
			// The personal layout ID depends on the session's web home page mode, so it may change
			// between calls.
			get { return HomePageType.GetCurrentPersonalLayoutID(this.sessionManager.WebHomePageMode); }
		}

		private string HomePageSubType
		{
			get { return HomePageType.GetCurrentHomepageSubType(this.sessionManager.WebHomePageMode); }
		}

		private string CurrentHomePageType
		{
			get { return HomePageType.GetCurrentHomepageType(); }
		}

		public ShellLayoutData GetDefaultLayout()
		{
			var layout = this.layoutBOWrapper.CallBOMethod(bo => bo.GetDefaultLayout(this.CurrentHomePageType, this.HomePageSubType));
			return ShellLayoutData.CreateFromShellLayoutDataset(layout);
		}

		internal void OnReloadLayoutOnHomepage(bool replaceFavorites)
		{
			this.ReloadLayoutOnHomepage?.Invoke(this, replaceFavorites);
		}

		internal void OnReloadUserOptionsOnHomepage()
		{
			this.ReloadUserOptionsOnHomepage?.Invoke(this, null);
		}

		/// <summary>
		/// Returns false, without a server call, when the name is blank or the user declines to
		/// overwrite. Otherwise the current personal layout is published under publishLayoutID with
		/// the given security code.
		/// </summary>
		internal bool PublishLayout(string publishLayoutID, string securityCode)
		{
			if (string.IsNullOrWhiteSpace(publishLayoutID))
			{
				LormevexMessageBox.Show(Strings.Layout_SpecifyName);
				return false;
			}

			var existingLayout = this.layoutBOWrapper.CallBOMethod(bo => bo.IsLayoutPublished(publishLayoutID, this.CurrentHomePageType, this.HomePageSubType));
			// The overwrite prompt appears only when a layout with that ID is already published,
			// because && stops early.
			if (existingLayout && LormevexMessageBox.Show(Strings.Layout_OverwriteFmt(publishLayoutID), Strings.Layout_Confirm, MessageBoxButtons.YesNo) == DialogResult.No)
				return false;

			this.layoutBOWrapper.CallBOMethod(bo => bo.PublishLayout(this.CurrentPersonalLayoutID, publishLayoutID, securityCode, this.CurrentHomePageType, this.HomePageSubType));
			return true;
		}

		internal bool UnpublishLayout(string layoutID)
		{
			if (string.IsNullOrWhiteSpace(layoutID))
			{
				LormevexMessageBox.Show(Strings.Layout_SelectLayoutToDelete);
				return false;
			}

			if (LormevexMessageBox.Show(Strings.Layout_ConfirmDelete, Strings.Layout_Confirm, MessageBoxButtons.YesNo) == DialogResult.No)
				return false;

			this.layoutBOWrapper.CallBOMethod(bo => bo.UnpublishLayout(layoutID, this.CurrentHomePageType, this.HomePageSubType));
			return true;
		}

		/// <summary>
		/// For a Kinetic subtype the server replaces favorites and the client does not; for other
		/// subtypes it is the reverse. For example, with replaceFavorites true and a Kinetic
		/// subtype, the BO receives true and ApplyLayout receives false. Any exception is shown in
		/// a box and the method returns false.
		/// </summary>
		internal bool LoadPublishedLayout(string layoutID, bool replaceFavorites)
		{
			try
			{
				var ds = this.layoutBOWrapper.CallBOMethod(bo => bo.SelectPublishedLayoutForUser(layoutID, this.CurrentHomePageType, this.HomePageSubType, HomePageType.IsKineticSubType(this.HomePageSubType)
					&& replaceFavorites));

				// A loaded published layout is marked read-only, so the next edit through
				// UnlockPersonalLayoutForUpdate first saves a personal copy.
				this.IsCurrentLayoutReadonly = true;
				return this.ApplyLayout(ds, !HomePageType.IsKineticSubType(this.HomePageSubType) && replaceFavorites);
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}

			return false;
		}
		internal IEnumerable<LayoutData> GetLayoutsForSelection(bool addEmptyValue = false)
		{
			// The BO call runs at once, but the Select below is deferred and reads the rows each
			// time the result is enumerated.
			var listDs = this.layoutBOWrapper.CallBOMethod(bo => bo.GetPublishedShellLayouts(this.CurrentHomePageType, this.HomePageSubType, true));

			var result = listDs.ShellLayoutList.Rows.Cast<ShellLayoutListDataSet.ShellLayoutListRow>().Select(row =>
				new LayoutData(row.LayoutID, row.TenantID, row.SystemFlag, row.SecCode, row.IsHomeDefault));

			if (addEmptyValue)
			{
				// The blank entry, with null IDs and false flags, is appended after the published
				// layouts.
				result = result.Concat(new[] { new LayoutData(null, null, false, null, false) });
			}

			return result;
		}

		private bool ApplyLayout(ShellLayoutDataSet layoutDs, bool replaceFavorites)
		{
			var shellLayout = ShellLayoutData.CreateFromShellLayoutDataset(layoutDs);
			return this.ApplyLayout(shellLayout, replaceFavorites);
		}

		/// <summary>
		/// Returns false for an empty layout even though the defaults below have still been
		/// applied.
		/// </summary>
		private bool ApplyLayout(ShellLayoutData shellLayout, bool replaceFavorites)
		{
			var hpDs = this.ReloadHomepageData(shellLayout);
			this.ReloadFavoritesData(shellLayout, replaceFavorites, hpDs);
			this.ReloadUseroptionsData(shellLayout);
			return !shellLayout.IsEmpty;
		}

		/// <summary>
		/// An empty layout clears the user options and resets and saves the local application
		/// settings to their defaults.
		/// </summary>
		private void ReloadUseroptionsData(ShellLayoutData shellLayout)
		{
			this.UserOptionsManager.Clear();
			if (!shellLayout.IsEmpty)
			{
				this.UserOptionsManager.ReloadUserOptionsFromDataSet(shellLayout.UserOptionsData);
			}
			else
			{
				IceShell.Properties.Settings.Default.Reset();
				IceShell.Properties.Settings.Default.Save();
			}
		}

		private void ReloadFavoritesData(ShellLayoutData shellLayout, bool replaceFavorites, HomePageDataSet tempHomePage)
		{
			// When favorites are not replaced, the favorites data and the menu's favorite folder
			// lists stay as they were.
			if (replaceFavorites)
			{
				FavoriteDataSet favds = null;

				if (!shellLayout.IsEmpty)
				{
					favds = shellLayout.FavoritesData;
				}
				else
				{
					favds = new FavoriteDataSet(); // Use the default dataset.
				}

				this.ReplaceFavoritesInDatasetAndHomePage(favds, tempHomePage);
				BaseApp.SessionMgr.MenuDataManager.ResetFavFolderLists();
			}
		}

		/// <summary>
		/// A missing home page dataset becomes a new empty one. It is returned so that the
		/// favorites step updates the same tiles that were just loaded.
		/// </summary>
		private HomePageDataSet ReloadHomepageData(ShellLayoutData shellLayout)
		{
			HomePageDataSet tempHomePage = null;
			if (shellLayout.HomePageData != null)
			{
				tempHomePage = shellLayout.HomePageData;
			}
			else
			{
				tempHomePage = new HomePageDataSet(); // Use the default dataset.
			}

			this.HomePageLayoutManager.ReloadHomePageDataFromDataset(tempHomePage);
			return tempHomePage;
		}

		/// <summary>
		/// Each key and value from the folder map returned by the favorites manager is passed to
		/// the home page manager to update favorite tiles in hpDataSet. A null or empty map changes
		/// nothing.
		/// </summary>
		private void ReplaceFavoritesInDatasetAndHomePage(FavoriteDataSet newFavds, HomePageDataSet hpDataSet)
		{
			var folderMap = this.FavoritesManager.ReplaceFavoritesDataset(newFavds);
			if (folderMap != null && folderMap.Keys.Any())
			{
				foreach (var key in folderMap.Keys)
				{
					var value = folderMap[key];
					this.HomePageLayoutManager.UpdateFolderSeqForFavoriteTiles(key, value, hpDataSet);
				}
			}
		}

		/// <summary>
		/// When the layout is read-only, the user is told, the server saves it as the personal
		/// layout, and the flag is cleared. It always returns true.
		/// </summary>
		internal bool UnlockPersonalLayoutForUpdate()
		{
			if (this.IsCurrentLayoutReadonly)
			{
				LormevexMessageBox.Show(Strings.Layout_CopyReadonlyLayout, Strings.Layout_CopyReadonlyLayoutTitle, MessageBoxButtons.OK);
				this.layoutBOWrapper.CallBOMethod(bo => bo.SaveShellLayoutAsPersonal(this.CurrentHomePageType, this.HomePageSubType, this.CurrentPersonalLayoutID));
				this.IsCurrentLayoutReadonly = false;
			}
			return true;
		}

		internal bool IsPersonalLayoutReadonly()
		{
			return this.layoutBOWrapper.CallBOMethod(bo => bo.IsCurrentPersonalLayoutReadonly(this.CurrentHomePageType, this.HomePageSubType, this.CurrentPersonalLayoutID));
		}

		/// <summary>
		/// There is no catch here, so file and server errors reach the caller. A blank file returns
		/// false before any server call.
		/// </summary>
		internal bool ImportLayout(string layoutFileName, bool replaceFavorites)
		{
			string data;
			using (var sr = new StreamReader(layoutFileName))
			{
				data = sr.ReadToEnd();
			}

			if (string.IsNullOrWhiteSpace(data))
				return false;

			var importedHomePage = new HomePageDataSet();
			var importedUserOptions = new UserOptionsDataSet();
			var importedFavorites = new FavoriteDataSet();
			// The three empty datasets are passed to the BO call to be filled with the imported
			// home page, options and favorites. The Kinetic split of replaceFavorites matches
			// LoadPublishedLayout.
			this.layoutBOWrapper.CallBOMethod(bo => bo.ImportShellLayout(data, this.CurrentHomePageType, this.HomePageSubType, this.CurrentPersonalLayoutID,
				HomePageType.IsKineticSubType(this.HomePageSubType) && replaceFavorites, importedHomePage, importedUserOptions, importedFavorites));

			// The imported layout becomes the personal one, so it is writable at once.
			this.IsCurrentLayoutReadonly = false;

			var convertedImages = this.ConvertImagePaths(importedHomePage, importedUserOptions);

			var shellLayout = ShellLayoutData.CreateFromDatasets("importedlayout", importedHomePage, importedUserOptions, importedFavorites);
			var importsuccessful = this.ApplyLayout(shellLayout, !HomePageType.IsKineticSubType(this.HomePageSubType) && replaceFavorites);
			// Both managers are updated only when ConvertImagePaths reported a conversion, and
			// only after ApplyLayout has loaded the data.
			if (convertedImages)
			{
				this.HomePageLayoutManager.Update();
				this.UserOptionsManager.UpdateUserOptions();
			}

			return importsuccessful;
		}

		private bool ConvertImagePaths(HomePageDataSet importedHomePage, UserOptionsDataSet importedUserOptions)
		{
			// Both the home page and the user options are always converted; the result is true
			// when either had images to convert.
			return this.HomePageLayoutManager.ConvertImagesFromPathToBlob(importedHomePage) | this.UserOptionsManager.ConvertImageFromPathToBlob(importedUserOptions);
		}

		/// <summary>
		/// The writer opens the file before the BO call, so the file is created or emptied even if
		/// the export fails. Errors are shown rather than thrown.
		/// </summary>
		internal void ExportLayout(string layoutFileName, bool resetFavorites)
		{
			try
			{
				using (var sw = new StreamWriter(layoutFileName))
				{
					var result = this.layoutBOWrapper.CallBOMethod(bo => bo.ExportShellLayout(this.CurrentHomePageType, this.HomePageSubType, this.CurrentPersonalLayoutID));
					sw.Write(result);
				}
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		/// <summary>
		/// The server resets the personal layout and returns the default dataset. Unlike load and
		/// import, replaceFavorites is passed to ApplyLayout unchanged for every subtype.
		/// </summary>
		internal bool ResetLayout(bool replaceFavorites)
		{
			var defaultLayout = this.layoutBOWrapper.CallBOMethod(bo => bo.ResetToDefaultLayout(this.CurrentHomePageType, this.HomePageSubType, this.CurrentPersonalLayoutID));
			this.IsCurrentLayoutReadonly = true;
			return this.ApplyLayout(defaultLayout, replaceFavorites);
		}

		/// <summary>
		/// Marks the row as updated with "U". Tables without a RowMod column are left untouched.
		/// </summary>
		internal static void SetUpdatedRowModOnRow(DataRow row)
		{
			if (row.Table.Columns.Contains("RowMod"))
			{
				row["RowMod"] = "U";
			}
		}

		/// <summary>
		/// Resets the three data managers. The cached read-only flag is left as it is.
		/// </summary>
		public void Clear()
		{
			this.HomePageLayoutManager.ResetData();
			this.UserOptionsManager.ResetData();
			this.FavoritesManager.ResetData();
		}

		public byte[] GetCurrentCompanySiteLogo()
		{
			return this.layoutBOWrapper.CallBOMethod(bo => bo.GetCurrentCompanySiteLogo());
		}

		internal IEnumerable<LayoutSecurityCode> GetSecurityCodes()
		{
			// Creates a Security service proxy for the current session. It passes an empty filter
			// and zeros for the paging arguments, and ignores the more-pages flag.
			var securityImpl = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<SecurityImpl>(BaseApp.SessionMgr.SessionCache.CurrentSession, SecurityImpl.UriPath);
			var codeList = securityImpl.GetListEx("", 0, 0, out bool morepages);

			return codeList.SecurityList.Rows.Cast<SecurityListDataSet.SecurityListRow>().Select(row =>
				new LayoutSecurityCode(row.SecCode, row.Description));
		}

		internal void UpdateSecurityCodeForLayout(string publishedLayoutId, string newSecurityCode)
		{
			this.layoutBOWrapper.CallBOMethod(bo => bo.UpdateSecurityCodeForPublishedLayout(publishedLayoutId, newSecurityCode, this.CurrentHomePageType, this.HomePageSubType));
		}

		internal void SetLayoutAsSystemDefault(string publishedLayoutId)
		{
			this.layoutBOWrapper.CallBOMethod(bo => bo.SetAsSystemDefaultLayout(publishedLayoutId, this.CurrentHomePageType, this.HomePageSubType));
		}
	}
}
