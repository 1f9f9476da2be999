using Ice.Core;
using Ice.Lib.Framework;

namespace IceShell
{
    /// <summary>
    /// Menu checks across sessions.
    /// </summary>
    internal static class MenuHelper
    {
        /// <summary>
        /// True when the menu item is in the menu the session's user gets for its company and
        /// site (the menu holds only the items the user may open there).
        /// </summary>
        internal static bool UserCanAccessMenu(Session session, string menuID)
        {
            Ice.BO.MenuDataSet menuData = BaseApp.SessionMgr.SessionCache.MenuCache.GetMenu(session);
            return menuData != null && MenuDSUtility.FindMenuID(menuData, menuID) != null;
        }
    }
}
