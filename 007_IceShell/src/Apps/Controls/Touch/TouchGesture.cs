using System.Windows;

namespace IceShell.Apps.Controls.Touch
{
    /// <summary>
    /// Utilization of the touch interface happens through gestures.
    ///  In this file we will have a few classes that help determine
    ///  swipes in various directions, what was the name function they performed
    /// </summary>
    public class TouchGesture
    {
        //The direction that the gesture moved
        public GestureDirection Direction;
        //The type of the gesture
        public GestureType Type;
        //Where the Mouse Gesture originated
        public UIElement Source;

        /// <summary>
        /// Source is the control that the tracker measured positions against.
        /// </summary>
        public TouchGesture(GestureDirection dir, GestureType type, UIElement source)
        {
            Direction = dir;
            Type = type;
            Source = source;
        }
    }
}
