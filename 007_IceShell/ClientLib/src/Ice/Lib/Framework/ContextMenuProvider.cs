using System.Collections.Generic;

using Ice.Core;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The context menus of fields: set up for the session the user works in.
	/// </summary>
	public static class ContextMenuProvider
	{
		/// <summary>
		/// The session whose context menus are shown.
		/// </summary>
		public static Session Session { get; private set; }

		public static void InitializeContextMenu(Session session)
		{
			Session = session;
		}
	}
}
