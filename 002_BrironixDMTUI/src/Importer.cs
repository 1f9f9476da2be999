/*
 * Runs one import of a DataTable on an ExtendedBackgroundWorker and turns each progress report
 * into bindable statistics and appended log files. Process stores the run options, checks the
 * required columns, derives the three log names from the source path, can clear those logs, and
 * then starts the worker. The worker's DoWork hands the whole table to the IImport built in the
 * constructor. Each report that import sends goes to _worker_ProgressChanged, which advances the
 * counter, computes estimates, raises ErrorOccurred and ProgressChanged, and writes through
 * _writeLog. On completion a summary is appended, the status is reset and ImportComplete carries
 * the worker's error message, if any.
 */
using Brironix.DMT.Lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Property setters raise PropertyChanged for their own names, and the ImportStatus and
    /// ProgressPercentage setters also raise names this class does not define, such as
    /// HeaderContent and CanCancel.
    /// </summary>
    class Importer : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Holds "current/total" while a run reports progress, or the bare row count set by
        /// DataUpdated.
        /// </summary>
        private string _Count;
        private int _ErrorCount;
        private string _StartTime;
        private string _EndTime;
        private string _RPM;
        private string _EstDuration;
        private string _Duration;
        private int _ProgressPercentage;
        private bool _DefaultDelete;
        private bool _CanDelete;

        /// <summary>
        /// Derived from _sourceFilePath by _updateFileNames on each Process call, and null before
        /// the first call.
        /// </summary>
        public string ErrorLogFileName;
        public string ErrorInputFileName;
        public string CompleteLogFileName;

        /// <summary>
        /// These are public delegate fields rather than events; subscribers combine with += and
        /// each is invoked only after a null check.
        /// </summary>
        public EventHandler<ImportCompleteEventArgs> ImportComplete;
        public EventHandler<ImportErrorEventArgs> ErrorOccurred;
        public EventHandler<ProgressChangedEventArgs> ProgressChanged;

        private ImportStatus _ImportStatus;

        /// <summary>
        /// Options captured by Process; the worker handlers and the completion handler read them
        /// later on other calls.
        /// </summary>
        private bool _writeCompleteLog;
        private bool _writeErrorLog;
        private bool _writeErrorInputFile;
        private bool _add;
        private bool _update;
        private bool _delete;
        private DataTable _data;
        private string _sourceFilePath;

        /// <summary>
        /// Set once the header row is written to the reprocess file; Process and completion reset
        /// it, so every run writes its own header.
        /// </summary>
        bool _errorInputFileHeaderWritten;
        /// <summary>
        /// _current counts progress reports, not rows; _total and both start values are set when
        /// DoWork begins.
        /// </summary>
        private int _current;
        private int _total;
        private int _start;
        private DateTime _startTime;

        /// <summary>
        /// Record limit from the session; zero or less means no limit.
        /// </summary>
        private int _limit;
       

        private Brironix.DMT.Lib.DMTSession _dmtSession;
        private DMTAppPropertiesDocument _dmtAppProperties;

        private ExtendedBackgroundWorker _worker;

        #endregion Fields

        #region Properties

        public string Count
        {
            get { return _Count; }
            private set { _Count = value; OnPropertyChanged("Count"); }
        }

        public int ErrorCount
        {
            get { return _ErrorCount; }
            private set { _ErrorCount = value; OnPropertyChanged("ErrorCount"); }
        }

        public string StartTime
        {
            get { return _StartTime; }
            private set { _StartTime = value; OnPropertyChanged("StartTime"); }
        }

        public string EndTime
        {
            get { return _EndTime; }
            private set { _EndTime = value; OnPropertyChanged("EndTime"); }
        }

        public string RPM
        {
            get { return _RPM; }
            private set { _RPM = value; OnPropertyChanged("RPM"); }
        }

        public string EstDuration
        {
            get { return _EstDuration; }
            private set { _EstDuration = value; OnPropertyChanged("EstDuration"); }
        }

        public string Duration
        {
            get { return _Duration; }
            private set { _Duration = value; OnPropertyChanged("Duration"); }
        }

        public int ProgressPercentage
        {
            get { return _ProgressPercentage; }
            private set { _ProgressPercentage = value; OnPropertyChanged("ProgressPercentage"); OnPropertyChanged("HeaderContent"); }
        }

        public bool DefaultDelete
        {
            get { return _DefaultDelete; }
            private set { _DefaultDelete = value; OnPropertyChanged("Delete"); }
        }

        public bool CanDelete
        {
            get { return _CanDelete; }
            private set { _CanDelete = value; OnPropertyChanged("CanChangeDelete"); }
        }

        public bool DefaultAddNew { get; private set; }

        public bool CanAddNew { get; private set; }

        public bool DefaultUpdateExisting { get; private set; }

        public bool CanUpdateExisting { get; private set; }

        /// <summary>
        /// Every assignment raises the same set of notifications, whatever the new or old value.
        /// </summary>
        public ImportStatus ImportStatus
        {
            get { return _ImportStatus; }
            private set
            {
                _ImportStatus = value;
                OnPropertyChanged("CanChangeUpdate");
                OnPropertyChanged("HeaderContent");
                OnPropertyChanged("CanChangeDelete");
                OnPropertyChanged("CanChangeAdd");
                OnPropertyChanged("ProcessPauseButtonText");
                OnPropertyChanged("CanCancel");
                OnPropertyChanged("CanChangeWriteErrorLog");
                OnPropertyChanged("CanChangeWriteErrorInputFile");
                OnPropertyChanged("CanChangeWriteCompleteLog");
                OnPropertyChanged("HeaderContent");
                OnPropertyChanged("CanChangeSource");
                OnPropertyChanged("CanReload");
                OnPropertyChanged("CanClear");
                OnPropertyChanged("CanCloseImport");
            }
        }

        public IImport Import { get; private set; }

        /// <summary>
        /// File.Exists returns false for a null name, so this is false before Process has derived
        /// the names.
        /// </summary>
        public bool LogsExist
        {
            get { return System.IO.File.Exists(CompleteLogFileName) || System.IO.File.Exists(ErrorInputFileName) || System.IO.File.Exists(ErrorLogFileName); }
        }

        /// <summary>
        /// A paused run still counts as running, because the worker has not finished.
        /// </summary>
        public bool IsRunning
        {
            get { return ImportStatus == ImportStatus.Running || ImportStatus == ImportStatus.Paused; }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Throws before the worker starts if a required column is missing or, with clearLogs, if a
        /// log cannot be deleted or its path is too long. While the worker is busy, the options and
        /// status are still overwritten, but no second run is started.
        /// </summary>
        public void Process(DataTable data, string sourceFilePath, bool add, bool update, bool delete, bool writeCompleteLog, bool writeErrorLog, bool writeErrorInputFile, bool clearLogs)
        {

            _add = add;
            _update = update;
            _delete = delete;

            _writeCompleteLog = writeCompleteLog;
            _writeErrorLog = writeErrorLog;
            _writeErrorInputFile = writeErrorInputFile;

            _data = data;

            _sourceFilePath = sourceFilePath;
            _errorInputFileHeaderWritten = false;

            // Runs before the counters are reset, so on failure ErrorCount is one higher than the
            // last run left it.
            ValidateRequiredColumns(data.Columns, RequiredColumns);

            _updateFileNames();

            // Logs are deleted first and then each enabled log is test-created and removed, so a
            // path-length problem is reported before any record is imported.
            if (clearLogs)
            {
                _clearLogs();
                _checkCanCreateLogFiles();
            }

            this.ErrorCount = 0;
            this.StartTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            this.EndTime = "";
            this.RPM = "";
            this.Duration = "";

            // Set before RunWorkerAsync, so anything bound to the status already shows Running
            // when work begins.
            this.ImportStatus = ImportStatus.Running;

            if (_worker.IsBusy == false)
            {
                // On the thread pool (no UI thread) the handlers would run side by side, and a
                // record limit's cancellation must come before the next row.
                _worker.WaitForHandlers = _limit > 0 || System.Threading.SynchronizationContext.Current == null;
                _worker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Only sets the status and the PausePending flag; when the pause takes effect is up to the
        /// worker.
        /// </summary>
        public void Pause()
        {
            this.ImportStatus = ImportStatus.Paused;

            _worker.PausePending = true;
        }

        public void Resume()
        {
            this.ImportStatus = ImportStatus.Running;

            _worker.PausePending = false;

            _worker.Resume();
        }

        /// <summary>
        /// When a pause is pending, Resume also clears the flag and sets the status back to
        /// Running; completion later sets NotRunning.
        /// </summary>
        public void Cancel()
        {
            _worker.CancelAsync();
            if (_worker.PausePending)
            {
                this.Resume();
            }
        }

        public string ValidateColumns(DataColumnCollection columns)
        {
            return Import.ValidateColumns(columns);
        }

        /// <summary>
        /// Names containing "-" or "*" are never checked. For example, with required names A, B-x
        /// and C and only A present, the message lists "C". Any missing name increments ErrorCount
        /// and throws.
        /// </summary>
        public void ValidateRequiredColumns(DataColumnCollection columns, List<string> requiredColumns)
        {
            
            List<string> missingColumns = new List<string>();

            foreach (string item in requiredColumns)
            {
                if((!item.Contains("-"))&&(!item.Contains("*")))
                    if (!columns.Contains(item))
                    {
                        missingColumns.Add(item);
                    }
            }

            if (missingColumns.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                foreach (string item in missingColumns)
                {
                    sb.Append(item);
                    sb.Append(", ");
                }

                // The trailing ", " after the last name is trimmed, so missing A and C give "A,
                // C".
                string missing = sb.ToString().TrimEnd(' ', ',');

                ErrorCount++;

                throw new Exception("Required columns are missing:\n\n " + missing);

            }
        }

        /// <summary>
        /// Asked of the import on every read, and the setter stores nothing.
        /// </summary>
        public List<string> RequiredColumns
        {
            get
            {
                return Import.RequiredColumns();
            }
            private set
            {
                
            }
        }
        /// <summary>
        /// Shows the plain row count with no total, or 0 for a null table or row collection.
        /// </summary>
        public void DataUpdated(DataTable data)
        {
            if (data == null || data.Rows == null)
            {
                Count = "0";
                return;
            }
            Count = data.Rows.Count.ToString();
        }

        #endregion Public Methods

        #region Constructor

        /// <summary>
        /// The Default and Can flags are read once from the import here and do not change
        /// afterwards. The worker handlers are attached before any Process call can start it.
        /// </summary>
        public Importer(Type type, Brironix.DMT.Lib.DMTSession dmtSession, DMTAppPropertiesDocument properties)
        {
            this.Import = Util.CreateImport(type, dmtSession);

            this.DefaultDelete = this.Import.DefaultDelete();
            this.CanDelete = this.Import.CanDelete();

            this.DefaultAddNew = this.Import.DefaultAddNew();
            this.CanAddNew = this.Import.CanAddNew();

            this.DefaultUpdateExisting = this.Import.DefaultUpdateExisting();
            this.CanUpdateExisting = this.Import.CanUpdateExisting();

            this._limit = dmtSession.RecordLimit;

            this._dmtSession = dmtSession;
            this._dmtAppProperties = properties;

            this._worker = new ExtendedBackgroundWorker();

            this._worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            this._worker.ProgressChanged += new ProgressChangedEventHandler(_worker_ProgressChanged);
            this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);


            this.ImportStatus = Brironix.DMT.UI.ImportStatus.NotRunning;
        }
        #endregion Constructor

        #region Worker

        /// <summary>
        /// Runs on the worker thread. Timing starts here rather than in Process, and the call
        /// blocks until the import returns, sending its reports through the worker.
        /// </summary>
        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this._total = this._data.Rows.Count;
            this._start = Environment.TickCount;
            this._startTime = DateTime.Now;
            this._current = 0;

            this.Import.Import(new ImportData(this._data, this._add, this._update, this._delete), _worker);
        }

        /// <summary>
        /// Each call counts one record, whatever the report's ProgressPercentage says.
        /// </summary>
        void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                this._current++;

                Count = this._current.ToString() + "/" + this._total.ToString();
                // The division is integer division before the conversion. For example, 2501 ms
                // over 2 reports gives 1250, and with 10 rows the estimate is 1250 × 8 = 10000 ms,
                // shown as 00.00:00:10.
                double average = Convert.ToDouble((Environment.TickCount - this._start) / this._current);
                TimeSpan time = TimeSpan.FromMilliseconds(average * Convert.ToDouble(this._total - this._current));

                // Format is days.hours:minutes:seconds, each two digits.
                this.EstDuration = time.Days.ToString("00") + "." + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");

                // Records per minute from the average milliseconds per record. For example, 2500
                // ms gives 60 / 2.5 = 24. Records faster than the clock's tick count as 1 ms, as a
                // zero average would overflow and lose this report.
                int rpm = Convert.ToInt32((60.0 / (Math.Max(average, 1.0) / 1000.0)));
                this.RPM = rpm.ToString();

                TimeSpan durTime = System.DateTime.Now - this._startTime;
                this.Duration = durTime.Days.ToString("00") + "." + durTime.Hours.ToString("00") + ":" + durTime.Minutes.ToString("00") + ":" + durTime.Seconds.ToString("00");

                this.ProgressPercentage = e.ProgressPercentage;

                if (ProgressChanged != null)
                {
                    ProgressChanged(this, e);
                }

                // UserState must be a ProgressState. Any other value throws here, and the catch
                // below reports the failure instead of counting and logging that report.
                ProgressState state = (ProgressState)e.UserState;

                // Stays empty for a successful report, so only the label is logged.
                string fullErrorMessage = string.Empty;

                // An error report is counted and forwarded with its label and message, and the log
                // also gets the stack trace.
                if (state.errorOccured)
                {
                    ErrorCount++;
                    if (this.ErrorOccurred != null)
                    {
                        this.ErrorOccurred(this, new ImportErrorEventArgs(state.labelStatus + " " + state.exceptionMessage));
                    }
                    fullErrorMessage = state.exceptionMessage + "\r\n" + state.exceptionStackTrace;
                }

                // Passes the RPM text computed just above for this same report.
                _writeLog(state.errorOccured, state.labelStatus + " " + fullErrorMessage, state.errorRow, RPM);

                // With a limit of 5, cancellation is requested once _current reaches 4, since 4 >
                // 3.
                if (_limit > 0 && _current > _limit - 2)
                {
                    _worker.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                // A failed log write is also reported here. Counters already updated for this
                // report stay updated, and the import goes on.
                if (this.ErrorOccurred != null)
                {
                    this.ErrorOccurred(this, new ImportErrorEventArgs(ex.Message));
                }
            }
        }

        /// <summary>
        /// Runs after the import ends, whether it finished, was cancelled or threw. The status is
        /// reset before ImportComplete, so its handlers already see NotRunning.
        /// </summary>
        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.EndTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();

            this._errorInputFileHeaderWritten = false;

            // Any failure writing the summary is swallowed, so completion is still signalled.
            if (_writeCompleteLog)
            {
                // write the complete log
                try
                {
                    using (StreamWriter sw = new StreamWriter(this.CompleteLogFileName, true))
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.AppendLine();
                        sb.AppendLine("Import:\t\t" + this.Import.ImportType());
                        sb.AppendLine("Started:\t" + this.StartTime);
                        sb.AppendLine("Finished:\t" + this.EndTime);
                        sb.AppendLine("Duration:\t" + this.Duration);
                        sb.AppendLine("Records:\t" + this.Count);
                        sb.AppendLine("RPM:\t\t" + this.RPM);
                        sb.AppendLine(string.Format("Errors:\t\t{0}", this.ErrorCount));

                        // Joins the selected modes with commas; for example add and delete give
                        // "Add,Delete", and no mode gives an empty value.
                        string mode = string.Empty;
                        if (_add)
                        {
                            mode = "Add";
                        }

                        if (_update)
                        {
                            if (!string.IsNullOrEmpty(mode))
                            {
                                mode += ",";
                            }
                            mode += "Update";
                        }

                        if (_delete)
                        {
                            if (!string.IsNullOrEmpty(mode))
                            {
                                mode += ",";
                            }
                            mode += "Delete";
                        }

                        sb.AppendLine("Import Mode:\t" + mode);
                        sb.AppendLine("Version:\tDMT " + _dmtSession.DMTVersion);
                        sb.AppendLine("AppServer:\t" + _dmtSession.Appserver);

                        sw.WriteLine(sb);
                        sw.Flush();
                        sw.Close();
                        
                    }
                }
                catch
                {
                }
            }

            this.ImportStatus = ImportStatus.NotRunning;

            if (ImportComplete != null)
            {
                // The worker's exception message is passed on, and null means the import returned
                // normally.
                if (e.Error != null)
                {
                    ImportComplete(this, new ImportCompleteEventArgs(e.Error.Message));
                }
                else
                {
                    ImportComplete(this, new ImportCompleteEventArgs(null));
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Error reports go to the error log and the reprocess file, each if enabled. Successful
        /// reports go to the complete log only.
        /// </summary>
        private void _writeLog(bool error, string line, DataRow errorRow, string rpm)
        {
            if (error)
            {
                if (_writeErrorLog)
                {
                    // Locks on the file-name string object while appending one line.
                    lock (this.ErrorLogFileName)
                    {
                    using (StreamWriter sw = new StreamWriter(this.ErrorLogFileName, true))
                    {
                        sw.WriteLine(string.Format("{0:s}\t {1}", DateTime.Now, line));
                        sw.Flush();
                        sw.Close();
                    }
                    }
                }

                if (_writeErrorInputFile)
                {
                    StringBuilder columnNames = new StringBuilder();
                    StringBuilder columnValues = new StringBuilder();

                    // The same delimiter the text-file loader uses, so the reprocess file can be
                    // read back in.
                    char delimiter = this._dmtAppProperties.TextFileDelimiter;

                    foreach (DataColumn item in errorRow.Table.Columns)
                    {

                        // Header names are collected only until the first error row of the run has
                        // been written.
                        if (!this._errorInputFileHeaderWritten)
                        {
                            columnNames.Append(item.ColumnName + delimiter);
                        }

                        string val = errorRow[item].ToString();
                        if (item.DataType == typeof(DateTime))
                        {
                            // Drops a midnight time suffix so pure dates print without a time.
                            val = val.Replace(" 00:00:00", "");
                        }
                        // Values with the delimiter, a comma, quote, apostrophe or line break are
                        // wrapped in quotes, and inner quotes are doubled. For example, say "hi"
                        // becomes "say ""hi""".
                        if (val.IndexOf(delimiter) >= 0 || val.Contains(",") || val.Contains("\n") || val.Contains("\"") || val.Contains("'") || val.Contains("\r"))
                        {
                            if (val.Contains("\""))
                            {
                                val = val.Replace("\"", "\"\"");
                            }
                            val = "\"" + val + "\"";
                        }
                        // A value starting with 0 is written as ="0042", so a spreadsheet reads it
                        // as text and keeps the zero. A value quoted above starts with a quote and
                        // is not wrapped again.
                        if (val.StartsWith("0"))
                        {
                            val = "=\"" + val + "\"";
                        }
                        columnValues.Append(val);
                        columnValues.Append(delimiter);
                    }

                    // Drops the delimiter after the last value; the header drops its own before it
                    // is written.
                    columnValues.Remove(columnValues.Length - 1, 1);

                    lock (this.ErrorInputFileName)
                    {
                    using (StreamWriter sw = new StreamWriter(this.ErrorInputFileName, true))
                    {
                        if (!this._errorInputFileHeaderWritten)
                        {
                            columnNames.Remove(columnNames.Length - 1, 1);
                            sw.WriteLine(columnNames.ToString());
                            this._errorInputFileHeaderWritten = true;
                        }

                        sw.WriteLine(columnValues.ToString());
                        sw.Flush();
                        sw.Close();
                    }
                    }
                }
            }
            else if (_writeCompleteLog)
            {
                // One line per successful report, with a sortable time stamp and the current RPM.
                StreamWriter sw = new StreamWriter(this.CompleteLogFileName, true);

                sw.WriteLine(string.Format("{0:s} \tRPM\t{1}\t {2}", DateTime.Now, rpm, line));
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Appends fixed suffixes to the full source path, so items.csv gives
        /// items.csv.CompleteLog.txt, items.csv.Errors.Reprocess.csv and items.csv.Errors.txt
        /// beside it.
        /// </summary>
        private void _updateFileNames()
        {
            CompleteLogFileName = _sourceFilePath + ".CompleteLog.txt";
            ErrorInputFileName = _sourceFilePath + ".Errors.Reprocess.csv";
            ErrorLogFileName = _sourceFilePath + ".Errors.txt";
        }

        /// <summary>
        /// Only enabled logs that do not exist yet are created and deleted again, and existing
        /// files are left as they are. Only PathTooLongException is turned into a readable message;
        /// other errors propagate.
        /// </summary>
        private void _checkCanCreateLogFiles()
        {
            try
            {
                if (_writeErrorInputFile)
                {
                    if (!File.Exists(ErrorInputFileName))
                    {
                        using (File.CreateText(ErrorInputFileName)) { };
                        File.Delete(ErrorInputFileName);
                    }
                }

                if (_writeCompleteLog)
                {
                    if (!File.Exists(CompleteLogFileName))
                    {
                        using (File.CreateText(CompleteLogFileName)) { };
                        File.Delete(CompleteLogFileName);
                    }
                }

                if (_writeErrorLog)
                {
                    if (!File.Exists(ErrorLogFileName))
                    {
                        using (File.CreateText(ErrorLogFileName)) { };
                        File.Delete(ErrorLogFileName);
                    }
                }
            }
            catch (PathTooLongException)
            {
                throw new InvalidOperationException("Unable to create one or more log files because the file names would be too long.\nPlease move the import file to a directory with a shorter path or rename the file.");
            }
        }

        /// <summary>
        /// Deletes the error log, the reprocess file and the complete log, in that order. An
        /// IOException whose message says the file is in use becomes an InvalidOperationException
        /// with the resource hint appended. Any exception stops the remaining deletions.
        /// </summary>
        private void _clearLogs()
        {
            try
            {
                if (File.Exists(this.ErrorLogFileName))
                {
                    File.Delete(this.ErrorLogFileName);
                }
            }
            catch (IOException ioe)
            {
                if (ioe.Message.IndexOf("process cannot access the file") > -1)
                {
                    throw new InvalidOperationException(ioe.Message + Environment.NewLine + Environment.NewLine + Brironix.DMT.UI.Resources.Strings.ErrorMessage_FileOpen);
                }
                else
                {
                    throw ioe;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            try
            {
                if (File.Exists(this.ErrorInputFileName))
                {
                    File.Delete(this.ErrorInputFileName);
                }
            }
            catch (IOException ioe)
            {
                if (ioe.Message.IndexOf("process cannot access the file") > -1)
                {
                    throw new InvalidOperationException(ioe.Message + Environment.NewLine + Environment.NewLine + Brironix.DMT.UI.Resources.Strings.ErrorMessage_FileOpen);
                }
                else
                {
                    throw ioe;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            try
            {
                if (File.Exists(this.CompleteLogFileName))
                {
                    File.Delete(this.CompleteLogFileName);
                }
            }
            catch (IOException ioe)
            {
                if (ioe.Message.IndexOf("process cannot access the file") > -1)
                {
                    throw new InvalidOperationException(ioe.Message + Environment.NewLine + Environment.NewLine + Brironix.DMT.UI.Resources.Strings.ErrorMessage_FileOpen);
                }
                else
                {
                    throw ioe;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion Private Methods

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises on whatever thread calls the setter; during a run, the worker's progress and
        /// completion handlers do so.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

    /// <summary>
    /// Carries one message for ErrorOccurred.
    /// </summary>
    class ImportErrorEventArgs : EventArgs
    {
        public string Error { get; private set; }
        public ImportErrorEventArgs(string error)
        {
            Error = error;
        }
    }

    /// <summary>
    /// Error is null when the worker ended without an exception.
    /// </summary>
    class ImportCompleteEventArgs : EventArgs
    {
        public string Error { get; private set; }
        public ImportCompleteEventArgs(string error)
        {
            Error = error;
        }
    }
}
