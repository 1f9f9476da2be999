/*
 * Touch gesture kinds: swipes from each edge, tap, hold, or none.
 */
namespace IceShell.Apps.Controls.Touch
{
	public enum GestureType
	{
		SwipeFromTop,
		SwipeFromBottom,
		SwipeFromLeft,
		SwipeFromRight,
		Tap,
		Hold,
		None
	}
}
