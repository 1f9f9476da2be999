using System.Windows.Media;

namespace IceShell
{
    /// <summary>
    /// This converter is used to convert boolean to dependency property brush value
    /// </summary>
    public class BoolToBrushConverter : BoolToValueConverter<Brush>
    {}
}
