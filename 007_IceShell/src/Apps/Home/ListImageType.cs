/*
 * Marker images that a home page list can show, or none.
 */
namespace IceShell.Apps.Home
{
	public enum ListImageType
	{
		App,
		Bullet,
		Check,
		Diamond,
		None
	}
}
