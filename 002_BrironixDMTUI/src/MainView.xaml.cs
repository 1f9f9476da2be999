using System.Windows;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            // The menu entries, the import menu and the tabs are bound to MainViewModel by
            // Caliburn.Micro's name conventions.
            InitializeComponent();
        }
    }
}
