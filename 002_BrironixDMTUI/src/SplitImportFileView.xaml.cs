/*
 * Code-behind for the split dialog's view. It lets a file dragged from outside be dropped on the
 * file name control, and it passes the first dropped path to the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for SplitImportFileView.xaml
    /// </summary>
    public partial class SplitImportFileView : UserControl
    {
        public SplitImportFileView()
        {
            InitializeComponent();
        }

        private void FileName_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Marks the drag-over as handled, so no later handler on the route acts on it.
            e.Handled = true;
        }

        private void FileName_Drop(object sender, DragEventArgs e)
        {
            string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first path is used when several files are dropped. DataContext is assumed
            // to be a SplitImportFileViewModel.
            if (data != null && data.Count() >= 1)
            {
                var viewModel = (this.DataContext as SplitImportFileViewModel);
                viewModel.SourceFilePath = data[0];

            }
            e.Handled = true;
        }
    }
}
