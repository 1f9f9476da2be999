using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the dialog's logic lives in PreferencesViewModel.
        /// </summary>
        public PreferencesView()
        {
            InitializeComponent();
        }
    }
}
