/*
 * Code-behind for the playbook screen. It lets a dropped file or a file picked in an open dialog
 * supply a path, and it reports the view's visibility to the PlayBookViewModel held in its
 * DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for PlayBookView.xaml
    /// </summary>
    public partial class PlayBookView : UserControl
    {
        public PlayBookView()
        {
            InitializeComponent();
        }

        private void SourceFilePath_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Marking the preview drag event handled lets the drop reach SourceFilePath_Drop.
            e.Handled = true;
        }

        private void SourceFilePath_Drop(object sender, DragEventArgs e)
        {
            // Only the first of several dropped files is used, and setting SourceFilePath makes
            // the view model load it.
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files != null && files.Count() >= 1)
            {
                var viewModel = (DataContext as PlayBookViewModel);
                viewModel.SourceFilePath = files[0];
            }
            e.Handled = true;
        }

        private void PlayList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The chosen path is written to the clicked TextBlock's Text rather than to the view
            // model.
            if (sender is TextBlock tb)
            {
                var fileName = string.Empty;
                var defaultExt = ".csv";
                var filter = "CSV(*.csv)|*.csv";

                var dlg = new Microsoft.Win32.OpenFileDialog
                {
                    FileName = fileName,
                    DefaultExt = defaultExt,
                    Filter = filter
                };

                var result = dlg.ShowDialog();
                if (result == true)
                {
                    // Open document
                    tb.Text = dlg.FileName;
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (DataContext as PlayBookViewModel);
            // Hiding the view sets PlayBookCancelled, which stops a running playbook before its
            // next playlist; showing the view again clears the flag.
            viewModel.PlayBookCancelled = !((PlayBookView)sender).IsVisible;
        }
    }
}
