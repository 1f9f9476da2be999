namespace Brironix.DMT.UI.CommandLine
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Brironix.DMT.Lib;

    using Exception = System.Exception;

    /// <summary>
    /// Class to process an individual play list
    /// </summary>
    internal class PlayListNoUI
    {
        /// <summary>
        /// master list of imports
        /// </summary>
        private readonly IList<ImportMenuItem> masterImports;

        /// <summary>
        /// app properties
        /// </summary>
        private readonly DMTAppPropertiesDocument properties;

        /// <summary>
        /// program arguments
        /// </summary>
        private readonly Arguments arguments;

        /// <summary>
        /// playlist file path
        /// </summary>
        private readonly string playListFilePath;

        /// <summary>
        /// error file path
        /// </summary>
        private readonly string errorLogFilePath;

        /// <summary>
        /// data table of imports to execute
        /// </summary>
        private DataTable importsList;

        /// <summary>
        /// dmt session passed in
        /// </summary>
        private readonly DMTSession dmtSession;
                
        /// <summary>
        /// event fired when the play list is complete
        /// </summary>
        public EventHandler<ImportCompleteEventArgs> PlayListComplete;

        /// <summary>
        /// total imports to execute
        /// </summary>
        private int totalImports;

        /// <summary>
        /// imports completed so far
        /// </summary>
        private int importsCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListNoUI" /> class. 
        /// </summary>
        /// <param name="session">dmtsession passed in</param>
        /// <param name="menuCollection">list of imports from master</param>
        /// <param name="properties">app properties</param>
        /// <param name="arguments">commandline arguments passed in</param>
        /// <param name="playListFilePath">playlist file name to execute</param>
        public PlayListNoUI(DMTSession session, IList<ImportMenuItem> menuCollection, DMTAppPropertiesDocument properties, Arguments arguments, string playListFilePath)
        {
            this.masterImports = menuCollection;
            this.properties = properties;
            this.arguments = arguments;
            this.dmtSession = session;
            this.playListFilePath = playListFilePath;

            // create error log file name
            var fInfo = new FileInfo(playListFilePath);
            // TrimEnd drops trailing characters that occur in the extension, so Batch1.csv gives
            // Batch1Error.Log. PlayBookNoUI looks for this same name.
            this.errorLogFilePath = playListFilePath.TrimEnd(fInfo.Extension.ToCharArray()) + "Error.Log";
        }
              
        /// <summary>
        /// Determine if import can load with validation
        /// </summary>
        /// <param name="errorMessage">error messages encountered irregardless if valid or not</param>
        /// <returns>true if valid</returns>
        private bool IsValidPlaylist(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (this.importsList == null)
            {
                errorMessage = "No Imports to Load.";
                return false;
            }

            if (!this.importsList.Columns.Contains("Import"))
            {
                errorMessage = "Import column not found.\n" +
                            "\nClick the Help button for a list of valid columns.";
                return false;
            }

            if (!this.importsList.Columns.Contains("Source"))
            {
                errorMessage = "Source column not found.\n" +
                            "\nClick the Help button for a list of valid columns.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read input data file
        /// </summary>
        /// <param name="filename">path to filename</param>
        /// <param name="converter">converter used to customize file.</param>
        /// <param name="delimiter">character used as delimiter.</param>
        /// <returns>Read-only dataset containing input data.</returns>
        private DataTable ReadImportData(string filename, string converter, char delimiter)
        {
            try
            {
                // Set on every read so the static flag follows the current preference before the
                // file is opened.
                DataProvider.LoadViaODBC = this.properties.LoadExcelViaODBC;
                return DataProvider.ProcessFile(filename, converter, delimiter);
            }
            catch (Exception ex)
            {
                // The failure is written to this playlist's log, and null is returned to the
                // caller.
                var message = Resources.Strings.ErrorMessage_ErrorReadingFile + ex.Message;
                this.WriteLog(message);
            }

            return null;
        }

        private void WriteLog(string message)
        {
            // Serializes appends from the import tasks, which all log through this instance.
            lock (this.errorLogFilePath)
            {
                using (var w = new StreamWriter(this.errorLogFilePath, true))
                {
                    w.WriteLine($"{DateTime.Now:s}\t{message}");
                    w.Flush();
                    w.Close();
                }
            }
        }

        /// <summary>
        /// Process all imports in play list
        /// </summary>        
        public void ProcessImports()
        {
            this.importsList = DataProvider.ProcessFile(this.playListFilePath, this.properties.TextFileDelimiter);

            string playListErrors;
            // An invalid playlist is logged and PlayListComplete is still raised, so the parent's
            // count advances. No import runs.
            if (!this.IsValidPlaylist(out playListErrors))
            {
                this.WriteLog(playListErrors);
                if (this.PlayListComplete != null)
                {
                    this.PlayListComplete(this, new ImportCompleteEventArgs(null));
                }

                return;
            }

            // leave off the complete?
            var writeCompleteLog = true;
            // The presence of the argument alone disables the log; its value is not read.
            if (this.arguments["NoCompleteLog"] != null)
            {
                writeCompleteLog = false;
            }

            // leave off the error log?
            var writeErrorLog = true;
            if (this.arguments["NoErrorLog"] != null)
            {
                writeErrorLog = false;
            }

            // leave off the err input file?
            var writeErrorInputFile = true;
            if (this.arguments["NoErrorInput"] != null)
            {
                writeErrorInputFile = false;
            }

            var tasks = new List<Task>();
            // Set before any task starts, because completions can arrive while the loop is still
            // queuing rows.
            this.totalImports = this.importsList.Rows.Count;
            if (this.totalImports == 0)
            {
                if (this.PlayListComplete != null)
                {
                    this.PlayListComplete(this, new ImportCompleteEventArgs(null));
                }

                return;
            }

            // begin import loop 
            foreach (DataRow playListRow in this.importsList.Rows)
            {
                var importName = playListRow["Import"].ToString();
                var importFilePath = PlayListsViewModel.GetFilePath(this.playListFilePath, playListRow["Source"].ToString());

                // get the import type for the object and create an instance
                var importMenuItem = this.masterImports.FirstOrDefault(x => x.Description.Equals(importName, StringComparison.OrdinalIgnoreCase));
                // Import names match Description ignoring case, and the first match wins. A row
                // with no match, or a match without a Type, is logged and counted as complete so
                // the total is still reached.
                if (importMenuItem == null || importMenuItem.Type == null)
                {
                    // if instance is null log and go to the next import
                    string playListError = "Import not found: " + importName + ". Invalid import name or possible license restriction.";
                    this.WriteLog(playListError);
                    this._importComplete(this, new ImportCompleteEventArgs(null));
                    continue;
                }

                // if this column doesnt exist then run all imports asynchronously
                var runSynchronous = false;
                if (playListRow.Table.Columns.Contains("Wait"))
                {
                    // The value must read True or False in any case; anything else makes
                    // bool.Parse throw.
                    runSynchronous = bool.Parse(playListRow["Wait"].ToString());
                }

                try
                {
                    // playListRow is a fresh variable on each foreach iteration, so each task
                    // reads its own row. The Add, Update and Delete columns must exist and parse
                    // as booleans. Each one takes effect only when the importer supports that
                    // operation.
                    var task = Task.Factory.StartNew(() =>
                    {
                      try
                      {
                        var singleImporter = new Importer(importMenuItem.Type, this.dmtSession, this.properties);
                        // The importer reports back through _importComplete, which counts one
                        // completion per row.
                        singleImporter.ImportComplete = this._importComplete;

                        // set add, update and delete options for import running.
                        var typeAdd = singleImporter.CanAddNew && bool.Parse(playListRow["Add"].ToString());
                        var typeUpdate = singleImporter.CanUpdateExisting && bool.Parse(playListRow["Update"].ToString());
                        var typeDelete = singleImporter.CanDelete && bool.Parse(playListRow["Delete"].ToString());

                        // read the data from the import source
                        var inputData = this.ReadImportData(importFilePath, this.arguments["Converter"], this.properties.TextFileDelimiter);
                        singleImporter.Process(inputData, importFilePath, typeAdd, typeUpdate, typeDelete, writeCompleteLog, writeErrorLog, writeErrorInputFile, true);
                      }
                      catch (Exception ex)
                      {
                        this.WriteLog("Exception occurred: " + ex.Message);
                        this._importComplete(this, new ImportCompleteEventArgs(null));
                      }
                    });

                    // A Wait row blocks the loop until its import finishes. Imports queued earlier
                    // without waiting keep running alongside it.
                    if (runSynchronous)
                    {
                        // wait for this import to complete
                        task.Wait();
                    }
                    else
                    {
                        // dont wait hang on to task for awaiting
                        tasks.Add(task);
                    }
                }
                catch (Exception ex)
                {
                    this.WriteLog("Exception occurred: " + ex.Message);
                    // A row that failed to start still counts as complete; otherwise the total
                    // would never be reached.
                    this._importComplete(this, new ImportCompleteEventArgs(null));
                }
            }

            // wait for all tasks at once before continuing after all imports have completed
            foreach (var task in tasks)
            {
                task.Wait();
            }
        }
        
        private void _importComplete(object sender, ImportCompleteEventArgs e)
        {
            // Interlocked ensures that only the last of the concurrent completions runs the
            // summary. With zero rows the count never equals the total, so PlayListComplete is not
            // raised here.
            if (Interlocked.Increment(ref this.importsCompleted) == this.totalImports)
            {
                // check each import for errors after async operations are complete
                foreach (DataRow importRow in this.importsList.Rows)
                {
                    var sourceFile = PlayListsViewModel.GetFilePath(this.playListFilePath, importRow["Source"].ToString());
                    // Looks for an error file named after the full source path, so Items.xlsx
                    // gives Items.xlsx.Errors.txt.
                    if (File.Exists(sourceFile + ".Errors.txt"))
                    {
                        this.WriteLog("Import: " + sourceFile + " had errors");
                    }
                }

                if (this.PlayListComplete != null)
                {
                    this.PlayListComplete(this, new ImportCompleteEventArgs(null));
                }
            }
        }
    }
}
