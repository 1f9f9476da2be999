using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for ClassicMenuView.xaml
    /// </summary>
    public partial class ClassicMenuView : UserControl
    {
        public ClassicMenuView()
        {
            // Loads the XAML markup and must run before named elements are used.
            InitializeComponent();
        }
    }
}
