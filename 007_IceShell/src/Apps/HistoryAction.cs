/*
 * Operations on a history: clearing it, reloading it, or adding to it.
 */
namespace IceShell.Apps
{
	public enum HistoryAction
	{
		Clear,
		Reload,
		Add
	}
}
