// Stand-in for Infragistics' ColorPaletteControl (Infragistics.Controls.Editors): shows five
// colours side by side; the shell sets Color1 to Color5 and tells palettes apart by Name.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A row of five colour swatches.
    /// </summary>
    public class ColorPaletteControl : ContentControl
    {
        public static readonly DependencyProperty Color1Property = DependencyProperty.Register("Color1", typeof(Brush), typeof(ColorPaletteControl));
        public static readonly DependencyProperty Color2Property = DependencyProperty.Register("Color2", typeof(Brush), typeof(ColorPaletteControl));
        public static readonly DependencyProperty Color3Property = DependencyProperty.Register("Color3", typeof(Brush), typeof(ColorPaletteControl));
        public static readonly DependencyProperty Color4Property = DependencyProperty.Register("Color4", typeof(Brush), typeof(ColorPaletteControl));
        public static readonly DependencyProperty Color5Property = DependencyProperty.Register("Color5", typeof(Brush), typeof(ColorPaletteControl));

        public ColorPaletteControl()
        {
            var row = new UniformGrid { Rows = 1, Columns = 5, HorizontalAlignment = HorizontalAlignment.Left };
            foreach (var property in new[] { Color1Property, Color2Property, Color3Property, Color4Property, Color5Property })
            {
                var swatch = new Rectangle { Width = 24, Height = 24 };
                swatch.SetBinding(Shape.FillProperty, new Binding(property.Name) { Source = this });
                row.Children.Add(swatch);
            }

            Content = row;
        }

        public Brush Color1
        {
            get { return (Brush)GetValue(Color1Property); }
            set { SetValue(Color1Property, value); }
        }

        public Brush Color2
        {
            get { return (Brush)GetValue(Color2Property); }
            set { SetValue(Color2Property, value); }
        }

        public Brush Color3
        {
            get { return (Brush)GetValue(Color3Property); }
            set { SetValue(Color3Property, value); }
        }

        public Brush Color4
        {
            get { return (Brush)GetValue(Color4Property); }
            set { SetValue(Color4Property, value); }
        }

        public Brush Color5
        {
            get { return (Brush)GetValue(Color5Property); }
            set { SetValue(Color5Property, value); }
        }
    }
}
