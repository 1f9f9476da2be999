using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using Brironix.DMT.Lib;
using Microsoft.Win32;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// One import tab: the source file and its data, the modes and logs chosen, and the Importer
    /// that runs the import with progress, pause, resume and cancel. The Importer's property
    /// changes (Count, RPM, CanChangeAdd, ProcessPauseButtonText, ...) are passed on, so the
    /// view's bindings to the same names here refresh.
    /// </summary>
    public class ImportViewModel : ViewModelBase, ITabViewModel
    {
        private readonly Importer _importer;
        private readonly DMTAppPropertiesDocument _properties;
        private readonly Arguments _arguments;
        private readonly TabsViewModel _tabs;
        private string _sourceFilePath;
        private DataTable _data;
        private bool _add;
        private bool _update;
        private bool _delete;
        private bool _writeCompleteLog;
        private bool _writeErrorLog;
        private bool _writeErrorInputFile;

        public ImportViewModel(Type type, string name, string description, DMTSession dmtSession, ImportMenuItem menuItem, TabsViewModel tabs, DMTWindowManager windowManager, string productName, DMTAppPropertiesDocument properties, Arguments arguments)
            : base(windowManager)
        {
            this.Name = name;
            this.Description = description;
            this._tabs = tabs;
            this._properties = properties;
            this._arguments = arguments;

            this._importer = new Importer(type, dmtSession, properties);
            this._importer.PropertyChanged += (s, e) => this.OnPropertyChanged(e.PropertyName);
            this._importer.ImportComplete += this._importComplete;

            // The modes start from the import's own defaults; the logs are all written.
            this._add = this._importer.DefaultAddNew;
            this._update = this._importer.DefaultUpdateExisting;
            this._delete = this._importer.DefaultDelete;
            this._writeCompleteLog = true;
            this._writeErrorLog = true;
            this._writeErrorInputFile = true;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The tab's header: the name, with the percentage done while the import runs, e.g.
        /// "UD01 1 (40%)".
        /// </summary>
        public string HeaderContent
        {
            get { return this._importer.IsRunning ? string.Format("{0} ({1}%)", this.Name, this._importer.ProgressPercentage) : this.Name; }
        }

        /// <summary>
        /// Setting a path of an existing file loads its data; an empty path clears the data.
        /// </summary>
        public string SourceFilePath
        {
            get { return this._sourceFilePath; }
            set
            {
                if (this._sourceFilePath != value)
                {
                    this._sourceFilePath = value;
                    this.OnPropertyChanged("SourceFilePath");

                    if (string.IsNullOrEmpty(value))
                    {
                        this._setData(null);
                    }
                    else if (File.Exists(value))
                    {
                        try
                        {
                            this.LoadData();
                        }
                        catch (Exception ex)
                        {
                            this._setData(null);
                            this._showError(Brironix.DMT.UI.Resources.Strings.ErrorMessage_ErrorReadingFile + ex.Message);
                        }
                    }
                    else
                    {
                        this._setData(null);
                        this._showError(Brironix.DMT.UI.Resources.Strings.ErrorMessage_FileDoesNotExist);
                    }
                    this.OnPropertyChanged("CanReload");
                }
            }
        }

        /// <summary>
        /// The loaded rows, shown in the tab.
        /// </summary>
        public DataView Data
        {
            get { return this._data == null ? null : this._data.DefaultView; }
        }

        public bool Add
        {
            get { return this._add; }
            set { this._add = value && this._importer.CanAddNew; this.OnPropertyChanged("Add"); }
        }

        public bool Update
        {
            get { return this._update; }
            set { this._update = value && this._importer.CanUpdateExisting; this.OnPropertyChanged("Update"); }
        }

        public bool Delete
        {
            get { return this._delete; }
            set { this._delete = value && this._importer.CanDelete; this.OnPropertyChanged("Delete"); }
        }

        public bool WriteCompleteLog
        {
            get { return this._writeCompleteLog; }
            set { this._writeCompleteLog = value; this.OnPropertyChanged("WriteCompleteLog"); }
        }

        public bool WriteErrorLog
        {
            get { return this._writeErrorLog; }
            set { this._writeErrorLog = value; this.OnPropertyChanged("WriteErrorLog"); }
        }

        public bool WriteErrorInputFile
        {
            get { return this._writeErrorInputFile; }
            set { this._writeErrorInputFile = value; this.OnPropertyChanged("WriteErrorInputFile"); }
        }

        #region Progress (from the Importer)

        public string Count
        {
            get { return this._importer.Count; }
        }

        public int ErrorCount
        {
            get { return this._importer.ErrorCount; }
        }

        public string StartTime
        {
            get { return this._importer.StartTime; }
        }

        public string EndTime
        {
            get { return this._importer.EndTime; }
        }

        public string RPM
        {
            get { return this._importer.RPM; }
        }

        public string EstDuration
        {
            get { return this._importer.EstDuration; }
        }

        public string Duration
        {
            get { return this._importer.Duration; }
        }

        public int ProgressPercentage
        {
            get { return this._importer.ProgressPercentage; }
        }

        #endregion

        #region Guards (raised by the Importer when its status changes)

        public bool CanChangeAdd
        {
            get { return !this._importer.IsRunning && this._importer.CanAddNew; }
        }

        public bool CanChangeUpdate
        {
            get { return !this._importer.IsRunning && this._importer.CanUpdateExisting; }
        }

        public bool CanChangeDelete
        {
            get { return !this._importer.IsRunning && this._importer.CanDelete; }
        }

        public bool CanChangeWriteCompleteLog
        {
            get { return !this._importer.IsRunning; }
        }

        public bool CanChangeWriteErrorLog
        {
            get { return !this._importer.IsRunning; }
        }

        public bool CanChangeWriteErrorInputFile
        {
            get { return !this._importer.IsRunning; }
        }

        public bool CanChangeSource
        {
            get { return !this._importer.IsRunning; }
        }

        public bool CanReload
        {
            get { return !this._importer.IsRunning && File.Exists(this._sourceFilePath); }
        }

        public bool CanClear
        {
            get { return !this._importer.IsRunning; }
        }

        public bool CanCancel
        {
            get { return this._importer.IsRunning; }
        }

        public bool CanCloseImport
        {
            get { return !this._importer.IsRunning; }
        }

        /// <summary>
        /// The Process/Pause button can act: data is loaded, or an import is running or paused.
        /// </summary>
        public bool CanProcessPause
        {
            get { return this._importer.IsRunning || (this._data != null && this._data.Rows.Count > 0); }
        }

        public string ProcessPauseButtonText
        {
            get
            {
                switch (this._importer.ImportStatus)
                {
                    case ImportStatus.Running:
                        return "Pause";
                    case ImportStatus.Paused:
                        return "Resume";
                    default:
                        return "Process";
                }
            }
        }

        public bool CanViewLogs
        {
            get { return this._importer.LogsExist; }
        }

        #endregion

        /// <summary>
        /// Reads the source file into the tab's data, through the command line's converter when
        /// one was given, and warns of columns the import does not know.
        /// </summary>
        public void LoadData()
        {
            DataProvider.LoadViaODBC = this._properties.LoadExcelViaODBC;
            this._setData(DataProvider.ProcessFile(this._sourceFilePath, this._arguments["Converter"], this._properties.TextFileDelimiter));

            string unknownColumns = this._importer.ValidateColumns(this._data.Columns);
            if (!string.IsNullOrEmpty(unknownColumns) && !this._arguments.HideResult)
            {
                this._showWarning("The following columns are not part of the import and will be ignored:\n\n" + unknownColumns);
            }
        }

        /// <summary>
        /// Starts the import of the loaded data with the tab's modes and logs; clearLogs deletes
        /// the logs of an earlier run first.
        /// </summary>
        public void Process(bool clearLogs)
        {
            try
            {
                this._importer.Process(this._data, this._sourceFilePath, this._add, this._update, this._delete, this._writeCompleteLog, this._writeErrorLog, this._writeErrorInputFile, clearLogs);
            }
            catch (Exception ex)
            {
                this._showError(ex.Message);
            }
            this.OnPropertyChanged("CanProcessPause");
        }

        /// <summary>
        /// Loads the source file again and starts the import.
        /// </summary>
        public void ProcessAfterLoad()
        {
            if (this._tryLoadData())
            {
                this.Process(true);
            }
        }

        /// <summary>
        /// The Process/Pause button: starts an import that is not running, pauses a running one
        /// and resumes a paused one.
        /// </summary>
        public void ProcessPause()
        {
            if (!this._importer.IsRunning)
            {
                this.Process(true);
            }
            else if (this._importer.ImportStatus == ImportStatus.Running)
            {
                this._importer.Pause();
            }
            else
            {
                this._importer.Resume();
            }
        }

        public void Cancel()
        {
            this._importer.Cancel();
        }

        /// <summary>
        /// Prompts for the source file.
        /// </summary>
        public void ChangeSource()
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".csv",
                Filter = "CSV / Excel 2003 / 2007 / TAB / TXT(*.csv;*.xls;*.xlsx;*.xlsm;*.tab;*.txt)|*.csv;*.xls;*.xlsx;*.xlsm;*.tab;*.txt",
                InitialDirectory = this._properties.FileDialogInitialDirectory
            };

            if (dlg.ShowDialog() == true && !string.IsNullOrEmpty(dlg.FileName))
            {
                // Setting the same path again reloads the file.
                this._sourceFilePath = null;
                this.SourceFilePath = dlg.FileName;
            }
        }

        public void Reload()
        {
            this._tryLoadData();
        }

        /// <summary>
        /// Loads the source file; false, with the error shown, when it cannot be read.
        /// </summary>
        private bool _tryLoadData()
        {
            try
            {
                this.LoadData();
                return true;
            }
            catch (Exception ex)
            {
                this._showError(Brironix.DMT.UI.Resources.Strings.ErrorMessage_ErrorReadingFile + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Empties the tab: no source file and no data.
        /// </summary>
        public void Clear()
        {
            this.SourceFilePath = string.Empty;
        }

        /// <summary>
        /// Opens the logs of the last run in the default data editor (or the program the system
        /// opens them with).
        /// </summary>
        public void ViewLogs()
        {
            foreach (string logFileName in new[] { this._importer.CompleteLogFileName, this._importer.ErrorLogFileName, this._importer.ErrorInputFileName })
            {
                if (!File.Exists(logFileName))
                {
                    continue;
                }

                try
                {
                    if (string.IsNullOrEmpty(this._properties.DefaultDataEditor))
                    {
                        System.Diagnostics.Process.Start(logFileName);
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(this._properties.DefaultDataEditor, "\"" + logFileName + "\"");
                    }
                }
                catch (Exception ex)
                {
                    this._showError(Brironix.DMT.UI.Resources.Strings.ErrorMessage_ErrorViewingFile + ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the template builder for this import, with the loaded columns preselected.
        /// </summary>
        public void TemplateBuilder()
        {
            this._windowManager.ShowWindow(new TemplateBuilderViewModel(this._windowManager, this._importer.Import, this._data, this._properties));
        }

        public void CloseImport()
        {
            this._tabs.CloseImport(this);
            this._importer.Import.Dispose();
        }

        private void _setData(DataTable data)
        {
            this._data = data;
            this._importer.DataUpdated(data);
            this.OnPropertyChanged("Data");
            this.OnPropertyChanged("CanProcessPause");
        }

        // The message boxes are shown from these alone, so the tab's other members run where
        // there is no WPF.
        private void _showError(string message)
        {
            MessageBox.Show(message, this.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void _showWarning(string message)
        {
            MessageBox.Show(message, this.Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void _showInformation(string message)
        {
            MessageBox.Show(message, this.Name, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void _importComplete(object sender, ImportCompleteEventArgs e)
        {
            this.OnPropertyChanged("CanProcessPause");
            this.OnPropertyChanged("CanViewLogs");

            // Runs started by a playlist or from the command line show no result box.
            if (this._arguments.HideResult)
            {
                return;
            }

            if (!string.IsNullOrEmpty(e.Error))
            {
                this._showError(e.Error);
            }
            else
            {
                string result = string.Format("Import complete.\n\nRecords:\t{0}\nErrors:\t{1}", this.Count, this.ErrorCount);
                if (this.ErrorCount > 0)
                {
                    this._showWarning(result);
                }
                else
                {
                    this._showInformation(result);
                }
            }
        }
    }
}
