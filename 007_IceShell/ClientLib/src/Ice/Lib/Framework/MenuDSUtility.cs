using Ice.BO;

namespace Ice.Lib.Framework
{
	public static class MenuDSUtility
	{
		/// <summary>
		/// The menu row of menuID, or null (also when there are no menu rows).
		/// </summary>
		public static MenuDataSet.MenuRow FindMenuID(MenuDataSet menuData, string menuID)
		{
			return menuData == null ? null : menuData.Menu.FindByMenuID(menuID);
		}
	}
}
