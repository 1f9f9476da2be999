using System;

namespace Ice.Lib.SecRights
{
	/// <summary>
	/// The security rights the client read from the server (the menus a user may open). Clearing
	/// makes the client read them again, after another user logged on.
	/// </summary>
	public static class SecRightsHandler
	{
		/// <summary>
		/// Raised when the rights read so far are to be forgotten.
		/// </summary>
		internal static event EventHandler CacheCleared;

		public static void ClearCache()
		{
			CacheCleared?.Invoke(null, EventArgs.Empty);
		}
	}
}
