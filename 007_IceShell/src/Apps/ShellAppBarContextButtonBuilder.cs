/*
 * Builds the fixed sets of context actions shown in each shell situation, in two parallel forms:
 * ImageButton objects bound to a given BaseApp, and ContextMenuItem objects that need no app. Each
 * builder returns a fixed, ordered set of actions, and the private helpers pair one key constant
 * with an icon file and a localized header from Strings. Both forms share the key constants, so a
 * button and a menu item for the same action carry the same key. The two forms do not offer
 * identical sets in every situation.
 */
namespace IceShell.Apps
{
    using System.Collections.Generic;
    using static IceShell.Resources.Strings;

    /// <summary>
    /// Helper class to build context buttons for use with <see cref="IceShell.Apps.Controls.ShellAppBar"/>.
    /// </summary>
    internal static class ShellAppBarContextButtonBuilder
    {
        /// <summary>
        /// Identifying keys shared by the ImageButton and ContextMenuItem helpers. The Edit and
        /// ConfigMenu entries use the same icon file, so only their key and header tell them apart.
        /// </summary>
        internal const string AddTileKey = "addtile";
        internal const string AddToFavoritesKey = "AddToFav";
        internal const string AddToHomeKey = "AddToHome";
        internal const string ConfigMenuKey = "ConfigMenu";
        internal const string DeleteKey = "delete";
        internal const string DetailsKey = "details";
        internal const string EditKey = "edit";

        #region BaseApp.ShellAppBarButtons API

        /// <summary>
        /// Returns a new one-element array on each call, holding only the add-tile button for the
        /// given app.
        /// </summary>
        internal static IEnumerable<ImageButton> BuildHomePageAppContextItems(BaseApp thisApp)
        {
            return new[] { BuildAddTileButton(thisApp) };
        }

        /// <summary>
        /// An iterator: nothing is built until the result is enumerated, and each enumeration
        /// creates a fresh edit and delete button pair, in that order.
        /// </summary>
        internal static IEnumerable<ImageButton> BuildTileAppContextItems(BaseApp thisApp)
        {
            yield return BuildEditButton(thisApp);
            yield return BuildDeleteButton(thisApp);
        }

        /// <summary>
        /// The same edit and delete buttons as for a single tile, preceded by add-tile, built
        /// eagerly into an array.
        /// </summary>
        internal static IEnumerable<ImageButton> BuildTileGroupContextItems(BaseApp thisApp)
        {
            return new[] { BuildAddTileButton(thisApp), BuildEditButton(thisApp), BuildDeleteButton(thisApp) };
        }

        internal static IEnumerable<ImageButton> BuildMainMenuAppContextItems(BaseApp thisApp)
        {
            return new[] { BuildConfigMenuButton(thisApp) };
        }

        /// <summary>
        /// Both add actions appear here, in home-then-favorites order. The menu-item version for
        /// this situation offers favorites only.
        /// </summary>
        internal static IEnumerable<ImageButton> BuildViewContentsContextItems(BaseApp thisApp)
        {
            return new[] { BuildAddToHomeButton(thisApp), BuildAddToFavoritesButton(thisApp) };
        }

        internal static IEnumerable<ImageButton> BuildSearchResultsAppFolderContextItems(BaseApp thisApp)
        {
            return new[] { BuildDetailsButton(thisApp) };
        }

        /// <summary>
        /// Non-folder search results get both add actions plus details, while folder results get
        /// details alone.
        /// </summary>
        internal static IEnumerable<ImageButton> BuildSearchResultsAppNonFolderContextItems(BaseApp thisApp)
        {
            return new[] { BuildAddToHomeButton(thisApp), BuildAddToFavoritesButton(thisApp), BuildDetailsButton(thisApp) };
        }

        #endregion BaseApp.ShellAppBarButtons API

        #region IceShell.Apps.Controls.ShellAppBar API

        /// <summary>
        /// Menu-item counterparts of the builders above. They need no BaseApp and keep the same
        /// order, apart from the missing add-to-home entries noted below.
        /// </summary>
        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildHomePageAppContextItems()
        {
            return new[] { BuildAddTileItem() };
        }

        /// <summary>
        /// Also lazy: each enumeration yields new edit and delete items.
        /// </summary>
        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildTileAppContextItems()
        {
            yield return BuildEditItem();
            yield return BuildDeleteItem();
        }

        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildTileGroupContextItems()
        {
            return new[] { BuildAddTileItem(), BuildEditItem(), BuildDeleteItem() };
        }

        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildMainMenuAppContextItems()
        {
            return new[] { BuildConfigMenuItem() };
        }

        /// <summary>
        /// Offers only add-to-favorites; this menu-item set has no add-to-home entry.
        /// </summary>
        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildViewContentsContextItems()
        {
            return new[] { BuildAddToFavoritesItem() };
        }

        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildSearchResultsAppFolderContextItems()
        {
            return new[] { BuildDetailsItem() };
        }

        internal static IEnumerable<IceShell.Apps.Controls.ContextMenuItem> BuildSearchResultsAppNonFolderContextItems()
        {
            // Favorites then details, without the add-to-home entry that the button version
            // includes.
            return new[] { BuildAddToFavoritesItem(), BuildDetailsItem() };
        }

        #endregion IceShell.Apps.Controls.ShellAppBar  API

        #region BaseApp.ShellAppBarButtons helpers

        /// <summary>
        /// Every button helper passes the app, its key, its icon, its header and the same final
        /// string "ShellBarsColor". Only the key, icon and header vary between helpers.
        /// </summary>
        private static ImageButton BuildAddTileButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, AddTileKey, "Tile-Add-32.png", AddTile, "ShellBarsColor");
        }

        private static ImageButton BuildAddToFavoritesButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, AddToFavoritesKey, "FavsAddto-32.png", AddtoFavorites, "ShellBarsColor");
        }

        private static ImageButton BuildAddToHomeButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, AddToHomeKey, "Metro-AddToHome-32.png", AddtoHome, "ShellBarsColor");
        }

        /// <summary>
        /// Uses the same icon as the edit button; the ConfigMenu key and the Configure header
        /// distinguish it.
        /// </summary>
        private static ImageButton BuildConfigMenuButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, ConfigMenuKey, "Metro-Tools-32.png", Configure, "ShellBarsColor");
        }

        private static ImageButton BuildDeleteButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, DeleteKey, "Metro-X-32.png", DeleteTile, "ShellBarsColor");
        }

        private static ImageButton BuildDetailsButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, DetailsKey, "Metro-Info-32.png", Details, "ShellBarsColor");
        }

        private static ImageButton BuildEditButton(BaseApp thisApp)
        {
            return
                new ImageButton(thisApp, EditKey, "Metro-Tools-32.png", EditTile, "ShellBarsColor");
        }

        #endregion BaseApp.ShellAppBarButtons helpers

        #region IceShell.Apps.Controls.ShellAppBar helpers

        /// <summary>
        /// The menu-item helpers use named arguments and reuse the key and icon of the matching
        /// button helper, which keeps the two forms aligned.
        /// </summary>
        private static IceShell.Apps.Controls.ContextMenuItem BuildAddTileItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: AddTileKey, image: "Tile-Add-32.png", header: AddTile);
        }

        private static IceShell.Apps.Controls.ContextMenuItem BuildAddToFavoritesItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: AddToFavoritesKey, image: "FavsAddto-32.png", header: AddtoFavorites);
        }

        private static IceShell.Apps.Controls.ContextMenuItem BuildAddToHomeItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: AddToHomeKey, image: "Metro-AddToHome-32.png", header: AddtoHome);
        }

        private static IceShell.Apps.Controls.ContextMenuItem BuildConfigMenuItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: ConfigMenuKey, image: "Metro-Tools-32.png", header: Configure);
        }

        private static IceShell.Apps.Controls.ContextMenuItem BuildDeleteItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: DeleteKey, image: "Metro-X-32.png", header: DeleteTile);
        }

        private static IceShell.Apps.Controls.ContextMenuItem BuildDetailsItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: DetailsKey, image: "Metro-Info-32.png", header: Details);
        }

        private static IceShell.Apps.Controls.ContextMenuItem BuildEditItem()
        {
            return
                new IceShell.Apps.Controls.ContextMenuItem(key: EditKey, image: "Metro-Tools-32.png", header: EditTile);
        }

        #endregion IceShell.Apps.Controls.ShellAppBar helpers
    }
}
