using System.Windows.Controls;
namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for ExportDatasetsView.xaml
    /// </summary>
    public partial class ExportDatasetsView : UserControl
    {
        /// <summary>
        /// The layout and bindings come from the XAML; there is no code-behind logic.
        /// </summary>
        public ExportDatasetsView()
        {
            InitializeComponent();
        }
    }
}
