namespace IceShell.Resources {
	using System;
	using System.CodeDom.Compiler;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using Ice.Resources;
	
	
	/// <summary>
	/// String table holding all localizable strings used by this package.
	/// </summary>
	[GeneratedCode("Ice.Explorer.SingleFileGenerators.StringsDesignerGenerator", "4.1.100.0"), 
	 DebuggerNonUserCode()]
	public class Strings : StringsBase<Strings> {
		
		protected Strings() {
		}
		
		public static string Brironix {
			get {
				return GetString("Brironix");
			}
		}
		
		public static string InvalidLogOn {
			get {
				return GetString("InvalidLogOn");
			}
		}
		
		public static string PasswordExpired {
			get {
				return GetString("PasswordExpired");
			}
		}
		
		public static string PasswordExpiredChange(object arg0) {
			return GetString("PasswordExpiredChange", arg0);
		}
		
		public static string SureClearClientCache {
			get {
				return GetString("SureClearClientCache");
			}
		}
		
		public static string UnableToLogOn {
			get {
				return GetString("UnableToLogOn");
			}
		}
		
		public static string AlertClosingForms {
			get {
				return GetString("AlertClosingForms");
			}
		}
		
		public static string SingleSessionRestriction {
			get {
				return GetString("SingleSessionRestriction");
			}
		}
		
		public static string About(object arg0) {
			return GetString("About", arg0);
		}
		
		public static string ConversionsPending {
			get {
				return GetString("ConversionsPending");
			}
		}
		
		public static string GetByIDException {
			get {
				return GetString("GetByIDException");
			}
		}
		
		public static string UserNotAllowed {
			get {
				return GetString("UserNotAllowed");
			}
		}
		
		public static string App_AddToFavoritesDlg_CreatesNewFavTile {
			get {
				return GetString("App_AddToFavoritesDlg_CreatesNewFavTile");
			}
		}
		
		public static string App_AddToFavoritesDlg_CreatesNewFavGroup {
			get {
				return GetString("App_AddToFavoritesDlg_CreatesNewFavGroup");
			}
		}
		
		public static string App_AddToFavoritesDlg_Title {
			get {
				return GetString("App_AddToFavoritesDlg_Title");
			}
		}
		
		public static string App_AddToFavoritesDlg_WhatFavoriteTileWillBelongTo {
			get {
				return GetString("App_AddToFavoritesDlg_WhatFavoriteTileWillBelongTo");
			}
		}
		
		public static string App_AddToFavoritesDlg_WhatFavoriteTitleTile {
			get {
				return GetString("App_AddToFavoritesDlg_WhatFavoriteTitleTile");
			}
		}
		
		public static string App_AddToFavoritesDlg_WhatFavoriteTitleGroup {
			get {
				return GetString("App_AddToFavoritesDlg_WhatFavoriteTitleGroup");
			}
		}
		
		public static string App_Common_WouldYouSelectDifferentCompanyContext {
			get {
				return GetString("App_Common_WouldYouSelectDifferentCompanyContext");
			}
		}
		
		public static string App_CompanyPlant_Company {
			get {
				return GetString("App_CompanyPlant_Company");
			}
		}
		
		public static string App_CompanyPlant_Name {
			get {
				return GetString("App_CompanyPlant_Name");
			}
		}
		
		public static string App_CompanyPlant_Plant {
			get {
				return GetString("App_CompanyPlant_Plant");
			}
		}
		
		public static string App_CompanyPlan_ChangeCurrentCompanyOrSite {
			get {
				return GetString("App_CompanyPlan_ChangeCurrentCompanyOrSite");
			}
		}
		
		public static string App_CurrentCompanyAndPlant {
			get {
				return GetString("App_CurrentCompanyAndPlant");
			}
		}
		
		public static string App_EditTileGroupDialog_EditTileGroup {
			get {
				return GetString("App_EditTileGroupDialog_EditTileGroup");
			}
		}
		
		public static string App_EditTileGroupDialog_WhatIsTitle {
			get {
				return GetString("App_EditTileGroupDialog_WhatIsTitle");
			}
		}
		
		public static string App_EnterpriseSearch_LoadingEnterpriseSearch {
			get {
				return GetString("App_EnterpriseSearch_LoadingEnterpriseSearch");
			}
		}
		
		public static string App_EnterpriseSearch_SearchingFor {
			get {
				return GetString("App_EnterpriseSearch_SearchingFor");
			}
		}
		
		public static string App_EnterpriseSearch_SearchResultsFor {
			get {
				return GetString("App_EnterpriseSearch_SearchResultsFor");
			}
		}
		
		public static string App_Common_SearchResultsFor {
			get {
				return GetString("App_Common_SearchResultsFor");
			}
		}
		
		public static string App_Help_Contents {
			get {
				return GetString("App_Help_Contents");
			}
		}
		
		public static string App_Help_EducationCourses {
			get {
				return GetString("App_Help_EducationCourses");
			}
		}
		
		public static string App_Help_BrironixWebHome {
			get {
				return GetString("App_Help_BrironixWebHome");
			}
		}
		
		public static string App_Help_EpicWeb {
			get {
				return GetString("App_Help_EpicWeb");
			}
		}
		
		public static string App_Help_EpicWebSupport {
			get {
				return GetString("App_Help_EpicWebSupport");
			}
		}
		
		public static string App_Help_FeatureSummary {
			get {
				return GetString("App_Help_FeatureSummary");
			}
		}
		
		public static string App_Help_TipOfTheDay {
			get {
				return GetString("App_Help_TipOfTheDay");
			}
		}
		
		public static string App_HomePage_Brironix {
			get {
				return GetString("App_HomePage_Brironix");
			}
		}
		
		public static string App_HomePage_Favorites {
			get {
				return GetString("App_HomePage_Favorites");
			}
		}
		
		public static string App_HomePage_Title {
			get {
				return GetString("App_HomePage_Title");
			}
		}
		
		public static string App_LogonDlg_Classic {
			get {
				return GetString("App_LogonDlg_Classic");
			}
		}
		
		public static string App_LogonDlg_LoggingIn {
			get {
				return GetString("App_LogonDlg_LoggingIn");
			}
		}
		
		public static string App_LogonDlg_Login {
			get {
				return GetString("App_LogonDlg_Login");
			}
		}
		
		public static string App_LogonDlg_Password {
			get {
				return GetString("App_LogonDlg_Password");
			}
		}
		
		public static string App_LogonDlg_UserName {
			get {
				return GetString("App_LogonDlg_UserName");
			}
		}
		
		public static string App_MenuConfigDlg_SelectZoomLevel {
			get {
				return GetString("App_MenuConfigDlg_SelectZoomLevel");
			}
		}
		
		public static string App_MenuConfigDlg_SystemDefault {
			get {
				return GetString("App_MenuConfigDlg_SystemDefault");
			}
		}
		
		public static string App_MenuInfo_Assembly {
			get {
				return GetString("App_MenuInfo_Assembly");
			}
		}
		
		public static string App_MenuInfo_FolderPath {
			get {
				return GetString("App_MenuInfo_FolderPath");
			}
		}
		
		public static string App_MenuInfo_MenuItem {
			get {
				return GetString("App_MenuInfo_MenuItem");
			}
		}
		
		public static string App_MenuInfo_MenuItemDetails {
			get {
				return GetString("App_MenuInfo_MenuItemDetails");
			}
		}
		
		public static string App_RenameShortCutDialog_RenameShortcut {
			get {
				return GetString("App_RenameShortCutDialog_RenameShortcut");
			}
		}
		
		public static string App_RenameShortCutDialog_WhatIsName {
			get {
				return GetString("App_RenameShortCutDialog_WhatIsName");
			}
		}
		
		public static string App_Common_Help {
			get {
				return GetString("App_Common_Help");
			}
		}
		
		public static string App_Common_Image {
			get {
				return GetString("App_Common_Image");
			}
		}
		
		public static string App_Common_Menu {
			get {
				return GetString("App_Common_Menu");
			}
		}
		
		public static string App_Common_None {
			get {
				return GetString("App_Common_None");
			}
		}
		
		public static string App_Common_NoTitle {
			get {
				return GetString("App_Common_NoTitle");
			}
		}
		
		public static string App_Common_Settings {
			get {
				return GetString("App_Common_Settings");
			}
		}
		
		public static string App_NewTile_AddNewTile {
			get {
				return GetString("App_NewTile_AddNewTile");
			}
		}
		
		public static string App_NewTile_BAQGadget {
			get {
				return GetString("App_NewTile_BAQGadget");
			}
		}
		
		public static string App_NewTile_DataDiscovery {
			get {
				return GetString("App_NewTile_DataDiscovery");
			}
		}
		
		public static string App_NewTile_DataDiscoveryVisualization {
			get {
				return GetString("App_NewTile_DataDiscoveryVisualization");
			}
		}
		
		public static string App_NewTile_WhichDiscoveryView {
			get {
				return GetString("App_NewTile_WhichDiscoveryView");
			}
		}
		
		public static string App_NewTile_WhatIsDiscoveryViewTitle {
			get {
				return GetString("App_NewTile_WhatIsDiscoveryViewTitle");
			}
		}
		
		public static string App_NewTile_AlwaysCardView {
			get {
				return GetString("App_NewTile_AlwaysCardView");
			}
		}
		
		public static string App_NewTile_AnimateCardView {
			get {
				return GetString("App_NewTile_AnimateCardView");
			}
		}
		
		public static string App_NewTile_ChangeTileSettings {
			get {
				return GetString("App_NewTile_ChangeTileSettings");
			}
		}
		
		public static string App_NewTile_CreateNewTileGroup {
			get {
				return GetString("App_NewTile_CreateNewTileGroup");
			}
		}
		
		public static string App_NewTile_DefaultForLinkType {
			get {
				return GetString("App_NewTile_DefaultForLinkType");
			}
		}
		
		public static string App_NewTile_BrironixForm {
			get {
				return GetString("App_NewTile_BrironixForm");
			}
		}
		
		public static string App_NewTile_ExpandTile {
			get {
				return GetString("App_NewTile_ExpandTile");
			}
		}
		
		public static string App_NewTile_FavoritesList {
			get {
				return GetString("App_NewTile_FavoritesList");
			}
		}
		
		public static string App_NewTile_General {
			get {
				return GetString("App_NewTile_General");
			}
		}
		
		public static string App_NewTile_Height {
			get {
				return GetString("App_NewTile_Height");
			}
		}
		
		public static string App_NewTile_InformationalLinkBAQGadget {
			get {
				return GetString("App_NewTile_InformationalLinkBAQGadget");
			}
		}
		
		public static string App_NewTile_Link {
			get {
				return GetString("App_NewTile_Link");
			}
		}
		
		public static string App_NewTile_LinkToUrlProgramForm {
			get {
				return GetString("App_NewTile_LinkToUrlProgramForm");
			}
		}
		
		public static string App_NewTile_ListFavoriteBrironixForm {
			get {
				return GetString("App_NewTile_ListFavoriteBrironixForm");
			}
		}
		
		public static string App_NewTile_ListOfRecentVisitForms {
			get {
				return GetString("App_NewTile_ListOfRecentVisitForms");
			}
		}
		
		public static string App_NewTile_ProgramFolderOrDocument {
			get {
				return GetString("App_NewTile_ProgramFolderOrDocument");
			}
		}
		
		public static string App_NewTile_ProgramOrDocument {
			get {
				return GetString("App_NewTile_ProgramOrDocument");
			}
		}
		
		public static string App_NewTile_RecentFormsList {
			get {
				return GetString("App_NewTile_RecentFormsList");
			}
		}
		
		public static string App_NewTile_RefreshIntervalMinutes {
			get {
				return GetString("App_NewTile_RefreshIntervalMinutes");
			}
		}
		
		public static string App_NewTile_ShortcutToHelp {
			get {
				return GetString("App_NewTile_ShortcutToHelp");
			}
		}
		
		public static string App_NewTile_ShortCutToMenu {
			get {
				return GetString("App_NewTile_ShortCutToMenu");
			}
		}
		
		public static string App_NewTile_ShortCutToSettings {
			get {
				return GetString("App_NewTile_ShortCutToSettings");
			}
		}
		
		public static string App_NewTile_ShouldBAQBeRefreshed {
			get {
				return GetString("App_NewTile_ShouldBAQBeRefreshed");
			}
		}
		
		public static string App_NewTile_ShouldUrlBeRefreshed {
			get {
				return GetString("App_NewTile_ShouldUrlBeRefreshed");
			}
		}
		
		public static string App_NewTile_StandardTilesByBrironix {
			get {
				return GetString("App_NewTile_StandardTilesByBrironix");
			}
		}
		
		public static string App_NewTile_URL {
			get {
				return GetString("App_NewTile_URL");
			}
		}
		
		public static string App_NewTile_URLSnapshot {
			get {
				return GetString("App_NewTile_URLSnapshot");
			}
		}
		
		public static string App_NewTile_WhatBAQColumnIsKey {
			get {
				return GetString("App_NewTile_WhatBAQColumnIsKey");
			}
		}
		
		public static string App_NewTile_WhatBrironixTileToAdd {
			get {
				return GetString("App_NewTile_WhatBrironixTileToAdd");
			}
		}
		
		public static string App_NewTile_WhatFormToOpen {
			get {
				return GetString("App_NewTile_WhatFormToOpen");
			}
		}
		
		public static string App_NewTile_WhatGroup {
			get {
				return GetString("App_NewTile_WhatGroup");
			}
		}
		
		public static string App_NewTile_WhatIsDefaultSizeOfTile {
			get {
				return GetString("App_NewTile_WhatIsDefaultSizeOfTile");
			}
		}
		
		public static string App_NewTile_WhatIsExpandedSizeOfTile {
			get {
				return GetString("App_NewTile_WhatIsExpandedSizeOfTile");
			}
		}
		
		public static string App_NewTile_WhatIsLinkTitle {
			get {
				return GetString("App_NewTile_WhatIsLinkTitle");
			}
		}
		
		public static string App_NewTile_WhatIsNetworkPathForImage {
			get {
				return GetString("App_NewTile_WhatIsNetworkPathForImage");
			}
		}
		
		public static string App_NewTile_WhatIsTitleForFavoriteTile {
			get {
				return GetString("App_NewTile_WhatIsTitleForFavoriteTile");
			}
		}
		
		public static string App_NewTile_WhatIsTitleOfGroup {
			get {
				return GetString("App_NewTile_WhatIsTitleOfGroup");
			}
		}
		
		public static string App_NewTile_WhatNetworkPath {
			get {
				return GetString("App_NewTile_WhatNetworkPath");
			}
		}
		
		public static string App_NewTile_WhatToDisplayOnNewTile {
			get {
				return GetString("App_NewTile_WhatToDisplayOnNewTile");
			}
		}
		
		public static string App_NewTile_WhatToOpenOnBAQLineClick {
			get {
				return GetString("App_NewTile_WhatToOpenOnBAQLineClick");
			}
		}
		
		public static string App_NewTile_WhatToOpenOnBAQTileClick {
			get {
				return GetString("App_NewTile_WhatToOpenOnBAQTileClick");
			}
		}
		
		public static string App_NewTile_WhatTypeAdd {
			get {
				return GetString("App_NewTile_WhatTypeAdd");
			}
		}
		
		public static string App_NewTile_WhatTypeOfLink {
			get {
				return GetString("App_NewTile_WhatTypeOfLink");
			}
		}
		
		public static string App_NewTile_WhatUrlToDisplay {
			get {
				return GetString("App_NewTile_WhatUrlToDisplay");
			}
		}
		
		public static string App_NewTile_WhatURLtoNavigate {
			get {
				return GetString("App_NewTile_WhatURLtoNavigate");
			}
		}
		
		public static string App_NewTile_WhichBAQ {
			get {
				return GetString("App_NewTile_WhichBAQ");
			}
		}
		
		public static string App_NewTile_WhichColumns {
			get {
				return GetString("App_NewTile_WhichColumns");
			}
		}
		
		public static string App_NewTile_Width {
			get {
				return GetString("App_NewTile_Width");
			}
		}
		
		public static string App_MenuConfigDlg_MainMenuConfig {
			get {
				return GetString("App_MenuConfigDlg_MainMenuConfig");
			}
		}
		
		public static string NotSecurityManager {
			get {
				return GetString("NotSecurityManager");
			}
		}
		
		public static string SecurityManager {
			get {
				return GetString("SecurityManager");
			}
		}
		
		public static string FavGroupMissing {
			get {
				return GetString("FavGroupMissing");
			}
		}
		
		public static string Warning {
			get {
				return GetString("Warning");
			}
		}
		
		public static string AddtoFavorites {
			get {
				return GetString("AddtoFavorites");
			}
		}
		
		public static string AddtoHome {
			get {
				return GetString("AddtoHome");
			}
		}
		
		public static string AreYouSure {
			get {
				return GetString("AreYouSure");
			}
		}
		
		public static string SureDeleteTile {
			get {
				return GetString("SureDeleteTile");
			}
		}
		
		public static string SureDeleteTileGroup {
			get {
				return GetString("SureDeleteTileGroup");
			}
		}
		
		public static string Details {
			get {
				return GetString("Details");
			}
		}
		
		public static string AddTile {
			get {
				return GetString("AddTile");
			}
		}
		
		public static string DeleteTile {
			get {
				return GetString("DeleteTile");
			}
		}
		
		public static string EditTile {
			get {
				return GetString("EditTile");
			}
		}
		
		public static string AppBar_ChangeLanguage {
			get {
				return GetString("AppBar_ChangeLanguage");
			}
		}
		
		public static string AppBar_ChangeUser {
			get {
				return GetString("AppBar_ChangeUser");
			}
		}
		
		public static string AppBar_ChangeWorkstation {
			get {
				return GetString("AppBar_ChangeWorkstation");
			}
		}
		
		public static string AppBar_DeleteForm {
			get {
				return GetString("AppBar_DeleteForm");
			}
		}
		
		public static string AppBar_DeveloperMode {
			get {
				return GetString("AppBar_DeveloperMode");
			}
		}
		
		public static string AppBar_SaveForm {
			get {
				return GetString("AppBar_SaveForm");
			}
		}
		
		public static string AppBar_SolutionTracking {
			get {
				return GetString("AppBar_SolutionTracking");
			}
		}
		
		public static string AppBar_TracingOptions {
			get {
				return GetString("AppBar_TracingOptions");
			}
		}
		
		public static string App_Preferences_Title {
			get {
				return GetString("App_Preferences_Title");
			}
		}
		
		public static string App_SearchManager_All {
			get {
				return GetString("App_SearchManager_All");
			}
		}
		
		public static string App_SearchManager_EnterpriseSearch {
			get {
				return GetString("App_SearchManager_EnterpriseSearch");
			}
		}
		
		public static string App_SearchManager_Folders {
			get {
				return GetString("App_SearchManager_Folders");
			}
		}
		
		public static string App_SearchManager_Forms {
			get {
				return GetString("App_SearchManager_Forms");
			}
		}
		
		public static string App_SearchManager_FormSearch {
			get {
				return GetString("App_SearchManager_FormSearch");
			}
		}
		
		public static string App_SearchManager_Menus {
			get {
				return GetString("App_SearchManager_Menus");
			}
		}
		
		public static string App_SearchPanel_SearchPanel {
			get {
				return GetString("App_SearchPanel_SearchPanel");
			}
		}
		
		public static string App_SearchResults_EnterSearchValue {
			get {
				return GetString("App_SearchResults_EnterSearchValue");
			}
		}
		
		public static string App_Settings_AnimateTheSplashScreen {
			get {
				return GetString("App_Settings_AnimateTheSplashScreen");
			}
		}
		
		public static string App_Settings_BackColorAppBar {
			get {
				return GetString("App_Settings_BackColorAppBar");
			}
		}
		
		public static string App_Settings_BackColorIconTile {
			get {
				return GetString("App_Settings_BackColorIconTile");
			}
		}
		
		public static string App_Settings_BackColorListView {
			get {
				return GetString("App_Settings_BackColorListView");
			}
		}
		
		public static string App_Settings_BackColorMainBackground {
			get {
				return GetString("App_Settings_BackColorMainBackground");
			}
		}
		
		public static string App_Settings_BackColorTreeAndContent {
			get {
				return GetString("App_Settings_BackColorTreeAndContent");
			}
		}
		
		public static string App_Settings_BackgroundAndFontColors {
			get {
				return GetString("App_Settings_BackgroundAndFontColors");
			}
		}
		
		public static string App_Settings_BrowseToolTip {
			get {
				return GetString("App_Settings_BrowseToolTip");
			}
		}
		
		public static string App_Settings_ChangeCurEnvOptions {
			get {
				return GetString("App_Settings_ChangeCurEnvOptions");
			}
		}
		
		public static string App_Settings_ChangeLanguage {
			get {
				return GetString("App_Settings_ChangeLanguage");
			}
		}
		
		public static string App_Settings_ChangePassword {
			get {
				return GetString("App_Settings_ChangePassword");
			}
		}
		
		public static string App_Settings_ChangePlant {
			get {
				return GetString("App_Settings_ChangePlant");
			}
		}
		
		public static string App_Settings_ChangeUser(object arg0) {
			return GetString("App_Settings_ChangeUser", arg0);
		}
		
		public static string App_Settings_ChangeWorkstation {
			get {
				return GetString("App_Settings_ChangeWorkstation");
			}
		}
		
		public static string App_Settings_ClearClientCache {
			get {
				return GetString("App_Settings_ClearClientCache");
			}
		}
		
		public static string App_Settings_ClickThisButtonToResetSettings {
			get {
				return GetString("App_Settings_ClickThisButtonToResetSettings");
			}
		}
		
		public static string App_Settings_Colors {
			get {
				return GetString("App_Settings_Colors");
			}
		}
		
		public static string App_Settings_CustomizeSplashScreen {
			get {
				return GetString("App_Settings_CustomizeSplashScreen");
			}
		}
		
		public static string App_Settings_DeveloperMode {
			get {
				return GetString("App_Settings_DeveloperMode");
			}
		}
		
		public static string App_Settings_DisplayCustomTextOnSplash {
			get {
				return GetString("App_Settings_DisplayCustomTextOnSplash");
			}
		}
		
		public static string App_Settings_ExportLayout {
			get {
				return GetString("App_Settings_ExportLayout");
			}
		}
		
		public static string App_Settings_ExportLayoutFile {
			get {
				return GetString("App_Settings_ExportLayoutFile");
			}
		}
		
		public static string App_Settings_FontColor {
			get {
				return GetString("App_Settings_FontColor");
			}
		}
		
		public static string App_Settings_GeneralOptions {
			get {
				return GetString("App_Settings_GeneralOptions");
			}
		}
		
		public static string App_Settings_Google {
			get {
				return GetString("App_Settings_Google");
			}
		}
		
		public static string App_Settings_HereAreSomePalettesYouMightLike {
			get {
				return GetString("App_Settings_HereAreSomePalettesYouMightLike");
			}
		}
		
		public static string App_Settings_HomePage {
			get {
				return GetString("App_Settings_HomePage");
			}
		}
		
		public static string App_Settings_HowManyTilesInVerticalHomePage {
			get {
				return GetString("App_Settings_HowManyTilesInVerticalHomePage");
			}
		}
		
		public static string App_Settings_ImportLayout {
			get {
				return GetString("App_Settings_ImportLayout");
			}
		}
		
		public static string App_Settings_ImportLayoutFile {
			get {
				return GetString("App_Settings_ImportLayoutFile");
			}
		}
		
		public static string App_Settings_LayoutNamePublish {
			get {
				return GetString("App_Settings_LayoutNamePublish");
			}
		}
		
		public static string App_Settings_ExportCompleted {
			get {
				return GetString("App_Settings_ExportCompleted");
			}
		}
		
		public static string App_Settings_PublishLayout {
			get {
				return GetString("App_Settings_PublishLayout");
			}
		}
		
		public static string App_Settings_LayoutActions {
			get {
				return GetString("App_Settings_LayoutActions");
			}
		}
		
		public static string App_Settings_PersonalizeHomePage {
			get {
				return GetString("App_Settings_PersonalizeHomePage");
			}
		}
		
		public static string App_Settings_PersonalizeSearchPanel {
			get {
				return GetString("App_Settings_PersonalizeSearchPanel");
			}
		}
		
		public static string App_Settings_Preferences {
			get {
				return GetString("App_Settings_Preferences");
			}
		}
		
		public static string App_Settings_PublishLayoutToolTip {
			get {
				return GetString("App_Settings_PublishLayoutToolTip");
			}
		}
		
		public static string App_Settings_ReplaceFavs {
			get {
				return GetString("App_Settings_ReplaceFavs");
			}
		}
		
		public static string App_Settings_ResetHomePage {
			get {
				return GetString("App_Settings_ResetHomePage");
			}
		}
		
		public static string App_Settings_ResetLayout {
			get {
				return GetString("App_Settings_ResetLayout");
			}
		}
		
		public static string App_Settings_SaveSettings_OnExit {
			get {
				return GetString("App_Settings_SaveSettings_OnExit");
			}
		}
		
		public static string App_Settings_Search {
			get {
				return GetString("App_Settings_Search");
			}
		}
		
		public static string App_Settings_SelectLayout {
			get {
				return GetString("App_Settings_SelectLayout");
			}
		}
		
		public static string App_Settings_SelectLayoutName {
			get {
				return GetString("App_Settings_SelectLayoutName");
			}
		}
		
		public static string App_Settings_ShowLoadFormAnimation {
			get {
				return GetString("App_Settings_ShowLoadFormAnimation");
			}
		}
		
		public static string App_Settings_SolutionTracking {
			get {
				return GetString("App_Settings_SolutionTracking");
			}
		}
		
		public static string App_Settings_SplashScreen {
			get {
				return GetString("App_Settings_SplashScreen");
			}
		}
		
		public static string App_Settings_Styling {
			get {
				return GetString("App_Settings_Styling");
			}
		}
		
		public static string App_Settings_Styling_LoadScheme {
			get {
				return GetString("App_Settings_Styling_LoadScheme");
			}
		}
		
		public static string App_Settings_Styling_RuntimeStyler {
			get {
				return GetString("App_Settings_Styling_RuntimeStyler");
			}
		}
		
		public static string App_Settings_Styling_StyleFilterManager {
			get {
				return GetString("App_Settings_Styling_StyleFilterManager");
			}
		}
		
		public static string App_Settings_Styling_ThemeMaint {
			get {
				return GetString("App_Settings_Styling_ThemeMaint");
			}
		}
		
		public static string App_Settings_Styling_UnloadTheme {
			get {
				return GetString("App_Settings_Styling_UnloadTheme");
			}
		}
		
		public static string App_Settings_TellUsYourFavoriteColors {
			get {
				return GetString("App_Settings_TellUsYourFavoriteColors");
			}
		}
		
		public static string App_Settings_TracingOptions {
			get {
				return GetString("App_Settings_TracingOptions");
			}
		}
		
		public static string App_Settings_TranslationUtility {
			get {
				return GetString("App_Settings_TranslationUtility");
			}
		}
		
		public static string App_Settings_UnpublishLayoutToolTip {
			get {
				return GetString("App_Settings_UnpublishLayoutToolTip");
			}
		}
		
		public static string App_Settings_WhatIsYourFavoriteColor {
			get {
				return GetString("App_Settings_WhatIsYourFavoriteColor");
			}
		}
		
		public static string App_Settings_WhatOtherColorsDoYouLike {
			get {
				return GetString("App_Settings_WhatOtherColorsDoYouLike");
			}
		}
		
		public static string App_Settings_WhichSearchEngines {
			get {
				return GetString("App_Settings_WhichSearchEngines");
			}
		}
		
		public static string App_Settings_YourCurrentColorPalette {
			get {
				return GetString("App_Settings_YourCurrentColorPalette");
			}
		}
		
		public static string App_Tile_RecentForms {
			get {
				return GetString("App_Tile_RecentForms");
			}
		}
		
		public static string ConfigurationFileCorruptNodeMissing(object arg0, object arg1) {
			return GetString("ConfigurationFileCorruptNodeMissing", arg0, arg1);
		}
		
		public static string Layout_Confirm {
			get {
				return GetString("Layout_Confirm");
			}
		}
		
		public static string Layout_ConfirmDelete {
			get {
				return GetString("Layout_ConfirmDelete");
			}
		}
		
		public static string Layout_ConfirmImport {
			get {
				return GetString("Layout_ConfirmImport");
			}
		}
		
		public static string Layout_ConfirmReset {
			get {
				return GetString("Layout_ConfirmReset");
			}
		}
		
		public static string Layout_Export {
			get {
				return GetString("Layout_Export");
			}
		}
		
		public static string Layout_Files {
			get {
				return GetString("Layout_Files");
			}
		}
		
		public static string Layout_Import {
			get {
				return GetString("Layout_Import");
			}
		}
		
		public static string Layout_OverwriteFmt(object arg0) {
			return GetString("Layout_OverwriteFmt", arg0);
		}
		
		public static string Layout_Reset_Fmt {
			get {
				return GetString("Layout_Reset_Fmt");
			}
		}
		
		public static string Layout_SelectNameToLoad {
			get {
				return GetString("Layout_SelectNameToLoad");
			}
		}
		
		public static string Layout_SpecifyExportFile {
			get {
				return GetString("Layout_SpecifyExportFile");
			}
		}
		
		public static string Layout_SpecifyImportFile {
			get {
				return GetString("Layout_SpecifyImportFile");
			}
		}
		
		public static string Layout_SpecifyName {
			get {
				return GetString("Layout_SpecifyName");
			}
		}
		
		public static string StatusBar_Loading {
			get {
				return GetString("StatusBar_Loading");
			}
		}
		
		public static string StatusPanelText_AppServer {
			get {
				return GetString("StatusPanelText_AppServer");
			}
		}
		
		public static string StatusPanelText_Language {
			get {
				return GetString("StatusPanelText_Language");
			}
		}
		
		public static string StatusPanelText_Solution {
			get {
				return GetString("StatusPanelText_Solution");
			}
		}
		
		public static string StatusPanelText_User {
			get {
				return GetString("StatusPanelText_User");
			}
		}
		
		public static string StatusPanelText_WorkStation {
			get {
				return GetString("StatusPanelText_WorkStation");
			}
		}
		
		public static string StatusPanelText_WorkStation_None {
			get {
				return GetString("StatusPanelText_WorkStation_None");
			}
		}
		
		public static string App_LogonDlg_CapsLockOn {
			get {
				return GetString("App_LogonDlg_CapsLockOn");
			}
		}
		
		public static string Configure {
			get {
				return GetString("Configure");
			}
		}
		
		public static string ListView {
			get {
				return GetString("ListView");
			}
		}
		
		public static string TilesView {
			get {
				return GetString("TilesView");
			}
		}
		
		public static string NoBaqAccess {
			get {
				return GetString("NoBaqAccess");
			}
		}
		
		public static string App_Home_ShareConversation(object arg0, object arg1) {
			return GetString("App_Home_ShareConversation", arg0, arg1);
		}
		
		public static string App_Settings_ShowMenuAnimation {
			get {
				return GetString("App_Settings_ShowMenuAnimation");
			}
		}
		
		public static string App_NewTitle_Metric {
			get {
				return GetString("App_NewTitle_Metric");
			}
		}
		
		public static string GroupTitleBg {
			get {
				return GetString("GroupTitleBg");
			}
		}
		
		public static string GroupTitleTile {
			get {
				return GetString("GroupTitleTile");
			}
		}
		
		public static string InformationalLinkMetricGadget {
			get {
				return GetString("InformationalLinkMetricGadget");
			}
		}
		
		public static string Metric1stRecord {
			get {
				return GetString("Metric1stRecord");
			}
		}
		
		public static string MetricSelectImage {
			get {
				return GetString("MetricSelectImage");
			}
		}
		
		public static string MetricSelectTitle {
			get {
				return GetString("MetricSelectTitle");
			}
		}
		
		public static string SettingsBgColors {
			get {
				return GetString("SettingsBgColors");
			}
		}
		
		public static string SettingsTileColors {
			get {
				return GetString("SettingsTileColors");
			}
		}
		
		public static string Target_Save_Company {
			get {
				return GetString("Target_Save_Company");
			}
		}
		
		public static string Target_Save_Settings {
			get {
				return GetString("Target_Save_Settings");
			}
		}
		
		public static string Target_Save_UserDefault {
			get {
				return GetString("Target_Save_UserDefault");
			}
		}
		
		public static string Target_Select_Specific_company {
			get {
				return GetString("Target_Select_Specific_company");
			}
		}
		
		public static string WhichMetricColumn {
			get {
				return GetString("WhichMetricColumn");
			}
		}
		
		public static string WhichMetricQuery {
			get {
				return GetString("WhichMetricQuery");
			}
		}
		
		public static string WhichMetricValue {
			get {
				return GetString("WhichMetricValue");
			}
		}
		
		public static string App_Settings_Appearance {
			get {
				return GetString("App_Settings_Appearance");
			}
		}
		
		public static string AdjustBgColors {
			get {
				return GetString("AdjustBgColors");
			}
		}
		
		public static string AdjustTileColors {
			get {
				return GetString("AdjustTileColors");
			}
		}
		
		public static string AdvancedSettings {
			get {
				return GetString("AdvancedSettings");
			}
		}
		
		public static string BgColor {
			get {
				return GetString("BgColor");
			}
		}
		
		public static string ChangeIconColor {
			get {
				return GetString("ChangeIconColor");
			}
		}
		
		public static string DarkPreset {
			get {
				return GetString("DarkPreset");
			}
		}
		
		public static string FontColor {
			get {
				return GetString("FontColor");
			}
		}
		
		public static string FontFamily {
			get {
				return GetString("FontFamily");
			}
		}
		
		public static string IconToolTipBgColor {
			get {
				return GetString("IconToolTipBgColor");
			}
		}
		
		public static string LightPreset {
			get {
				return GetString("LightPreset");
			}
		}
		
		public static string ListViewBgColor {
			get {
				return GetString("ListViewBgColor");
			}
		}
		
		public static string MainBgColor {
			get {
				return GetString("MainBgColor");
			}
		}
		
		public static string MainFontSize {
			get {
				return GetString("MainFontSize");
			}
		}
		
		public static string MainFontWeight {
			get {
				return GetString("MainFontWeight");
			}
		}
		
		public static string MainTileColor {
			get {
				return GetString("MainTileColor");
			}
		}
		
		public static string Opacity {
			get {
				return GetString("Opacity");
			}
		}
		
		public static string RemoveLogoImage {
			get {
				return GetString("RemoveLogoImage");
			}
		}
		
		public static string SaveClose {
			get {
				return GetString("SaveClose");
			}
		}
		
		public static string SelectColorsForDarkBg {
			get {
				return GetString("SelectColorsForDarkBg");
			}
		}
		
		public static string SelectColorsForLightBg {
			get {
				return GetString("SelectColorsForLightBg");
			}
		}
		
		public static string SetLogoImage {
			get {
				return GetString("SetLogoImage");
			}
		}
		
		public static string ShellbarBgColor {
			get {
				return GetString("ShellbarBgColor");
			}
		}
		
		public static string TextExample {
			get {
				return GetString("TextExample");
			}
		}
		
		public static string TileColor1 {
			get {
				return GetString("TileColor1");
			}
		}
		
		public static string TileColor2 {
			get {
				return GetString("TileColor2");
			}
		}
		
		public static string TileColor3 {
			get {
				return GetString("TileColor3");
			}
		}
		
		public static string TileColor4 {
			get {
				return GetString("TileColor4");
			}
		}
		
		public static string TileHeader {
			get {
				return GetString("TileHeader");
			}
		}
		
		public static string TreeContentBgColor {
			get {
				return GetString("TreeContentBgColor");
			}
		}
		
		public static string Undo {
			get {
				return GetString("Undo");
			}
		}
		
		public static string CouldNotOpenFolder(object arg0) {
			return GetString("CouldNotOpenFolder", arg0);
		}
		
		public static string FileDoesNotExists(object arg0) {
			return GetString("FileDoesNotExists", arg0);
		}
		
		public static string Settings_Delete_Company_Specific {
			get {
				return GetString("Settings_Delete_Company_Specific");
			}
		}
		
		public static string Setting_Save_Changes {
			get {
				return GetString("Setting_Save_Changes");
			}
		}
		
		public static string Setting_Undo_Changes {
			get {
				return GetString("Setting_Undo_Changes");
			}
		}
		
		public static string Delete_Company_Settings {
			get {
				return GetString("Delete_Company_Settings");
			}
		}
		
		public static string Delete_Setting_For_Company {
			get {
				return GetString("Delete_Setting_For_Company");
			}
		}
		
		public static string Delete_Specific_Company_Settings {
			get {
				return GetString("Delete_Specific_Company_Settings");
			}
		}
		
		public static string App_NewTile_FontSize {
			get {
				return GetString("App_NewTile_FontSize");
			}
		}
		
		public static string App_NewTile_Prefix {
			get {
				return GetString("App_NewTile_Prefix");
			}
		}
		
		public static string App_NewTile_Suffix {
			get {
				return GetString("App_NewTile_Suffix");
			}
		}
		
		public static string App_Settings_EddTheme {
			get {
				return GetString("App_Settings_EddTheme");
			}
		}
		
		public static string App_NewTile_WhatImageDoYouWantToDisplay {
			get {
				return GetString("App_NewTile_WhatImageDoYouWantToDisplay");
			}
		}
		
		public static string HomePageUpdateFailed {
			get {
				return GetString("HomePageUpdateFailed");
			}
		}
		
		public static string UserOptionsUpdateFailed {
			get {
				return GetString("UserOptionsUpdateFailed");
			}
		}
		
		public static string Layout_SelectLayoutToDelete {
			get {
				return GetString("Layout_SelectLayoutToDelete");
			}
		}
		
		public static string Layout_CopyReadonlyLayout {
			get {
				return GetString("Layout_CopyReadonlyLayout");
			}
		}
		
		public static string Layout_CopyReadonlyLayoutTitle {
			get {
				return GetString("Layout_CopyReadonlyLayoutTitle");
			}
		}
		
		public static string FailedToLoadLayouts {
			get {
				return GetString("FailedToLoadLayouts");
			}
		}
		
		public static string SystemLayout {
			get {
				return GetString("SystemLayout");
			}
		}
		
		public static string App_Settings_PublishCompleted {
			get {
				return GetString("App_Settings_PublishCompleted");
			}
		}
		
		public static string App_Settings_SecurityCode {
			get {
				return GetString("App_Settings_SecurityCode");
			}
		}
		
		public static string App_Settings_DeleteComplete(object arg0) {
			return GetString("App_Settings_DeleteComplete", arg0);
		}
		
		public static string App_Settings_UpdateSecurityCodeTooltip {
			get {
				return GetString("App_Settings_UpdateSecurityCodeTooltip");
			}
		}
		
		public static string SecurityCodeUpdated {
			get {
				return GetString("SecurityCodeUpdated");
			}
		}
		
		public static string App_Help_ELC {
			get {
				return GetString("App_Help_ELC");
			}
		}
		
		public static string App_Help_ELC_Tooltip {
			get {
				return GetString("App_Help_ELC_Tooltip");
			}
		}
		
		public static string RecentsMissing {
			get {
				return GetString("RecentsMissing");
			}
		}
		
		public static string App_LogonDlg_KineticHomepage {
			get {
				return GetString("App_LogonDlg_KineticHomepage");
			}
		}
		
		public static string ExportLayoutBeforeActive {
			get {
				return GetString("ExportLayoutBeforeActive");
			}
		}
		
		public static string ExportLayoutTitle {
			get {
				return GetString("ExportLayoutTitle");
			}
		}
		
		public static string App_Settings_CancelSelect {
			get {
				return GetString("App_Settings_CancelSelect");
			}
		}
		
		public static string App_Settings_DiscardCurrentLayout {
			get {
				return GetString("App_Settings_DiscardCurrentLayout");
			}
		}
		
		public static string App_Settings_DiscardCurrentLayout_Title {
			get {
				return GetString("App_Settings_DiscardCurrentLayout_Title");
			}
		}
		
		public static string App_Settings_ExportCurrentLayout {
			get {
				return GetString("App_Settings_ExportCurrentLayout");
			}
		}
		
		public static string App_Settings_ExportCurrentLayout_Msg1 {
			get {
				return GetString("App_Settings_ExportCurrentLayout_Msg1");
			}
		}
		
		public static string App_Settings_ExportCurrentLayout_Msg2 {
			get {
				return GetString("App_Settings_ExportCurrentLayout_Msg2");
			}
		}
		
		public static string EHP_LoginErr_Basic(object arg0) {
			return GetString("EHP_LoginErr_Basic", arg0);
		}
		
		public static string EHP_LoginErr_InvalidUrl {
			get {
				return GetString("EHP_LoginErr_InvalidUrl");
			}
		}
		
		public static string EHP_LoginErr_CheckUrl(object arg0) {
			return GetString("EHP_LoginErr_CheckUrl", arg0);
		}
		
		public static string NoAccessToLayout {
			get {
				return GetString("NoAccessToLayout");
			}
		}
		
		public static string App_Help_ELC_NotConfigured {
			get {
				return GetString("App_Help_ELC_NotConfigured");
			}
		}
		
		public static string App_Help_Error {
			get {
				return GetString("App_Help_Error");
			}
		}
		
		public static string App_Help_KnowledgeOnDemand {
			get {
				return GetString("App_Help_KnowledgeOnDemand");
			}
		}
		
		public static string App_Settings_InvalidLogo {
			get {
				return GetString("App_Settings_InvalidLogo");
			}
		}
		
		public static string CannotLoadImageFromPath(object arg0) {
			return GetString("CannotLoadImageFromPath", arg0);
		}
		
		public static string MESMenuNotSupported {
			get {
				return GetString("MESMenuNotSupported");
			}
		}
		
		public static string App_Settings_SaveDefaultLayoutSelectionTooltip {
			get {
				return GetString("App_Settings_SaveDefaultLayoutSelectionTooltip");
			}
		}
		
		public static string App_Settings_SelectDefaultLayout {
			get {
				return GetString("App_Settings_SelectDefaultLayout");
			}
		}
		
		public static string App_Settings_SelectSystemDefaultLayout {
			get {
				return GetString("App_Settings_SelectSystemDefaultLayout");
			}
		}
		
		public static string CannotDeleteDefaultLayout {
			get {
				return GetString("CannotDeleteDefaultLayout");
			}
		}
		
		public static string LayoutSetAsDefault(object arg0) {
			return GetString("LayoutSetAsDefault", arg0);
		}
		
		public static string NoLayoutAsDefault {
			get {
				return GetString("NoLayoutAsDefault");
			}
		}
		
		public static string PasswordExpiredChangeFinal {
			get {
				return GetString("PasswordExpiredChangeFinal");
			}
		}
		
		public static string ThemeMenuNotFound(object arg0) {
			return GetString("ThemeMenuNotFound", arg0);
		}
		
		public static string App_Settings_ResetIdentityPassword {
			get {
				return GetString("App_Settings_ResetIdentityPassword");
			}
		}
	}
}
