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

    /// <summary>
    /// Class that executes the playbook specified
    /// </summary>
    internal class PlayBookNoUI
    {
        /// <summary>
        /// list of all of the imports in master
        /// </summary>
        private IList<ImportMenuItem> masterImports;

        /// <summary>
        /// dmt session
        /// </summary>
        private readonly DMTSession dmtSession;

        /// <summary>
        /// app properties
        /// </summary>
        private readonly DMTAppPropertiesDocument properties;

        /// <summary>
        /// arguments passed in
        /// </summary>
        private readonly Arguments arguments;

        /// <summary>
        /// playbook to execute
        /// </summary>
        private readonly string playbookFilePath;

        /// <summary>
        /// error file path
        /// </summary>
        private readonly string errorLogFilePath;

        /// <summary>
        /// table of playbooks to execute
        /// </summary>
        private DataTable playLists;

        /// <summary>
        /// event fired when the playbook completes
        /// </summary>
        public EventHandler<ImportCompleteEventArgs> PlayBookComplete;

        /// <summary>
        /// total lists to execute
        /// </summary>
        private int totalPlayLists;

        /// <summary>
        /// list completed
        /// </summary>
        private int playListsCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayBookNoUI" /> class.
        /// </summary>
        /// <param name="dmtSession">dmt session</param>
        /// <param name="menuCollection">list of imports </param>
        /// <param name="properties">app properties</param>
        /// <param name="arguments">commandline arguments passed in</param>
        /// <param name="playbookFilePath">playbook to execute</param>
        public PlayBookNoUI(DMTSession dmtSession, IList<ImportMenuItem> menuCollection, DMTAppPropertiesDocument properties, Arguments arguments, string playbookFilePath)
        {
            this.masterImports = menuCollection;
            this.dmtSession = dmtSession;
            this.properties = properties;
            this.arguments = arguments;
            this.playbookFilePath = playbookFilePath;
            this.playbookFilePath = playbookFilePath;

            // create error log file name
            var fInfo = new FileInfo(playbookFilePath);
            this.errorLogFilePath = playbookFilePath.TrimEnd(fInfo.Extension.ToCharArray()) + "Error.Log";
        }

        /// <summary>
        /// Process the play lists
        /// </summary>
        public void ProcessPlayLists()
        {
            this.playLists = DataProvider.ProcessFile(this.playbookFilePath, this.properties.TextFileDelimiter);

            string playBookErrors;
            // An invalid playbook is logged and PlayBookComplete is still raised, so a waiting
            // caller is released. No playlist runs.
            if (!this.IsValidPlayBook(out playBookErrors))
            {
                this.WriteLog(playBookErrors);
                if (this.PlayBookComplete != null)
                {
                    this.PlayBookComplete(this, new ImportCompleteEventArgs(null));
                }

                return;
            }

            var tasks = new List<Task>();
            // Set before any task starts, because completions can arrive while the loop is still
            // queuing rows.
            this.totalPlayLists = this.playLists.Rows.Count;
            if (this.totalPlayLists == 0)
            {
                if (this.PlayBookComplete != null)
                {
                    this.PlayBookComplete(this, new ImportCompleteEventArgs(null));
                }

                return;
            }

            // begin import loop 
            foreach (DataRow playList in this.playLists.Rows)
            {
                var playListFilePath = PlayListsViewModel.GetFilePath(this.playbookFilePath, playList["PlayList"].ToString());

                // if this column doesnt exist then run all playlists asynchronously
                var runSynchronous = false;
                if (playList.Table.Columns.Contains("Wait"))
                {
                    // The value must read True or False in any case; anything else makes
                    // bool.Parse throw.
                    runSynchronous = bool.Parse(playList["Wait"].ToString());
                }

                try
                {
                    // Each playlist runs on its own task with a new PlayListNoUI. Its completion
                    // feeds _playListComplete, which counts one per row.
                    var task = Task.Factory.StartNew(() =>
                    {
                        var playListNoUI = new PlayListNoUI(this.dmtSession, this.masterImports, this.properties, this.arguments, playListFilePath);
                        playListNoUI.PlayListComplete = this._playListComplete;
                        playListNoUI.ProcessImports();
                    });

                    // A Wait row blocks the loop until it finishes, so later rows start only after
                    // it. Earlier rows that were not waited on keep running alongside it.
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
                    this._playListComplete(this, new ImportCompleteEventArgs(null));
                }
            }

            // wait for all tasks at once before continuing after all playlists have completed
            foreach (var task in tasks)
            {
                try
                {
                    task.Wait();
                }
                catch (Exception ex)
                {
                    this.WriteLog("Exception occurred: " + ex.Message);
                    this._playListComplete(this, new ImportCompleteEventArgs(null));
                }
            }
        }

        private void WriteLog(string message)
        {
            // Serializes appends when several tasks log through this instance.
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
        /// Determine if import can load with validation
        /// </summary>
        /// <param name="errorMessage">error messages encountered irregardless if valid or not</param>
        /// <returns>true if valid</returns>
        private bool IsValidPlayBook(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (this.playLists == null)
            {
                errorMessage = "No PlayLists to Load.";
                return false;
            }

            if (!this.playLists.Columns.Contains("PlayList"))
            {
                errorMessage = "PlayList column not found.";
                return false;
            }

            if (!this.playLists.Columns.Contains("Wait"))
            {
                errorMessage = "Wait column not found.";
                return false;
            }

            return true;
        }

        private void _playListComplete(object sender, ImportCompleteEventArgs e)
        {
            // Interlocked ensures that only the last of the concurrent completions runs the
            // summary. With zero rows the count never equals the total, so nothing here raises
            // PlayBookComplete.
            if (Interlocked.Increment(ref this.playListsCompleted) == this.totalPlayLists)
            {
                // check each import for errors after async operations are complete
                foreach (DataRow playlist in this.playLists.Rows)
                {
                    var playListFile = PlayListsViewModel.GetFilePath(this.playbookFilePath, playlist["PlayList"].ToString());
                    // Derives each playlist's log name the same way PlayListNoUI does, so
                    // Nightly.csv gives NightlyError.Log. An existing file marks that playlist as
                    // having errors.
                    var errLogFile = playListFile.TrimEnd(new FileInfo(playListFile).Extension.ToCharArray()) + "Error.Log";
                    if (File.Exists(errLogFile))
                    {
                        this.WriteLog("Import: " + playListFile + " had errors");
                    }
                }

                if (this.PlayBookComplete != null)
                {
                    this.PlayBookComplete(this, new ImportCompleteEventArgs(null));
                }
            }
        }
    }
}
