/*
 * Gives any InputEventArgs a single GetPosition call that serves mouse-button and stylus events
 * alike.
 */
using Ice.BO;
using System.Windows.Input;

namespace IceShell
{
    public static class ExtensionMethods
    {
        public static System.Windows.Point GetPosition(
      this InputEventArgs e,
      System.Windows.IInputElement relativeTo)
        {
            if (e is MouseButtonEventArgs)
                return ((MouseButtonEventArgs)e).GetPosition(relativeTo);
            if (e is StylusEventArgs)
                return ((StylusEventArgs)e).GetPosition(relativeTo);
            // Any other kind of input event yields the point (0,0).
            return new System.Windows.Point();
        }
    }
}
