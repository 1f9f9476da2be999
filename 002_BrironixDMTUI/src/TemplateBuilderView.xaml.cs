/*
 * Code-behind for the template builder control; it only loads the XAML, and the grid selection
 * handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for TemplateBuilderView.xaml
    /// </summary>
    public partial class TemplateBuilderView : UserControl
    {
        public TemplateBuilderView()
        {
            InitializeComponent();
        }

        private void DataGrid_Selected(object sender, RoutedEventArgs e)
        {
        }
    }
}
