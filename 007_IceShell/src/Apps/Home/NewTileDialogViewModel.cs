/*
 * Backs the new-tile dialog's bindings with localized label text and one mode flag. Nearly every
 * property returns a string from the Strings resource class each time it is read. IsEditMode is
 * the only property that raises change notifications. TitleText is computed from it, so switching
 * the mode switches the dialog heading between adding a tile and changing tile settings.
 */
using System.Collections.ObjectModel;
using IceShell.Resources;

namespace IceShell.Apps.Home
{
    public class NewTileDialogViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Nothing to set up: isEditMode defaults to false, so TitleText starts as the add-new-tile
        /// heading until a caller sets IsEditMode.
        /// </summary>
        public NewTileDialogViewModel()
        {

        }

        bool isEditMode;
        public bool IsEditMode
        {
            get { return isEditMode; }
            // The equality check avoids redundant notifications. TitleText has no setter of its
            // own, so it is raised here too; without that, bound headings would keep the old text
            // after the mode changes.
            set { if (isEditMode != value) { isEditMode = value; OnPropertyChanged("IsEditMode"); OnPropertyChanged("TitleText"); } }
        }
        public string TitleText { get { return IsEditMode ? Strings.App_NewTile_ChangeTileSettings : Strings.App_NewTile_AddNewTile; } }
        /// <summary>
        /// The label properties from here on raise no change events, so a binding reads each one
        /// once. A later change in resource culture will not refresh them.
        /// </summary>
        public string WhatGroupText { get { return Strings.App_NewTile_WhatGroup; } }
        public string WhatIsTitleOfGroup { get { return Strings.App_NewTile_WhatIsTitleOfGroup; } }
        public string WhatTypeAdd { get { return Strings.App_NewTile_WhatTypeAdd; } }
        public string Link { get { return Strings.App_NewTile_Link; } }
        public string Metric { get { return Strings.App_NewTitle_Metric; } }
        public string LinkToUrlProgramForm { get { return Strings.App_NewTile_LinkToUrlProgramForm; } }
        public string BaqGadget { get { return Strings.App_NewTile_BAQGadget; } }
        /// <summary>
        /// These metric prompts use Strings keys without the App_NewTile_ prefix, so they come from
        /// differently named resources than the surrounding labels.
        /// </summary>
        public string WhichMetricQuery { get { return Strings.WhichMetricQuery; } }
        public string WhichMetricColumn { get { return Strings.WhichMetricColumn; } }
        public string WhichMetricValue { get { return Strings.WhichMetricValue; } }
        public string Metric1stRecord { get { return Strings.Metric1stRecord; } }
        public string MetricSelectImage { get { return Strings.MetricSelectImage; } }
        public string MetricSelectTitle { get { return Strings.MetricSelectTitle; } }
        public string InformationalLinkMetricGadget { get { return Strings.InformationalLinkMetricGadget; } }
        public string DataDiscovery { get { return Strings.App_NewTile_DataDiscovery; } }
        public string DataDiscoveryVisualization { get { return Strings.App_NewTile_DataDiscoveryVisualization; } }
        public string WhichDiscoveryView { get { return Strings.App_NewTile_WhichDiscoveryView; } }
        public string WhatIsDiscoveryTitle { get { return Strings.App_NewTile_WhatIsDiscoveryViewTitle; } }
        public string AlwaysCardView { get { return Strings.App_NewTile_AlwaysCardView; } }
        public string AnimateCardView { get { return Strings.App_NewTile_AnimateCardView; } }
        /// <summary>
        /// Not a label: it forwards NewTileDialog.DiscoveryViewList on each read, so this view
        /// model holds no list of its own and the discovery-view choices come from there.
        /// </summary>
        public ObservableCollection<DiscoveryView> DiscoveryViewList { get { return NewTileDialog.DiscoveryViewList; } }
        public string InformationalLinkBAQGadget { get { return Strings.App_NewTile_InformationalLinkBAQGadget; } }
        public string FavoritesList { get { return Strings.App_NewTile_FavoritesList; } }
        public string ListFavoriteBrironixForm { get { return Strings.App_NewTile_ListFavoriteBrironixForm; } }
        public string General { get { return Strings.App_NewTile_General; } }
        public string StandardTilesByBrironix { get { return Strings.App_NewTile_StandardTilesByBrironix; } }
        /// <summary>
        /// Prompts for a link tile: the link type, then the target (URL, network path or form),
        /// then the title.
        /// </summary>
        public string WhatTypeOfLink { get { return Strings.App_NewTile_WhatTypeOfLink; } }
        public string BrironixForm { get { return Strings.App_NewTile_BrironixForm; } }
        public string URL { get { return Strings.App_NewTile_URL; } }
        public string ProgramFolderOrDocument { get { return Strings.App_NewTile_ProgramFolderOrDocument; } }
        public string WhatURLtoNavigate { get { return Strings.App_NewTile_WhatURLtoNavigate; } }
        public string WhatNetworkPath { get { return Strings.App_NewTile_WhatNetworkPath; } }
        public string WhatFormToOpen { get { return Strings.App_NewTile_WhatFormToOpen; } }
        public string WhatIsLinkTitle { get { return Strings.App_NewTile_WhatIsLinkTitle; } }
        /// <summary>
        /// Uses the same App_Common_ resource string that RenameShortcutDialogViewModel exposes, so
        /// changing that string changes both dialogs.
        /// </summary>
        public string WouldYouSelectDifferentCompanyContext { get { return Strings.App_Common_WouldYouSelectDifferentCompanyContext; } }
        public string WhatToDisplayOnNewTile { get { return Strings.App_NewTile_WhatToDisplayOnNewTile; } }
        public string DefaultForLinkType { get { return Strings.App_NewTile_DefaultForLinkType; } }
        public string URLSnapshot { get { return Strings.App_NewTile_URLSnapshot; } }
        public string Image { get { return Strings.App_Common_Image; } }
        public string WhatUrlToDisplay { get { return Strings.App_NewTile_WhatUrlToDisplay; } }
        public string ShouldUrlBeRefreshed { get { return Strings.App_NewTile_ShouldUrlBeRefreshed; } }
        public string RefreshIntervalMinutes { get { return Strings.App_NewTile_RefreshIntervalMinutes; } }
        public string WhatIsNetworkPathForImage { get { return Strings.App_NewTile_WhatIsNetworkPathForImage; } }
        public string WhatIsTitleForFavoriteTile { get { return Strings.App_NewTile_WhatIsTitleForFavoriteTile; } }
        /// <summary>
        /// BAQ tile prompts. Like the metric prompts, NoBaqAccess is read from a key without the
        /// App_NewTile_ prefix.
        /// </summary>
        public string WhichBAQ { get { return Strings.App_NewTile_WhichBAQ; } }
        public string NoBaqAccess { get { return Strings.NoBaqAccess; } }
        public string ShouldBAQBeRefreshed { get { return Strings.App_NewTile_ShouldBAQBeRefreshed; } }
        public string WhatToOpenOnBAQTileClick { get { return Strings.App_NewTile_WhatToOpenOnBAQTileClick; } }
        /// <summary>
        /// None, Image, Menu, Settings and Help read App_Common_ keys rather than App_NewTile_
        /// ones.
        /// </summary>
        public string None { get { return Strings.App_Common_None; } }
        public string ProgramOrDocument { get { return Strings.App_NewTile_ProgramOrDocument; } }
        public string WhichColumns { get { return Strings.App_NewTile_WhichColumns; } }
        public string WhatToOpenOnBAQLineClick { get { return Strings.App_NewTile_WhatToOpenOnBAQLineClick; } }
        public string WhatBAQColumnIsKey { get { return Strings.App_NewTile_WhatBAQColumnIsKey; } }
        public string WhatBrironixTileToAdd { get { return Strings.App_NewTile_WhatBrironixTileToAdd; } }
        public string RecentFormsList { get { return Strings.App_NewTile_RecentFormsList; } }
        public string ListOfRecentVisitForms { get { return Strings.App_NewTile_ListOfRecentVisitForms; } }
        public string Menu { get { return Strings.App_Common_Menu; } }
        public string ShortCutToMenu { get { return Strings.App_NewTile_ShortCutToMenu; } }
        public string Settings { get { return Strings.App_Common_Settings; } }
        public string ShortCutToSettings { get { return Strings.App_NewTile_ShortCutToSettings; } }
        public string Help { get { return Strings.App_Common_Help; } }
        public string ShortcutToHelp { get { return Strings.App_NewTile_ShortcutToHelp; } }
        /// <summary>
        /// Size prompts. Width and Height are label text only, and this view model holds no numbers
        /// behind them.
        /// </summary>
        public string ExpandTile { get { return Strings.App_NewTile_ExpandTile; } }
        public string WhatIsDefaultSizeOfTile { get { return Strings.App_NewTile_WhatIsDefaultSizeOfTile; } }
        public string WhatImageDoYouWantToDisplay { get { return Strings.App_NewTile_WhatImageDoYouWantToDisplay; } }
        public string Width { get { return Strings.App_NewTile_Width; } }
        public string Height { get { return Strings.App_NewTile_Height; } }
        public string WhatIsexpandedSizeOfTile { get { return Strings.App_NewTile_WhatIsExpandedSizeOfTile; } }
        /// <summary>
        /// Prefix, Suffix and FontSize are also label text only; the values they describe are not
        /// stored here.
        /// </summary>
        public string Prefix { get { return Strings.App_NewTile_Prefix; } }
        public string Suffix { get { return Strings.App_NewTile_Suffix; } }
        public string FontSize { get { return Strings.App_NewTile_FontSize; } }
    }
}
