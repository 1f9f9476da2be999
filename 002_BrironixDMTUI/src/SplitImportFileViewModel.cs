/*
 * Dialog view model for splitting a CSV import file. The source path comes from LoadFile, from a
 * file dropped on the view or from binding, and the file count comes from binding. SplitFile
 * checks both, then runs SplitImportFile.RunCSVSplit on a BackgroundWorker. Progress events update
 * progressCurrent for the progress bar, and the completed handler shows either the error or a
 * success message; only on success does it close the dialog.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using Microsoft.Win32;
using System.Windows;


namespace Brironix.DMT.UI
{
    public class SplitImportFileViewModel : ViewModelBase, IHaveDisplayName, IDialogWindowViewModel
    {
        /// <summary>
        /// The title is fixed, and the setter ignores any value assigned to it.
        /// </summary>
        public string DisplayName { get { return "Split Import File"; } set { } }
        private string _sourceFilePath;
        public int _progressCurrent;
        private BackgroundWorker _Worker; 
        /// <summary>
        /// Progress percentage from 0 to 100 for binding. It raises a change notification only when
        /// the value actually changes.
        /// </summary>
        public int progressCurrent
        {
            get
            {
                return _progressCurrent;
            }
            set
            {
                if (_progressCurrent != value)
                {
                    _progressCurrent = value;
                    OnPropertyChanged("progressCurrent");
                }
            }
        }
        public string SourceFilePath
        {
            get
            {
                return this._sourceFilePath;
            }
            set
            {
                if (this._sourceFilePath != value)
                {
                    this._sourceFilePath = value;
                    this.OnPropertyChanged("SourceFilePath");
                }
            }
        }

        /// <summary>
        /// Number of output files. SplitFile refuses values of 1 or less.
        /// </summary>
        public int FileCount { get; set; }

        public void Cancel()
        {
            _close();
        }

        /// <summary>
        /// When the dialog is cancelled, the current path stays unchanged.
        /// </summary>
        public void LoadFile()
        {
            string strFileName = string.Empty;
            string strDefaultExt = ".csv";
            string strFilter = "CSV | *.csv";

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.FileName = strFileName;
            dlg.DefaultExt = strDefaultExt;
            dlg.Filter = strFilter;

            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                string inputFileName = dlg.FileName;

                if (!string.IsNullOrEmpty(inputFileName))
                {
                    this.SourceFilePath = inputFileName;
                }
            }
        }

        public SplitImportFileViewModel(DMTWindowManager windowManager)
            
            : base(windowManager)
        {
            // The field already starts at 0, so this assignment raises no change notification.
            this.progressCurrent = 0;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, each with its own message box.
        /// EndsWith is case-sensitive, so a name ending in .CSV is refused. A count of 1 is refused
        /// here, although SplitImportFile.DoSplit accepts it.
        /// </summary>
        public void SplitFile()
        {
            if (string.IsNullOrEmpty(SourceFilePath))
            {
                MessageBox.Show("Invalid File Name", "File Split Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (!System.IO.File.Exists(SourceFilePath))
            {
                MessageBox.Show("ERROR: File " + SourceFilePath + " not found", "File Split Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (!SourceFilePath.EndsWith(".csv"))
            {
                MessageBox.Show("CSV files only", "File Split Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (FileCount <= 1)
            {
                MessageBox.Show("Invalid File Count", "File Split Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // A new worker is created for each run, and all handlers are attached before
            // RunWorkerAsync starts it.
            _Worker = new BackgroundWorker();
            _Worker.WorkerReportsProgress = true;
            _Worker.DoWork += new DoWorkEventHandler(_Worker_DoWork);
            _Worker.ProgressChanged += new ProgressChangedEventHandler(_Worker_ProgressChanged);
            _Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted);
            _Worker.RunWorkerAsync();
        }

        void _Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and reads SourceFilePath and FileCount from there while the
            // split is in progress.
            SplitImportFile.RunCSVSplit(SourceFilePath, FileCount, _Worker);
        }

        void _Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised on every 1000th row. When the worker was started from the UI thread, this
            // runs on that thread, so the bound property can be set directly.
            progressCurrent = e.ProgressPercentage;
        }

        /// <summary>
        /// Reports an exception from the split, which arrives in e.Error, and leaves the dialog
        /// open; otherwise reports success.
        /// </summary>
        void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show("ERROR: " + e.Error.Message, "File Split Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            System.Windows.MessageBox.Show("Files Created", "File Split Success", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            this._close();
        }

        private delegate void UpdateProgressBarDelegate(DependencyProperty dp, Object value);
        
    }
}
