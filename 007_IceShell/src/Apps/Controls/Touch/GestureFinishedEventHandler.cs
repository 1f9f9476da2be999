/*
 * Callback raised when a touch gesture finishes, with its stylus event arguments.
 */
using System.Windows.Input;

namespace IceShell.Apps.Controls.Touch
{
	public delegate void GestureFinishedEventHandler(TouchGesture gesture, StylusEventArgs args);
}
