using System.Windows;

namespace IceShell
{
    /// <summary>
    /// Bool to Visibility converter
    /// </summary>
    public class BoolToVisibilityConverter : BoolToValueConverter<Visibility>
    {}
}
