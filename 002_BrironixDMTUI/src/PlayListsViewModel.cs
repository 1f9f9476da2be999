/*
 * Edits, loads, saves and runs a playlist. A playlist is a table of rows, each naming an import
 * from the menu collection, a source file, and Add, Update, Delete and Wait flags. Setting
 * SourceFilePath clears the private _dt table or reloads it from the file, and the grid binds to
 * PlayListView over that table. LoadImports opens one import tab per row. RunImportsAsync also
 * starts each import, can poll until it ends, and can wait for all of them before closing the
 * window. MoveUp and MoveDown reorder rows by swapping their Index values, SavePlayList writes the
 * rows back with the configured delimiter, and PlayListCancelled stops the run loops.
 */
using Brironix.DMT.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Data.Odbc;

namespace Brironix.DMT.UI
{
    public class PlayListsViewModel : ViewModelBase, IHaveDisplayName
    {
        /// <summary>
        /// Row Import names are matched against these items' Description, ignoring case.
        /// </summary>
        private IList<ImportMenuItem> _AllImports;
        private DMTAppPropertiesDocument _properties;
        private Arguments _arguments;
        private TabsViewModel _tabs;
        /// <summary>
        /// When false, no import list or row commands are set up, and _dt stays null until a source
        /// file is set.
        /// </summary>
        private bool _showUI;
        /// <summary>
        /// Also used as the lock object in WriteLog.
        /// </summary>
        private const string ErrorLogFileName = "DMT_Playlist_Error.log";
        /// <summary>
        /// When true, RunImportsAsync waits at the end until every started import has an EndTime.
        /// </summary>
        bool shouldNextPlaylistWait;

        // Constructor
        public PlayListsViewModel(DMTWindowManager windowManager
                                        , IList<ImportMenuItem> menuCollection
                                        , DMTAppPropertiesDocument properties
                                        , Arguments arguments
                                        , TabsViewModel tabs
                                        , string sourceFilePath
                                        , bool ShowUI = true
                                        , bool shouldNextPlaylistWait = false)
            : base(windowManager)
        {

            DisplayName = "PlayLists";
            _AllImports = menuCollection;
            _properties = properties;
            _arguments = arguments;
            _tabs = tabs;
            _showUI = ShowUI;
            this.shouldNextPlaylistWait = shouldNextPlaylistWait;
            if (ShowUI)
            {
                PopulateImportList(menuCollection);
                ClearCommandData();
                CopyRowCommand = new RelayCommand((x) => { CopyRow((DataRowView)x); });
                DeleteRowCommand = new RelayCommand((x) => { DeleteRow((DataRowView)x); });
                MoveUpCommand = new RelayCommand((x) => { MoveUp((DataRowView)x); });
                MoveDownCommand = new RelayCommand((x) => { MoveDown((DataRowView)x); });
            }
            // The path is set last because the setter loads the file, which uses _properties.
            // Assigning it earlier would run the load with a null _properties.
            if (!string.IsNullOrEmpty(sourceFilePath))
            {
                SourceFilePath = sourceFilePath;
            }


        }
        public ICommand CopyRowCommand { get; private set; }
        public ICommand DeleteRowCommand { get; private set; }
        public ICommand MoveUpCommand { get; private set; }
        public ICommand MoveDownCommand { get; private set; }


        /// <summary>
        /// Prompts for and loads a Source File Containing Import Commands
        /// </summary>
        public void ChangeSource()
        {
            string fileName = string.Empty;
            string defaultExt = ".csv";
            string filter = "CSV(*.csv)|*.csv";

            var dlg = new OpenFileDialog() { FileName = fileName, DefaultExt = defaultExt, Filter = filter };


            // Cancelling the dialog leaves the current path and rows unchanged.
            bool? dialogResult = dlg.ShowDialog();
            if (dialogResult == true)
            {
                string newPath = dlg.FileName;
                if (!string.IsNullOrEmpty(newPath))
                {
                    SourceFilePath = newPath;
                }
            }
        }
        // Private Member Variables
        private string _sourceFilePath;

        public string SourceFilePath
        {
            get
            {
                return _sourceFilePath;
            }
            set
            {
                // Assigning the same path again does nothing, so re-selecting the current file
                // does not reload it.
                if (_sourceFilePath != value)
                {
                    _sourceFilePath = value;
                    OnPropertyChanged("SourceFilePath");

                    if (string.IsNullOrEmpty(value))
                    {
                        ClearCommandData();
                    }
                    else if (File.Exists(value))
                    {
                        LoadCommandData();
                    }
                    else
                    {
                        // A path that does not exist shows a message and leaves an empty table;
                        // the path itself stays set.
                        MessageBox.Show(Brironix.DMT.UI.Resources.Strings.Error_FileNotFound,
                            "File Not Found",
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                        ClearCommandData();
                    }
                    // Change notifications for these two names are raised after every path change,
                    // including a failed one.
                    OnPropertyChanged("CanLoadImports");
                    OnPropertyChanged("CanRunImportsAsync");
                }
            }
        }
        /// <summary>
        /// Set by Close and by the view's visibility handler, and read between rows and while
        /// polling in RunImportsAsync.
        /// </summary>
        public bool PlayListCancelled { get; set; }
        private DataTable _dt;
        /// <summary>
        /// Starts from an empty table, then reads the file through DataProvider with the configured
        /// delimiter. LoadViaODBC is set just before the read. Import and Source columns are
        /// required; reading a missing one throws ArgumentException, which is caught below. When
        /// their columns are absent, Add and Update default to true and Delete and Wait default to
        /// false.
        /// </summary>
        public void LoadCommandData()
        {
            ClearCommandData();
            DataProvider.LoadViaODBC = _properties.LoadExcelViaODBC;

            try
            {

                foreach (DataRow row in DataProvider.ProcessFile(_sourceFilePath, _properties.TextFileDelimiter).Rows)
                {
                    string Import = row["Import"].ToString();
                    string Source = row["Source"].ToString();
                    bool Add = GetCommandValue(row, "Add", true);
                    bool Update = GetCommandValue(row, "Update", true);
                    bool Delete = GetCommandValue(row, "Delete", false);
                    bool Wait = GetCommandValue(row, "Wait", false);


                    AddRow(Import, Source, Add, Update, Delete, Wait);

                    // The file's run options stay with the row, where LoadImports and
                    // RunImportsAsync read them, and are saved back with it.
                    foreach (string option in new[] { "NoCompleteLog", "NoErrorLog", "NoErrorInput", "AbortOnError" })
                    {
                        if (row.Table.Columns.Contains(option))
                        {
                            if (!_dt.Columns.Contains(option))
                            {
                                _dt.Columns.Add(option, System.Type.GetType("System.String"));
                            }
                            // The value goes to the row AddRow has just appended, which is the
                            // last row of _dt.
                            _dt.Rows[_dt.Rows.Count - 1][option] = row[option];
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // A duplicate column name is recognised by comparing the exception message.
                if (ex.Message == "An item with the same key has already been added.")
                {
                    MessageBox.Show("Duplicate column name found in import file.", "Import File Load Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Import File Load Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // Rows added before the failure stay in the table.
                MessageBox.Show(ex.Message, "Import File Load Error");
            }
        }
        /// <summary>
        /// Replaces both the table and the view. The PlayListView setter raises the notification
        /// that rebinds the grid, and any option columns added by LoadCommandData are dropped.
        /// </summary>
        private void ClearCommandData()
        {
            // Index is a number, so the view sorts row 10 after row 9.
            _dt = new DataTable();
            _dt.Columns.Add("Index", System.Type.GetType("System.Int32"));
            _dt.Columns.Add("Import", System.Type.GetType("System.String"));
            _dt.Columns.Add("Source", System.Type.GetType("System.String"));
            _dt.Columns.Add("Add", System.Type.GetType("System.Boolean"));
            _dt.Columns.Add("Update", System.Type.GetType("System.Boolean"));
            _dt.Columns.Add("Delete", System.Type.GetType("System.Boolean"));
            _dt.Columns.Add("Wait", System.Type.GetType("System.Boolean"));
            PlayListView = new DataView(_dt);
        }
        /// <summary>
        /// The view hides a deleted row, and the ToTable calls in the run methods leave it out.
        /// </summary>
        private void DeleteRow(DataRowView row)
        {
            row.Delete();
        }
        /// <summary>
        /// The copy goes to the end with the next free Index. Option columns such as NoErrorLog are
        /// not copied.
        /// </summary>
        private void CopyRow(DataRowView row)
        {
            DataRow newRow = _dt.NewRow();
            newRow["Index"] = GetNextIndex();
            newRow["Import"] = row["Import"];
            newRow["Source"] = row["Source"];
            newRow["Add"] = row["Add"];
            newRow["Update"] = row["Update"];
            newRow["Delete"] = row["Delete"];
            newRow["Wait"] = row["Wait"];
            _dt.Rows.Add(newRow);

        }

        /// <summary>
        /// Publishes the sorted import descriptions as an application-wide resource under
        /// AllImportsKey.
        /// </summary>
        private void PopulateImportList(IList<ImportMenuItem> menuCollection)
        {
            AllImports availableImports = new AllImports();
            foreach (ImportMenuItem item in menuCollection)
            {
                availableImports.Add(item.Description);
            }

            availableImports.Sort();

            Application.Current.Resources["AllImportsKey"] = availableImports;
        }

        private DataView _playListView;
        public DataView PlayListView
        {
            get
            {
                return _playListView;
            }
            set
            {
                _playListView = value;
                OnPropertyChanged("PlayListView");
            }
        }
        // Methods for the commands
        private void ValidateCommandData()
        {
            // _dt is null only when the model was built without UI and no source was loaded.
            // ClearCommandData always adds Import and Source, so the column checks can fail only
            // for a table built some other way.
            if (_dt == null)
            {
                throw new DataException("No Imports to Load.");
            }
            // Is there an Import column
            if (!_dt.Columns.Contains("Import"))
            {
                throw new DataException("Import column not found.\n\nClick the Help button for a list of valid columns.");
            }
            // Is there a Source column
            if (!_dt.Columns.Contains("Source"))
            {
                throw new DataException("Source column not found.\n\nClick the Help button for a list of valid columns.");
            }
        }
        /// <summary>
        /// Opens one import tab per visible row, in view order, without starting any import. The
        /// Wait flag is not read here.
        /// </summary>
        public void LoadImports()
        {
            ValidateCommandData();

            //Open import screens, in the view's order and without deleted rows
            foreach (DataRow row in PlayListView.ToTable().Rows)
            {
                string importName = row["Import"].ToString();
                string importFilePath = row["Source"].ToString();

                // The first item whose Description matches wins. An unknown name throws and stops
                // the loop, and tabs already added for earlier rows stay open.
                ImportMenuItem importMenuItem = _AllImports.FirstOrDefault(x => x.Description.Equals(importName, StringComparison.OrdinalIgnoreCase));
                if (importMenuItem == null || importMenuItem.Type == null)
                {
                    throw new Exception("Import not found: " + importName + ", possible  security or license restriction.");
                }

                // GetFilePath resolves the Source cell, either as given or relative to the
                // playlist file's folder.
                importFilePath = GetFilePath(_sourceFilePath, importFilePath);
                bool add = GetCommandValue(row, "Add", true);
                bool update = GetCommandValue(row, "Update", true);
                bool delete = GetCommandValue(row, "Delete", false);
                // The No... option columns are inverted: a true NoCompleteLog turns logging off,
                // and an absent column leaves logging on.
                bool logging = !GetCommandValue(row, "NoCompleteLog", false);
                bool errorLogging = !GetCommandValue(row, "NoErrorLog", false);
                bool errorInput = !GetCommandValue(row, "NoErrorInput", false);

                _tabs.AddImport(importMenuItem, importFilePath, add, update, delete, logging, errorLogging, errorInput);
            }
        }

        /// <summary>
        /// An empty name throws. A name that exists as given (absolute, or relative to the current
        /// directory) is returned unchanged. Otherwise, when the playlist file exists, the name is
        /// joined to its folder: playlist C:\Lists\p.csv with "data\a.csv" gives
        /// C:\Lists\data\a.csv, and that path must exist or the method throws. If neither file
        /// exists, an empty string is returned.
        /// </summary>
        public static string GetFilePath(string sourceFilePath, string FileName)
        {
            string filePath = string.Empty;
            if (string.IsNullOrEmpty(FileName))
            {
                throw new Exception("Import file not found: " + FileName + ".");
            }

            //  If only filepath filename is full path
            if (File.Exists(FileName))
            {
                filePath = FileName;
            }
            else if (File.Exists(sourceFilePath))
            {
                FileInfo sourceFilePathInformation = new FileInfo(sourceFilePath);
                string sourceDirectoryName = sourceFilePathInformation.DirectoryName;
                //  If filename filepath is relative imports folder to playlist folder
                //   filepath = sourcefilepath folder \ filename
                if (!FileName.StartsWith("\\"))
                {
                    // A name that already starts with a backslash is appended directly, so the
                    // separator is not doubled.
                    sourceDirectoryName += "\\";
                }
                string relativeFilePath = sourceDirectoryName + FileName;


                if (File.Exists(relativeFilePath))
                {
                    filePath = relativeFilePath;
                }
                else
                {
                    throw new Exception("Import file not found: " + FileName + ".");
                }
            }

            return filePath;
        }
        /// <summary>
        /// Runs the rows in view order. HideResult is set on the shared arguments before anything
        /// starts. Lookup and path errors throw as in LoadImports.
        /// </summary>
        public async Task RunImportsAsync()
        {
            _arguments.HideResult = true;
            ValidateCommandData();
            //Open import screens
            List<ImportViewModel> importsTracker = new List<ImportViewModel>();
            foreach (DataRow row in PlayListView.ToTable().Rows)
            {
                // Once cancelled, the remaining rows are passed over without opening tabs.
                if (!PlayListCancelled)
                {
                    string importName = row["Import"].ToString();
                    string importFilePath = row["Source"].ToString();

                    ImportMenuItem importMenuItem = _AllImports.FirstOrDefault(x => x.Description.Equals(importName, StringComparison.OrdinalIgnoreCase));
                    if (importMenuItem == null || importMenuItem.Type == null)
                    {
                        throw new Exception("Import not found: " + importName + ", possible  security or license restriction.");
                    }
                    importFilePath = GetFilePath(_sourceFilePath, importFilePath);
                    bool add = GetCommandValue(row, "Add", true);
                    bool update = GetCommandValue(row, "Update", true);
                    bool delete = GetCommandValue(row, "Delete", false);
                    bool logging = !GetCommandValue(row, "NoCompleteLog", false);
                    bool errorLogging = !GetCommandValue(row, "NoErrorLog", false);
                    bool errorInput = !GetCommandValue(row, "NoErrorInput", false);

                    _tabs.AddImport(importMenuItem, importFilePath, add, update, delete, logging, errorLogging, errorInput);
                    // The import is taken from the last entry of _tabs.Tabs. If that entry is not
                    // an ImportViewModel or has no source path, it is neither started nor tracked.
                    var import = _tabs.Tabs[_tabs.Tabs.Count - 1] as ImportViewModel;
                    if (import != null && !string.IsNullOrEmpty(import.SourceFilePath))
                    {
                        importsTracker.Add(import);
                        // Imports that can pause are started with Process(true); the others go
                        // through ProcessAfterLoad.
                        if (import.CanProcessPause)
                        {//Pause
                            import.Process(true);
                        }
                        else
                        {//Reload so can not Pause
                            import.ProcessAfterLoad();
                        }
                        // The Wait column from ClearCommandData is always in the table, so the
                        // true default is not used for tables built here.
                        if (GetCommandValue(row, "Wait", true))//Wait for imports to finish
                        {
                            // The loop ends when EndTime is set or the playlist is cancelled. Each
                            // pass invokes an empty action at Background priority so the
                            // dispatcher can run pending work, such as UI updates and the
                            // visibility handler, then sleeps for one second.
                            while (string.IsNullOrEmpty(import.EndTime))
                            {
                                if (PlayListCancelled)
                                {
                                    //Call Pause so impoort stops
                                    import.ProcessPause();
                                    // After the pause, the outer loop skips every later row
                                    // because PlayListCancelled is set.
                                    break;
                                }

                                // "Usually, invoking methods that block (for example, using Thread.Sleep() 
                                // or System.Threading.ManualResetEvent.WaitOne()) on 
                                // the dispatcher thread should be avoided."
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background
                                    , (Action)(() => { })
                                    );
                                Thread.Sleep(1000);//dont need this every second for polling     AKA stop feeeding the hungry Processor cycles
                            }

                            // An absent AbortOnError column counts as true. Errors only add a line
                            // to the error log, and the loop still goes on to the next row.
                            if (GetCommandValue(row, "AbortOnError", true) && import.ErrorCount > 0)
                            {
                                string message = importName + " Import produced errors";
                                WriteLog(message);
                            }

                        }
                    }
                }
            }
            List<ImportViewModel> completedImports = new List<ImportViewModel>();
            // When shouldNextPlaylistWait is set, this polls every three seconds until every
            // tracked import has an EndTime, or the playlist is cancelled.
            if (shouldNextPlaylistWait)
            {
                // Finished or null imports are removed in a second pass, because a list cannot be
                // changed while foreach walks it. A cancellation stops the wait early.
                while (importsTracker.Count > 0 && !PlayListCancelled)
                {
                    foreach (ImportViewModel importTrack in importsTracker)
                    {
                        if (importTrack == null ||
                            !string.IsNullOrEmpty(importTrack.EndTime))
                        {
                            completedImports.Add(importTrack);
                        }
                    }

                    foreach (ImportViewModel completedImport in completedImports)
                    {
                        importsTracker.Remove(completedImport);
                    }
                    completedImports.Clear();

                    await Task.Delay(3000);
                }
            }
            // The view is closed only when the model is shown with UI and its view is a Window.
            if (_showUI)
            {
                object view = GetView();
                if (view is Window)
                {
                    _close();
                }
            }
        }




        #region viewmodel standard

        public string DisplayName { get; set; }

        // Screen Size
        public int Height { get { return 600; } }
        /// <summary>
        /// Fixed default size for the playlist window.
        /// </summary>
        public int Width { get { return 800; } }

        #endregion viewmodel standard



        #region additional functions
        /// <summary>
        /// Writes to the current SourceFilePath, or asks for a path when none is set; cancelling
        /// the dialog saves nothing.
        /// </summary>
        public void SavePlayList()
        {
            string filePath = string.Empty;
            if (string.IsNullOrEmpty(SourceFilePath))
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "CSV (*.csv)|*.csv";
                dlg.AddExtension = true;
                dlg.DefaultExt = ".csv";
                var setTrueValue = dlg.ShowDialog();
                if (setTrueValue == true)
                {
                    filePath = dlg.FileName;
                }
            }
            else
            {
                filePath = SourceFilePath;
            }

            if (!string.IsNullOrEmpty(filePath))
            {

                // One slot for the header plus one per visible row. The header is built from the
                // first row's table, so with no rows the header slot stays unset.
                string[] rows = new string[PlayListView.Count + 1];//for header row
                int rowCounter = 0;
                foreach (var view in PlayListView)
                {
                    foreach (var column in ((DataRowView)view).Row.Table.Columns)
                    {
                        // Index is not written; when the file is loaded again, the indexes are
                        // renumbered from the order of the rows in the file.
                        if (column.ToString() != "Index")
                        {
                            rows[rowCounter] += column.ToString() + _properties.TextFileDelimiter;
                        }
                    }

                    // TrimEnd removes every trailing delimiter, so a row whose last values are
                    // empty loses those fields too.
                    rows[rowCounter] = rows[rowCounter].TrimEnd(_properties.TextFileDelimiter);
                    rowCounter++;
                    // Only the first row is used, to produce a single header line.
                    break;
                }
                foreach (var view in PlayListView)
                {
                    char delimiter;

                    foreach (var column in ((DataRowView)view).Row.Table.Columns)
                    {
                        if (column.ToString() != "Index")
                        {
                            // Values are not quoted or escaped.
                            rows[rowCounter] += string.Format("{0}{1}", ((DataRowView)view)[column.ToString()], _properties.TextFileDelimiter);
                        }
                    }

                    delimiter = _properties.TextFileDelimiter;
                    rows[rowCounter] = rows[rowCounter].TrimEnd(delimiter);
                    rowCounter++;
                }


                try
                {
                    // Encoding.UTF8 writes a byte order mark at the start of the file.
                    File.WriteAllLines(filePath, rows, Encoding.UTF8);
                }
                catch (IOException exSave)
                {
                    MessageBox.Show("Error: Ensure the file is not in use by another program.\n " + exSave.Message, "File Save Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error : " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // A newly chosen path is assigned last, and the setter then reloads the grid from
                // the file just saved; a failed save keeps the rows and leaves the path unset.
                if (string.IsNullOrEmpty(SourceFilePath))
                {
                    SourceFilePath = filePath;
                }
            }
        }

        /// <summary>
        /// Appends a blank row with Add and Update on, and Delete and Wait off.
        /// </summary>
        public void AddRow()
        {
            this.AddRow("", "", true, true, false, false);
        }
        public void AddRow(string Import, string Source, bool Add, bool Update, bool Delete, bool Wait)
        {

            // Assumes _dt exists, as it does once ClearCommandData or LoadCommandData has run.
            DataRow row = _dt.NewRow();
            row["Index"] = GetNextIndex();
            row["Import"] = Import;
            row["Source"] = Source;
            row["Add"] = Add;
            row["Update"] = Update;
            row["Delete"] = Delete;
            row["Wait"] = Wait;
            _dt.Rows.Add(row);
        }
        /// <summary>
        /// Returns one more than the highest Index, so an empty table gives 0 and indexes 0, 1 and
        /// 5 give 6. A value that fails to parse counts as 0.
        /// </summary>
        private int GetNextIndex()
        {
            int maxIndex = -1;
            foreach (DataRow row in _dt.Rows)
            {
                int index = -1;
                if (_dt.Columns.Contains("Index"))
                {
                    int.TryParse(row["Index"].ToString(), out index);//do so as not to throw an error
                    if (index >= maxIndex)
                    {
                        maxIndex = index;
                    }
                }
            }

            return maxIndex + 1;
        }
        #endregion

        #region Move Row
        /// <summary>
        /// Both properties return false unconditionally.
        /// </summary>
        public bool CanMoveUp
        {
            get
            {
                return false;
            }
        }
        public bool CanMoveDown
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the view in its current order and swaps the Index values of the given row and the
        /// row before it, so indexes 3 and 4 become 4 and 3. Sorting by Index then redraws the
        /// order. The first row has no predecessor and is left as it is. Any pending edit is
        /// committed before the Index changes.
        /// </summary>
        public void MoveUp(DataRowView row)
        {

            DataRowView previousRow = null;
            int currentIndex;
            int previousIndex = -1;
            foreach (DataRowView v in PlayListView)
            {
                if (previousRow != null && v == row) //look ahead by 1 row - move previous node
                {
                    if (int.TryParse(previousRow["Index"].ToString(), out previousIndex) && int.TryParse(v["Index"].ToString(), out currentIndex))
                    {
                        if (v.IsEdit) { v.EndEdit(); }
                        v["Index"] = previousIndex;
                        previousRow["Index"] = currentIndex;
                        PlayListView.Sort = "Index";
                        OnPropertyChanged("Index");
                    }
                    return;
                }
                previousRow = v;
            }
        }
        /// <summary>
        /// Once the given row is seen, it is remembered, and the next row's Index is swapped with
        /// it. Sorting by Index then redraws the order. The last row has no successor and stays
        /// put.
        /// </summary>
        public void MoveDown(DataRowView row)
        {
            int currentIndex;
            DataRowView previousRow = null;
            int previousIndex = -1;

            foreach (DataRowView view in PlayListView)
            {
                if (previousRow != null && int.TryParse(previousRow["Index"].ToString(), out previousIndex) && int.TryParse(view["Index"].ToString(), out currentIndex))
                {
                    view["Index"] = previousIndex;
                    previousRow["Index"] = currentIndex;
                    PlayListView.Sort = "Index";
                    OnPropertyChanged("Index");
                    return;
                }
                else
                if (view == row)
                {
                    previousRow = view;//look ahead by 1 row - move previous node
                }
            }
        }
        #endregion Move Row


        /****Util Method****/
        private bool GetCommandValue(DataRow row, string CommandName, bool defaultValue)
        {
            // The default is returned when the column is absent; otherwise Util.GetBooleanValue
            // reads the cell.
            bool returnValue = defaultValue;
            if (row.Table.Columns.Contains(CommandName))
            {
                returnValue = Util.GetBooleanValue(row, CommandName);
            }

            return returnValue;
        }

        public void Close()
        {
            // The flag is set before closing so that a running RunImportsAsync stops at its next
            // check.
            PlayListCancelled = true;
            _close();
        }

        // error logging function
        public void WriteLog(string errorMessage)
        {
            // The log sits in the current working directory, not the playlist folder.
            string filePath = string.Format("{0}{1}{2}",
                Directory.GetCurrentDirectory(),
                Path.DirectorySeparatorChar,
                ErrorLogFileName);


            // Using a lock object to avoid multithreading access by the writing of errors
            lock (ErrorLogFileName)
            {
                // Each call appends one line: a sortable timestamp such as 2000-01-31T13:45:00, a
                // tab, then the message.
                using (StreamWriter writer = new StreamWriter(filePath, true))
                {
                    writer.WriteLine(string.Format("{0:s}\t{1}", DateTime.Now, errorMessage));
                    writer.Flush();
                    writer.Close();
                }
            }
        }

    }
}
