/*
 * Exports each dataset in a menu list to its own file in a folder named on the command line. Files
 * are CSV by default, or XML when the ExportDataFormat argument is "xml". AutoRun checks that the
 * folder exists, then starts a cancellable BackgroundWorker whose DoWork handler walks the list,
 * gets each item's table from ExportDatasetsLib and writes it out. Progress events update
 * ProgressPercentage and CurrentDataset, and the completion event closes the view. An error on one
 * item pauses the worker while the UI thread asks whether to go on; a No answer and the Cancel
 * command both go through _cancel.
 */
using Caliburn.Micro;
using Brironix.DMT.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Brironix.DMT.UI.Resources;


namespace Brironix.DMT.UI
{
    public class ExportDatasetsViewModel : ViewModelBase, IAutoRun, IHaveDisplayName, IHaveDefaultWidth
    {
        /// <summary>
        /// Set only in the constructor; when false, CSV is written.
        /// </summary>
        bool _xmlFormat = false;
        private DMTSession _dmtSession;
        private IList<ImportMenuItem> _menuCollection;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Carries an error message from the worker thread to _confirmContinue on the UI thread. It
        /// is set just before the Invoke and cleared after the prompt.
        /// </summary>
        private string _currentError;
        public string CurrentDataset { get; set; }
        public int ProgressPercentage { get; set; }
        public string CancelButtonText { get; set; }
        public ICommand CancelCommand { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Fixed width for this dialog.
        /// </summary>
        public int Width
        {
            get { return 400; }
        }

        /// <summary>
        /// If the folder is missing, no worker is started, so nothing is exported and the
        /// completion handler never closes the view.
        /// </summary>
        public void AutoRun()
        {
            // Start export process after application load
            if (!System.IO.Directory.Exists(_targetFolder))
            {
                MessageBox.Show("The following path:\n" + _targetFolder + " does not exist.\nThe export can not be carried out.", "Invalid Path", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Handlers are attached before RunWorkerAsync, so the first progress report and the
            // completion are not missed. Cancellation is enabled so that _cancel can call
            // CancelAsync.
            _backgroundWorker = new BackgroundWorker() { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            _backgroundWorker.ProgressChanged += _backgroundWorker_ProgressChanged;
            _backgroundWorker.DoWork += ExportDataSets;
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Comes from the ExportData argument. A null value makes Directory.Exists return false,
        /// which stops AutoRun.
        /// </summary>
        string _targetFolder = "";

        public ExportDatasetsViewModel(Arguments commandArguments, DMTSession dmtSession, IList<ImportMenuItem> menuCollection, DMTWindowManager windowManager)
            : base(windowManager)
        {
            // The argument is null-checked before the compare, and the match ignores case, so
            // "XML" also selects XML output.
            if (commandArguments["ExportDataFormat"] != null && string.Compare(commandArguments["ExportDataFormat"], "xml", true) == 0)
                _xmlFormat = true;
            _targetFolder = commandArguments["ExportData"];
            _dmtSession = dmtSession;
            _menuCollection = menuCollection;

            CurrentDataset = string.Empty;
            CancelButtonText = "Cancel";
            CancelCommand = new RelayCommand((x) => { _cancel(); });
            DisplayName = "Exporting datasets";
        }

        /// <summary>
        /// Percentages outside 0 to 100 are ignored. A non-null UserState (the item description)
        /// becomes the shown dataset name.
        /// </summary>
        void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100)
                this.ProgressPercentage = e.ProgressPercentage;
            if (e.UserState != null)
                this.CurrentDataset = e.UserState as string;
        }

        /// <summary>
        /// Runs whether the loop finished, was cancelled or stopped on an exception.
        /// </summary>
        void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _close();
        }

        private void ExportDataSets(object sender, DoWorkEventArgs e)
        {
            var bw = sender as BackgroundWorker;

            for (int i = 0; i < _menuCollection.Count; i++)
            {
                // Cancellation is checked only before each item, so an export already in progress
                // finishes first.
                if (bw.CancellationPending)
                {
                    CancelButtonText = "Cancelling...";
                    break;
                }
                var item = _menuCollection[i];

                // The percentage is taken before the item is exported. With 4 items, the reports
                // are 0, 25, 50 and 75, and 100 is never reported from the loop.
                Double percent = (((Double)i / ((Double)_menuCollection.Count))) * 100;
                bw.ReportProgress(Convert.ToInt32(percent), item.Description);

                var datasetLib = new ExportDatasetsLib(_dmtSession);
                try
                {
                    var explorer = datasetLib.GetDataSetExplorer(item.Type);
                    // Only backslashes and forward slashes are removed, so "Sales/Returns" becomes
                    // "SalesReturns.csv" inside the target folder.
                    string fileName = item.Description.Replace("\\", "").Replace("/", "");

                    DataView dataView = new DataView(explorer.DataTable);

                    if (_xmlFormat)
                    {
                        String xmlPath = System.IO.Path.Combine(_targetFolder, fileName + ".xml");
                        if (File.Exists(xmlPath))
                            File.Delete(xmlPath);
                        using (FileStream fs = new FileStream(xmlPath, FileMode.Create))
                        {
                            // WriteXml is called on the underlying table, so the whole table is
                            // written.
                            dataView.Table.WriteXml(fs);
                            fs.Close();
                        }
                    }
                    else
                    {
                        String csvPath = System.IO.Path.Combine(_targetFolder, fileName + ".csv");
                        if (File.Exists(csvPath))
                            File.Delete(csvPath);

                        using (TextWriter writer = new StreamWriter(csvPath))
                        {
                            // The header joins the column names with commas; names are not quoted.
                            string columns = string.Empty;
                            foreach (DataColumn col in dataView.Table.Columns)
                            {
                                if (!string.IsNullOrEmpty(columns))
                                    columns += ",";
                                columns += col.ColumnName;
                            }
                            writer.WriteLine(columns);
                            foreach (DataRow row in dataView.Table.Rows)
                            {
                                string line = string.Empty;
                                for (int j = 0; j < dataView.Table.Columns.Count; j++)
                                {
                                    if (!string.IsNullOrEmpty(line))
                                        line += ",";
                                    // Values with commas, quotes or line breaks are wrapped in
                                    // quotes, and quotes inside values are doubled.
                                    if (row[j].ToString().IndexOfAny(new[] { ',', '"', '\r', '\n' }) > -1)
                                        line += "\"" + row[j].ToString().Replace("\"", "\"\"") + "\"";
                                    else
                                        line += row[j].ToString();
                                }
                                writer.WriteLine(line);
                            }
                            writer.Flush();
                            writer.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An item whose explorer throws with this exact message (case ignored) is
                    // skipped without a prompt.
                    if (string.Compare("The method or operation is not implemented.", ex.Message, true) == 0)
                        continue;

                    // The message is kept in a field so the callback marshalled to the UI thread
                    // can show it.
                    this._currentError = ex.Message;
                    // The worker waits until the UI thread answers the prompt; if the user
                    // cancels, the loop stops at the next item.
                    Application.Current.Dispatcher.Invoke(new Action(_confirmContinue));
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Answering No requests cancellation, which the worker sees before
        /// the next item.
        /// </summary>
        private void _confirmContinue()
        {
            if (MessageBox.Show("Do you want to continue?\n" + this._currentError, "Continue Processing", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                _cancel();
            _currentError = "";
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; the loop in ExportDataSets must notice it.
        /// When no worker is running, the call does nothing.
        /// </summary>
        private void _cancel()
        {
            if (_backgroundWorker != null && _backgroundWorker.IsBusy)
                _backgroundWorker.CancelAsync();
        }
    }
}
