using System.Windows.Media;

namespace IceShell.Apps.Controls
{
    /// <summary>
    /// Colour conversions for the theme code.
    /// </summary>
    public static class ColorUtilities
    {
        /// <summary>
        /// Converts "#AARRGGBB", "#RRGGBB" (or a colour name) to a colour.
        /// </summary>
        public static Color GetColorFromHex(string hex)
        {
            return (Color)ColorConverter.ConvertFromString(hex);
        }
    }
}
