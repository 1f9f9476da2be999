using System.Windows;

namespace IceShell
{
    /// <summary>
    /// A bool to Font weight converter
    /// </summary>
    public class BoolToFontWeightConverter : BoolToValueConverter<FontWeight>
    { }
}
