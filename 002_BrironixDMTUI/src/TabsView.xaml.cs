using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for TabsView.xaml
    /// </summary>
    public partial class TabsView : UserControl
    {
        public TabsView()
        {
            InitializeComponent();
        }
    }
}
