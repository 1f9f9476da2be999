/*
 * Declares the WCF contracts the client calls on the application server for the shell: user
 * settings and passwords, menus, menu tabs, favourites, shell layouts with their home page and
 * user options, security codes, access tokens, generic business-object reads, stored files and
 * queries. Every operation lists BrironixFaultDetail as a fault contract, so the server can report
 * errors as FaultException<BrironixFaultDetail>. Most data travels as DataSets, such as the
 * UserOptionsDataSet the layout service reads and writes. None of the operations takes a session
 * argument; Session.CreateImpl builds the proxies with the session id, user, password and licence
 * attached.
 */
using System;
using System.Data;
using System.ServiceModel;

using Ice.BO;
using Ice.Common;

namespace Ice.Contracts
{
	/// <summary>
	/// The application server's user service: the user's settings and companies.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:UserFile")]
	public interface UserFileSvcContract
	{
		/// <summary>
		/// The DataSet arrives deserialized, so edits to it stay on the client until it is sent
		/// back through an operation such as Update.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		UserFileDataSet GetByID(string userID);

		/// <summary>
		/// WCF serializes ds, so anything the server changes in it reaches the client only through
		/// the returned set, not through the argument.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		UserFileDataSet Update(UserFileDataSet ds);

		/// <summary>
		/// Operation parameters become named elements of the request in declaration order.
		/// Renaming, reordering or dropping any of these 27 values changes the message the server
		/// expects.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void SaveSettings(string userID, bool saveSettings, string curComp, bool viewFavoriteBar, bool viewTree, bool viewStatusBar, bool viewStatusPanelCompany, bool viewStatusPanelLanguage, bool viewStatusPanelPlant, bool viewStatusPanelServer, bool viewStatusPanelUserID, bool viewStatusPanelWorkstationID, bool viewStatusPanelSolutionID, int winX, int winY, int winWidth, int winHeight, int listViewMode, string curMenuID, string curPlant, string workstationID, int curFolderSeq, int maxGroupsFavorites, int maxGroupsSystemMenu, string themeID, bool disableTheming, string defaultFormType);

		/// <summary>
		/// graceCount is an out parameter, so WCF carries it back in the reply beside the bool. The
		/// caller's prior value is never sent.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		bool IsPasswordExpired(string userID, out int graceCount);

		/// <summary>
		/// A string the client keeps on the server for the session's user under key; empty when none.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		string GetUserString(string key);

		/// <summary>
		/// Unlike GetByID and SaveSettings, this names no user.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void SetUserString(string key, string value);

		/// <summary>
		/// Changes the user's password; the old one must be right.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void ChangePassword(string userID, string oldPassword, string newPassword);
	}

	/// <summary>
	/// The menu rows of the session's company.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:Menu")]
	public interface MenuSvcContract
	{
		/// <summary>
		/// Returns one page of at most pageSize rows. The out flag morePages comes back with that
		/// page, so a caller reading everything repeats the call with the next absolutePage while
		/// it is true.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		MenuDataSet GetRows(string whereClause, int pageSize, int absolutePage, out bool morePages);
	}

	/// <summary>
	/// The user's menu tabs (history and shortcut rows of the menu).
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:MenuTab")]
	public interface MenuTabSvcContract
	{
		/// <summary>
		/// The paging works as in MenuSvcContract.GetRows.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		MenuTabDataSet GetRows(string whereClause, int pageSize, int absolutePage, out bool morePages);

		/// <summary>
		/// As with the other Update operations, the server's result is only in the returned set.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		MenuTabDataSet Update(MenuTabDataSet ds);
	}

	/// <summary>
	/// The user's favourite folders and items.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:Favorite")]
	public interface FavoriteSvcContract
	{
		/// <summary>
		/// The call takes one where clause for folders and one for items, but they share a single
		/// page size and page number.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		FavoriteDataSet GetRows(string whereClauseFavFolder, string whereClauseFavItems, int pageSize, int absolutePage, out bool morePages);

		/// <summary>
		/// ds is serialized, so rows the server adds show up only in the returned set.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		FavoriteDataSet GetNewFavFolder(FavoriteDataSet ds, string userID);

		/// <summary>
		/// This works like GetNewFavFolder, with folderSeq also sent.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		FavoriteDataSet GetNewFavItems(FavoriteDataSet ds, string userID, int folderSeq);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		FavoriteDataSet Update(FavoriteDataSet ds);

		/// <summary>
		/// It returns nothing, so unlike Update the server's changes to ds never come back.
		/// errorsOccurred is the only result, and the two flags go to the server as given.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void UpdateExt(UpdExtFavoriteDataSet ds, bool continueProcessingOnError, bool rollbackParentOnChildError, out bool errorsOccurred);
	}

	/// <summary>
	/// The shell layouts: the user's personal layout (home page, user options, favourites) and
	/// the layouts published for everyone.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:ShellLayout")]
	public interface ShellLayoutSvcContract
	{
		/// <summary>
		/// Every layout operation takes the homePageType and homePageSubType pair, so a caller must
		/// send the same pair to each call that concerns one layout.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		ShellLayoutDataSet GetDefaultLayout(string homePageType, string homePageSubType);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		bool IsLayoutPublished(string layoutID, string homePageType, string homePageSubType);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void PublishLayout(string personalLayoutID, string publishLayoutID, string securityCode, string homePageType, string homePageSubType);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void UnpublishLayout(string layoutID, string homePageType, string homePageSubType);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		ShellLayoutDataSet SelectPublishedLayoutForUser(string layoutID, string homePageType, string homePageSubType, bool replaceFavorites);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		ShellLayoutListDataSet GetPublishedShellLayouts(string homePageType, string homePageSubType, bool onlyAccessible);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void SaveShellLayoutAsPersonal(string homePageType, string homePageSubType, string personalLayoutID);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		bool IsCurrentPersonalLayoutReadonly(string homePageType, string homePageSubType, string personalLayoutID);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		ShellLayoutDataSet ImportShellLayout(string data, string homePageType, string homePageSubType, string personalLayoutID, bool replaceFavorites);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		string ExportShellLayout(string homePageType, string homePageSubType, string personalLayoutID);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		ShellLayoutDataSet ResetToDefaultLayout(string homePageType, string homePageSubType, string personalLayoutID);

		/// <summary>
		/// No company or site is passed; the answer rests on the session the proxy carries.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		byte[] GetCurrentCompanySiteLogo();

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void UpdateSecurityCodeForPublishedLayout(string layoutID, string securityCode, string homePageType, string homePageSubType);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void SetAsSystemDefaultLayout(string layoutID, string homePageType, string homePageSubType);

		/// <summary>
		/// noAccessWarning is a ref parameter: the caller's value is sent and replaced by the one
		/// in the reply. C# therefore requires it to be assigned before the call.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		HomePageDataSet GetHomePageForUser(string homePageType, string homePageSubType, string personalLayoutID, ref string noAccessWarning);

		/// <summary>
		/// The operation returns nothing, so the client gets no copy of ds as the server stored it.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void UpdateHomePageForUser(string homePageType, string homePageSubType, string personalLayoutID, HomePageDataSet ds);

		/// <summary>
		/// This returns the UserOptionsDataSet defined in Ice.BO, with its single UserOptions
		/// table.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		UserOptionsDataSet GetUserOptionsForUser(string homePageType, string homePageSubType, string personalLayoutID);

		/// <summary>
		/// The edited UserOptionsDataSet goes back whole, and nothing is returned.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void UpdateUserOptionsForUser(string homePageType, string homePageSubType, string personalLayoutID, UserOptionsDataSet ds);
	}

	/// <summary>
	/// The security codes.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:Security")]
	public interface SecuritySvcContract
	{
		/// <summary>
		/// The paging works as in MenuSvcContract.GetRows.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		SecurityListDataSet GetListEx(string whereClause, int pageSize, int absolutePage, out bool morePages);
	}

	/// <summary>
	/// Access tokens for the session's user.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:TokenService")]
	public interface TokenServiceSvcContract
	{
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		TokenServiceDataSet GetAccessToken(Guid clientID, string clientSecret, string scope);
	}

	/// <summary>
	/// Reads rows of any business object: the object's name ("Ice:BO:Plant"), a where clause
	/// and the columns wanted.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:BOReader")]
	public interface BOReaderSvcContract
	{
		/// <summary>
		/// The result is an untyped DataSet, so nothing at compile time checks the tables or
		/// columns a caller reads from it.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		DataSet GetList(string serviceNamespace, string whereClause, string columnList);
	}
}

namespace Ice.Contracts
{
	/// <summary>
	/// Files kept on the server.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:FileStore")]
	public interface FileStoreSvcContract
	{
		/// <summary>
		/// The content goes as one byte array in a single message. The returned Guid has the type
		/// ReadBytes takes.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		Guid Create(byte[] content, string fileName, string company, string tenantID, string description);

		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		byte[] ReadBytes(Guid fileID);
	}

	/// <summary>
	/// The business activity queries (BAQs) and their result columns.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:DynamicQuery")]
	public interface DynamicQuerySvcContract
	{
		/// <summary>
		/// The queries matching the where clause: table DynamicQueryDesignerList (QueryID, Description, IsDashboard).
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		DataSet GetList(string whereClause, int pageSize, int absolutePage, out bool morePages);

		/// <summary>
		/// The result columns of a query: table QueryField (FieldName, FieldLabel).
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		DataSet GetByID(string queryID);
	}
}
