// Stand-in for Infragistics' ColorPalette and ColorPaletteCollection
// (Infragistics.Controls.Editors): a named list of colours, and a list of such palettes that a
// view keeps as a resource ("palettes", "BgPalettes").
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A palette of colours; each entry's Color is the colour. In XAML the entries are written
    /// as the palette's content, e.g. &lt;SolidColorBrush Color="#FF1BA1E2" /&gt;.
    /// </summary>
    [ContentProperty("Colors")]
    public class ColorPalette
    {
        public ColorPalette()
        {
            Colors = new ObservableCollection<SolidColorBrush>();
        }

        public ObservableCollection<SolidColorBrush> Colors { get; }
    }

    /// <summary>
    /// A list of palettes, read by index.
    /// </summary>
    public class ColorPaletteCollection : ObservableCollection<ColorPalette>
    {
    }
}
