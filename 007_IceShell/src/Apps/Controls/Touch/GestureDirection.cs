/*
 * Touch gesture directions: none, single, diagonal and two-step turns, or all.
 */
namespace IceShell.Apps.Controls.Touch
{
	public enum GestureDirection
	{
		None,
		Up,
		Down,
		Right,
		Left,
		UpRight,
		DownRight,
		DownLeft,
		UpLeft,
		RightUp,
		RightDown,
		LeftDown,
		LeftUp,
		All
	}
}
