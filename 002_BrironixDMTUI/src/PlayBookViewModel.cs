/*
 * Holds a playbook as a table of rows with Wait, Index and PlayList columns, shown through a
 * DataView, and runs the listed playlists one after another. Setting SourceFilePath drives
 * loading: an existing file is read through DataProvider and copied row by row with fresh indexes,
 * while an empty or missing path resets to an empty table. Row commands edit the table in place,
 * SavePlayBook writes it back as delimited text in view order, and RunPlayBookAsync builds a
 * PlayListsViewModel per row. PlayBookCancelled, set from the view's visibility or by Close, is
 * checked between playlists.
 */
using Brironix.DMT.Lib;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brironix.DMT.UI
{
    public class PlayBookViewModel : ViewModelBase, ITabViewModel, Caliburn.Micro.IHaveDisplayName
    {
        private string _sourceFilePath;
        private DataTable _PlayBookData;
        private DMTSession _dmtSession;
        private DMTAppPropertiesDocument _properties;
        private Arguments _arguments;
        private MenuManager _menuManager;
        private MainViewModel _main;
        private TabsViewModel _tabs;
        /// <summary>
        /// This constant also serves as the lock object in WriteLog. Because it is an interned
        /// literal, it is the same object for every instance, so log writes from all playbooks are
        /// serialised.
        /// </summary>
        private const string ErrorLogFileName = "DMT_PlayBook_Error.log";

        public PlayBookViewModel(DMTWindowManager windowManager, DMTSession dmtSession, DMTAppPropertiesDocument properties, Arguments arguments, MenuManager MenuManager, MainViewModel main, TabsViewModel tabs) : base(windowManager)
        {
            _dmtSession = dmtSession;
            _properties = properties;
            _arguments = arguments;
            _menuManager = MenuManager;
            _main = main;
            _tabs = tabs;

            // Builds the empty table and view first, so PlayBookView is never null when the view
            // binds to it.
            ClearCommandData();

            // special command for use in the dialog window.
            DeleteRowCommand = new RelayCommand(x => DeleteRow((DataRowView)x));
            MoveUpCommand = new RelayCommand(x => MoveUp((DataRowView)x));
            MoveDownCommand = new RelayCommand(x => MoveDown((DataRowView)x));
            // Each command casts its parameter to DataRowView, so the binding has to pass the row
            // itself as the command parameter.
            LoadPlayListCommand = new RelayCommand(x => LoadPlayList((DataRowView)x));
        }

        #region Properties binded to commands
        public ICommand DeleteRowCommand { get; private set; }
        public ICommand MoveUpCommand { get; private set; }
        public ICommand MoveDownCommand { get; private set; }
        public ICommand LoadPlayListCommand { get; private set; }
        #endregion

        /// <summary>
        /// Checked by RunPlayBookAsync before each playlist, and set both by the view's visibility
        /// handler and by Close.
        /// </summary>
        public bool PlayBookCancelled { get; set; }

        private DataView _PlayBookView;
        public DataView PlayBookView
        {
            get { return _PlayBookView; }
            set { _PlayBookView = value; OnPropertyChanged("PlayBookView"); }
        }

        /// <summary>
        /// Appends one line per call to DMT_PlayBook_Error.log in the current working directory.
        /// Each line holds a sortable timestamp (format s), a tab and then the message.
        /// </summary>
        public void WriteLog(string errorMessage)
        {
            var path = string.Format("{0}{1}{2}",
              Directory.GetCurrentDirectory(),
              Path.DirectorySeparatorChar,
              ErrorLogFileName);

            lock (ErrorLogFileName)
            {
                using (var writer = new StreamWriter(path, append: true))
                {
                    writer.WriteLine(string.Format("{0:s}\t{1}", DateTime.Now, errorMessage));
                    writer.Flush();
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Both move flags return false whatever the rows contain.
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

        #region Custom methods

        /// <summary>
        /// Rows are added here without AcceptChanges, so Delete removes the row from the table
        /// outright and Rows.Count drops. The Can properties are then re-raised so that bound
        /// buttons update.
        /// </summary>
        private void DeleteRow(DataRowView row)
        {
            row.Delete();
            OnPropertyChanged("CanSavePlayBook");
            OnPropertyChanged("CanRunPlayBook");
        }

        /// <summary>
        /// Swaps the Index of the given row with the row just before it in the view's current
        /// order, then sorts by Index so the row moves up one place. For example, with indexes 0, 1
        /// and 2, moving the row holding 2 gives it 1 and gives the previous row 2. The first row
        /// has no predecessor and stays put.
        /// </summary>
        public void MoveUp(DataRowView row)
        {
            var previousRow = default(DataRowView);
            var currentRowIndex = -1;

            foreach (DataRowView _row in PlayBookView)
            {
                if (previousRow != null)
                {
                    if (_row == row)
                    {
                        if (Int32.TryParse(previousRow["Index"].ToString(), out int previousRowIndex)
                           && Int32.TryParse(_row["Index"].ToString(), out currentRowIndex))
                        {
                            if (_row.IsEdit)
                            {
                                // Ends any pending edit on the row before its Index is rewritten.
                                _row.EndEdit();
                            }

                            _row["Index"] = previousRowIndex;
                            previousRow["Index"] = currentRowIndex;

                            // Returns right after sorting, because the view's order has changed
                            // under the loop.
                            this.PlayBookView.Sort = "Index";
                            OnPropertyChanged("Index");
                            return;
                        }
                    }
                }
                previousRow = _row;
            }
        }

        /// <summary>
        /// Swaps the given row's Index with that of the row after it: prevRow is set only on the
        /// target, and the next pass does the swap. For example, with indexes 0, 1 and 2, moving
        /// the row holding 1 gives it 2 and gives the next row 1. On the last row, the loop ends
        /// with nothing changed.
        /// </summary>
        public void MoveDown(DataRowView row)
        {
            var prevRow = default(DataRowView);
            var prevIndex = -1;

            foreach (DataRowView _row in PlayBookView)
            {
                if (prevRow != null)
                {
                    if (Int32.TryParse(prevRow["Index"].ToString(), out prevIndex) &&
                        Int32.TryParse(_row["Index"].ToString(), out int currentRowIndex))
                    {
                        _row["Index"] = prevIndex;
                        prevRow["Index"] = currentRowIndex;
                        this.PlayBookView.Sort = "Index";
                        OnPropertyChanged("Index");
                        return;
                    }
                }
                if (_row == row)
                {
                    prevRow = _row;
                }
            }
        }

        /// <summary>
        /// A null row does nothing. Otherwise, GetFilePath resolves the row's PlayList text against
        /// the playbook's source path, and a non-empty result is opened through the main view
        /// model.
        /// </summary>
        public void LoadPlayList(DataRowView row)
        {
            if (row != null)
            {
                var playlistPath = PlayListsViewModel.GetFilePath(_sourceFilePath, row.Row["PlayList"].ToString());
                if (!string.IsNullOrEmpty(playlistPath))
                {
                    this._main.ShowPlayLists(playlistPath);
                }
            }
        }

        /// <summary>
        /// A fixed tab title; assignments to it are ignored.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "PlayBooks";
            }

            set
            {
            }
        }

        public string HeaderContent
        {
            get
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Cancelling the dialog, or picking the path already set, leaves the data as it is. Any
        /// other pick goes through the SourceFilePath setter and reloads.
        /// </summary>
        public void ChangeSource()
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
                string path = dlg.FileName;
                if (!string.IsNullOrEmpty(path))
                {
                    SourceFilePath = path;
                }
            }
        }
        #endregion

        public string SourceFilePath
        {
            get
            {
                return this._sourceFilePath;
            }

            set
            {
                // Only a changed path triggers a reaction, so setting the same path again does not
                // re-read the file.
                if (this._sourceFilePath != value)
                {
                    this._sourceFilePath = value;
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
                        // A missing file leaves the bad path stored in the field but empties the
                        // rows.
                        MessageBox.Show(Resources.Strings.Error_FileNotFound, "File Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
                        ClearCommandData();
                    }
                    // Raised on every path change, because each branch replaces the table.
                    OnPropertyChanged("CanSavePlayBook");
                    OnPropertyChanged("CanRunPlayBook");
                }
            }
        }

        /// <summary>
        /// Starts from an empty table so that a reload replaces rows instead of adding to them.
        /// Each file row becomes a playbook row with the next Index, so file order sets run order:
        /// three rows get 0, 1 and 2.
        /// </summary>
        private void LoadCommandData()
        {
            ClearCommandData();

            // Set before ProcessFile so that the properties document decides how the file is read.
            DataProvider.LoadViaODBC = _properties.LoadExcelViaODBC;
            try
            {
                var dataTable = DataProvider.ProcessFile(this._sourceFilePath, _properties.TextFileDelimiter);
                foreach (DataRow row in dataTable.Rows)
                {
                    var wait = GetCommandValue(row, "Wait", false);
                    // The Wait check sits inside the loop, so a file without rows loads empty even
                    // when it has no Wait column. If there are rows, the first one throws before
                    // any row is added, and a missing PlayList column fails through the indexer.
                    if (!row.Table.Columns.Contains("Wait"))
                    {
                        throw new Exception("Wait column is missing from the PlayBook.");
                    }

                    this.AddRow(row["PlayList"].ToString(), wait);
                }
            }
            catch (ArgumentException ex)
            {
                // Only this exact message text is recognised; any other ArgumentException shows
                // its own message. In every catch, rows added before the failure stay loaded.
                if (ex.Message == "An item with the same key has already been added.")
                {
                    MessageBox.Show("Duplicate column name found in import file.", "Import File Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Import File Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Import File Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Replaces the table and its view. Assigning PlayBookView raises the change, so bound
        /// grids switch to the new, empty view.
        /// </summary>
        private void ClearCommandData()
        {
            // clear and configured the buffers
            _PlayBookData = new DataTable();
            // Index is a number, so the view sorts row 10 after row 9.
            _PlayBookData.Columns.Add("Wait", Type.GetType("System.Boolean"));
            _PlayBookData.Columns.Add("Index", Type.GetType("System.Int32"));
            _PlayBookData.Columns.Add("PlayList", Type.GetType("System.String"));
            
            PlayBookView = new DataView(_PlayBookData);
        }

        /// <summary>
        /// True once the table holds at least one row.
        /// </summary>
        public bool CanSavePlayBook
        {
            get
            {
                return (this._PlayBookData != null && this._PlayBookData.Rows.Count > 0);
            }
        }

        public bool CanRunPlayBook
        {
            get
            {
                return (this._PlayBookData != null && this._PlayBookData.Rows.Count > 0);
            }
        }

        /// <summary>
        /// Appends a blank playlist row with Wait set to false at the end of the order, then
        /// refreshes the Can properties, which the two-argument overload does not do.
        /// </summary>
        public void AddRow()
        {
            AddRow("", false);
            OnPropertyChanged("CanSavePlayBook");
            OnPropertyChanged("CanRunPlayBook");
        }

        public void AddRow(string playList, bool wait)
        {
            var row = _PlayBookData.NewRow();
            row["Index"] = GetNextIndex();
            row["PlayList"] = playList;
            row["Wait"] = wait;
            _PlayBookData.Rows.Add(row);
        }

        /// <summary>
        /// Returns the default when the column is absent; otherwise Util.GetBooleanValue decides
        /// the row's value.
        /// </summary>
        private bool GetCommandValue(DataRow row, string commandName, bool defaultValue)
        {
            var value = defaultValue;
            if (row.Table.Columns.Contains(commandName))
            {
                value = Util.GetBooleanValue(row, commandName);
            }
            return value;
        }

        /// <summary>
        /// Returns one more than the largest Index, so an empty table gives 0 and indexes 0, 3 and
        /// 1 give 4. A value that fails to parse counts as 0.
        /// </summary>
        private int GetNextIndex()
        {
            var maxIndex = -1;
               
            foreach (DataRow row in _PlayBookData.Rows)
            {
                var index = -1;
                if (_PlayBookData.Columns.Contains("Index"))
                {
                    int.TryParse(row["Index"].ToString(), out index);
                    if (index >= maxIndex)
                    {
                        maxIndex = index;
                    }
                    
                }
            }
            return maxIndex + 1;
        }
        #region Custom methods
        /// <summary>
        /// Writes to the current source file, or asks for a path when there is none. Cancelling
        /// that dialog writes nothing.
        /// </summary>
        public void SavePlayBook()
        {
            string path = string.Empty;
            if (string.IsNullOrEmpty(SourceFilePath))
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "CSV (*.csv)|*.csv";
                dialog.AddExtension = true;
                dialog.DefaultExt = ".csv";
                var result = dialog.ShowDialog();
                if (result == true)
                {
                    path = dialog.FileName;
                }
            }
            else
            {
                path = SourceFilePath;
            }

            if (!string.IsNullOrEmpty(path))
            {
                // Holds one header line plus one line per row in the view. Rows are written in the
                // view's order and Index is not saved, so a reload rebuilds the indexes from that
                // order and the moves are kept.
                var lines = new string[this.PlayBookView.Count + 1];

                var i = 0;
                // The header names PlayList and then Wait, joined by the configured delimiter.
                // Values follow unquoted, with Wait written as True or False.
                lines[i] = string.Format("PlayList{0}Wait", _properties.TextFileDelimiter); i++;

                foreach (DataRowView item in this.PlayBookView)
                {
                    lines[i] = string.Format("{0}{1}{2}", item["PlayList"], _properties.TextFileDelimiter, item["Wait"]);
                    i++;
                }

                try
                {
                    // File.WriteAllLines replaces the whole file.
                    File.WriteAllLines(path, lines, Encoding.UTF8);
                }
                catch (IOException ex)
                {
                    MessageBox.Show("Error: Ensure the file is not in use by another program.\n " + ex.Message, "File Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error : " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Adopting the new path triggers a reload from the file just written; a failed
                // save keeps the rows and leaves the path unset.
                if (string.IsNullOrEmpty(SourceFilePath))
                {
                    SourceFilePath = path;
                }
            }
        }

        /// <summary>
        /// The Caliburn action returns its Task, so a playlist that fails ends the run without
        /// ending the program. It runs rows in the view's order, so the Up and Down moves hold and
        /// deleted rows are left out. Missing playlist files are skipped silently.
        /// </summary>
        public async Task RunPlayBookAsync()
        {
            // ToTable copies the rows in view order, so edits made while the run is awaiting do
            // not change what gets run.
            foreach (DataRow row in PlayBookView.ToTable().Rows)
            {
                // Checked only between playlists, so a playlist that is already running is awaited
                // to its end.
                if (PlayBookCancelled)
                {
                   break;
                }

                var playListPath = PlayListsViewModel.GetFilePath(_sourceFilePath, row["PlayList"].ToString());
                // A row whose path does not resolve to an existing file is skipped.
                if (File.Exists(playListPath))
                {
                    var wait = GetCommandValue(row, "Wait", false);
                    var playListViewModel = new PlayListsViewModel(
                        base._windowManager, 
                        _menuManager.AllImports, 
                        _properties, 
                        _arguments,
                        this._tabs,
                        playListPath, 
                        false,
                        wait);

                    playListViewModel.LoadCommandData();
                    
                    // Awaiting each run keeps the playlists in sequence, so the next one starts
                    // only after the previous one finishes.
                    await playListViewModel.RunImportsAsync();
                }
            }

            // close the PlayBook on finish only if it was opened in a window.
            if (GetView() as Window != null)
            {
                // we can close the popup window from the viewmodel.
                this._close();
            }
        }

        /// <summary>
        /// Sets the cancel flag first, so a running playbook stops before its next playlist, and
        /// then closes.
        /// </summary>
        public void Close()
        {
            PlayBookCancelled = true;
            this._close();
        }
        #endregion
    }
}
