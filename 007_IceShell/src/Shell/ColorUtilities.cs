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

        /// <summary>
        /// The "#AARRGGBB" text of a colour.
        /// </summary>
        public static string GetHexFromColor(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
