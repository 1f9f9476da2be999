/*
 * Blurs a UI element around one call, or through separate begin and end calls.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace IceShell.Apps
{
    public static class UIElementExtensions
    {
        public static TResult Blur<TResult>(this UIElement element, Func<TResult> action)
        {
            BeginBlur(element);
            // The finally step sets Effect to null even if action throws, which also clears any
            // effect set before BeginBlur.
            try { return action(); }
            finally { EndBlur(element); }
        }

        public static void BeginBlur(this UIElement element, double radius = 5) =>
            element.Effect = new BlurEffect { Radius = radius };

        public static void EndBlur(this UIElement element) =>
            element.Effect = null;
    }
}
