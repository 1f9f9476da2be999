using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for LicenseInfoView.xaml
    /// </summary>
    public partial class LicenseInfoView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; content comes from LicenseInfoViewModel.
        /// </summary>
        public LicenseInfoView()
        {
            InitializeComponent();
        }
    }
}
