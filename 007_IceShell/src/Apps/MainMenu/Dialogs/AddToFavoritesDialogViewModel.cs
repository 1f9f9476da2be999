using System.Windows;
using IceShell.Resources;

namespace IceShell.Apps.MainMenu.Dialogs
{
    /// <summary>
    /// View model for the add to favorites dialog.
    /// </summary>
    public class AddToFavoritesDialogViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddToFavoritesDialogViewModel"/> class.
        /// </summary>
        public AddToFavoritesDialogViewModel()
        {
        }

        /// <summary>
        /// Gets the Title.
        /// </summary>
        public string Title
        {
            // Each text comes from the resource strings, so it follows the current UI culture.
            get { return Strings.App_AddToFavoritesDlg_Title; }
        }

        /// <summary>
        /// Gets the What Favorites Tile Will Belong To.
        /// </summary>
        public string WhatFavoriteTileWillBelongTo
        {
            get { return Strings.App_AddToFavoritesDlg_WhatFavoriteTileWillBelongTo; }
        }

        /// <summary>
        /// Gets the Would You Select Different Company Context.
        /// </summary>
        public string WouldYouSelectDifferentCompanyContext
        {
            get { return Strings.App_Common_WouldYouSelectDifferentCompanyContext; }
        }
    }
}
