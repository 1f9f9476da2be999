/*
 * Reads and saves a user's record, stores shell settings, checks and changes passwords, and gets
 * or sets strings kept under a key, each through the base class's Call. Update merges the saved
 * rows back into the caller's DataSet with Refill; the other methods return the service's result
 * directly or nothing.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.BO;
using Ice.Contracts;

namespace Ice.Proxy.BO
{
	/// <summary>
	/// Client proxy of the user service.
	/// </summary>
	public class UserFileImpl : ProxyBase<UserFileSvcContract>
	{
		public UserFileImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public UserFileDataSet GetByID(string userID)
		{
			return this.Call("GetByID", service => service.GetByID(userID));
		}

		public void Update(UserFileDataSet ds)
		{
			// The caller's ds object is kept and filled with the rows the service returns, so
			// bindings to it keep working.
			Refill(ds, this.Call("Update", service => service.Update(ds)));
		}

		public void SaveSettings(string userID, bool saveSettings, string curComp, bool viewFavoriteBar, bool viewTree, bool viewStatusBar, bool viewStatusPanelCompany, bool viewStatusPanelLanguage, bool viewStatusPanelPlant, bool viewStatusPanelServer, bool viewStatusPanelUserID, bool viewStatusPanelWorkstationID, bool viewStatusPanelSolutionID, int winX, int winY, int winWidth, int winHeight, int listViewMode, string curMenuID, string curPlant, string workstationID, int curFolderSeq, int maxGroupsFavorites, int maxGroupsSystemMenu, string themeID, bool disableTheming, string defaultFormType)
		{
			// Every argument goes to the service in the same order it arrives; nothing is checked
			// or converted here.
			this.Call("SaveSettings", service => service.SaveSettings(userID, saveSettings, curComp, viewFavoriteBar, viewTree, viewStatusBar, viewStatusPanelCompany, viewStatusPanelLanguage, viewStatusPanelPlant, viewStatusPanelServer, viewStatusPanelUserID, viewStatusPanelWorkstationID, viewStatusPanelSolutionID, winX, winY, winWidth, winHeight, listViewMode, curMenuID, curPlant, workstationID, curFolderSeq, maxGroupsFavorites, maxGroupsSystemMenu, themeID, disableTheming, defaultFormType));
		}

		public bool IsPasswordExpired(string userID, out int graceCount)
		{
			// The grace count is caught in a local because the lambda cannot write the out
			// parameter; it is copied out together with the expired flag.
			int grace = 0;
			bool expired = this.Call("IsPasswordExpired", service => service.IsPasswordExpired(userID, out grace));
			graceCount = grace;
			return expired;
		}

		public string GetUserString(string key)
		{
			return this.Call("GetUserString", service => service.GetUserString(key));
		}

		public void SetUserString(string key, string value)
		{
			this.Call("SetUserString", service => service.SetUserString(key, value));
		}

		public void ChangePassword(string userID, string oldPassword, string newPassword)
		{
			this.Call("ChangePassword", service => service.ChangePassword(userID, oldPassword, newPassword));
		}
	}
}
