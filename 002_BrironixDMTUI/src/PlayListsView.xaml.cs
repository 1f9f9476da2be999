/*
 * Code-behind for the playlist view. Dropping a file sets the view model's SourceFilePath,
 * clicking a text block picks a file into that block's text, and hiding the view flags the
 * playlist as cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Linq;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for PlayListsView.xaml
    /// </summary>
    public partial class PlayListsView : UserControl
    {

        public PlayListsView()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Marking the preview event handled keeps the control's own drag-over handling from
        /// running, so file drags reach the Drop handler.
        /// </summary>
        private void SourceFilePath_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        private void SourceFilePath_Drop(object sender, DragEventArgs e)
        {
            string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first dropped file is used; any others are ignored.
            if (fileNames != null && fileNames.Count() >= 1)
            {
                (DataContext as PlayListsViewModel).SourceFilePath = fileNames[0];
            }
            e.Handled = true;
        }

        private void TextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                string fileName = string.Empty;
                string defaultExt = ".csv";
                string filter = "CSV / Excel 2003 / 2007 / TAB / TXT(*.csv;*.xls;*.xlsx;*.xlsm;*.tab;*.txt)|*.csv;*.xls;*.xlsx;*.xlsm;*.tab;*.txt";

                var dlg = new OpenFileDialog() { FileName = fileName, DefaultExt = defaultExt, Filter = filter };


                bool? dialogResult = dlg.ShowDialog();
                if (dialogResult == true)
                {
                    // Only the TextBlock text changes; whether the view model sees the path
                    // depends on the binding.
                    textBlock.Text = dlg.FileName;
                }
            }
        }

        /// <summary>
        /// Hiding sets PlayListCancelled to true, and showing the view again sets it back to false.
        /// The run loops in the view model read this flag.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) //when view is hidden
        {

            (this.DataContext as PlayListsViewModel).PlayListCancelled = !(sender as UserControl).IsVisible;

        }
    }
}
