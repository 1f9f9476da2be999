using System.Windows;
using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for ChangeCompanyView.xaml
    /// </summary>
    public partial class ChangeCompanyView : UserControl
    {
        /// <summary>
        /// OK and Cancel are bound by Caliburn.Micro naming convention; there is no code-behind
        /// logic.
        /// </summary>
        public ChangeCompanyView()
        {
            InitializeComponent();
        }
    }
}
