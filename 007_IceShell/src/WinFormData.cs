using Ice.BO;
using Ice.Core;
using Ice.Lib.UI;
using System;
using System.Linq;

namespace IceShell
{
    internal class WinFormData
    {
        private readonly object launchFormOptions;
        private readonly MenuDataSet.MenuRow menuRow;
        private readonly Session session;
        private readonly ShortcutInformation shortcutInformation;

        /// <summary>
        /// Here the row is kept as given and the shortcut stays null.
        /// </summary>
        public WinFormData(Session session, MenuDataSet.MenuRow menuRow, object launchFormOptions)
        {
            this.session = session;
            this.menuRow = menuRow;
            this.launchFormOptions = launchFormOptions;
        }

        /// <summary>
        /// The menu row is always set on this path, either the matching row or a blank one built
        /// from the shortcut.
        /// </summary>
        public WinFormData(Session session, ShortcutInformation shortcutInfo, object launchFormOptions)
        {
            this.session = session;
            this.shortcutInformation = shortcutInfo;
            this.launchFormOptions = launchFormOptions;
            // We may be launching UI that is in the menu, or some UI that is not. If we find a menu row for it, keep the row.
            menuRow = GetMenuRow(shortcutInfo);
        }

        /// <summary>
        /// Menu row may be null if standalone forms.
        /// </summary>
        public MenuDataSet.MenuRow MenuRow
        {
            get
            {
                return this.menuRow;
            }
        }

        public Session Session
        {
            get
            {   
                return session;
            }
        }

        public ShortcutInformation ShortcutInformation
        {
            get
            {
                return this.shortcutInformation;
            }
        }

        public object LaunchFormOptions
        {
            get
            {
                return this.launchFormOptions;
            }
        }

        private static MenuDataSet.MenuRow GetMenuRow(ShortcutInformation shortcutInfo)
        {
            //This shouldn't return null ever, but creates a "blank" menurow if MenuID isn't found
            try
            {
                // Single quotes are doubled so the name stays one string literal in the filter
                // expression; a null name becomes an empty string and matches nothing. Any failure
                // while looking up falls through to the blank row.
                var foundRows = BaseApp.SessionMgr.MenuDataManager.MenuData.Menu.Select("MenuID = '" + (shortcutInfo.UIAppName ?? string.Empty).Replace("'", "''") + "'");
                // Only an exact single match is used; zero or several matches both fall back to a
                // new blank row.
                if (foundRows.Length == 1)
                    return (MenuDataSet.MenuRow)foundRows[0];
            }
            catch
            {
            }

            // The blank row comes from a fresh dataset and is never added to a table, so it does
            // not appear in the shared menu data.
            MenuDataSet.MenuRow tmpRow = (new MenuDataSet()).Menu.NewMenuRow();
            tmpRow.MenuID = shortcutInfo.UIAppName;
            tmpRow.OptionType = string.Empty;
            tmpRow.OptionSubType = string.Empty;
            // A blank or whitespace description falls back to the app name for the shown text.
            tmpRow.MenuDesc = string.IsNullOrWhiteSpace(shortcutInfo.Description) ?
                shortcutInfo.UIAppName : shortcutInfo.Description;

            return tmpRow;
        }

    }
}
