/*
 * Runs the command-line mode without a window. It picks and fills an environment, logs on, builds
 * the import menus, then acts on exactly one of the Import, Export, PlayList or PlayBook
 * arguments, checked in that order. For an import it loads the source file into a DataTable and
 * drives an Importer, sending errors and progress both to the console and to
 * Util.DMTNoUIErrorOnStartUp with the source path. The import, export, play list and play book
 * paths end in _importComplete, which copies the trace log when tracing was on, disposes an
 * Importer's import and raises ImportComplete. The constructor only stores its inputs, and Run
 * does all the work.
 */
using Brironix.DMT.Lib;
using Brironix.DMT.UI.CommandLine;
using Brironix.DMT.UI.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;

namespace Brironix.DMT.UI
{
    class NoUiImporter
    {
        #region Variable Declarations

        private BrironixEnvironment _environment;

        /// <summary>
        /// Raised from _importComplete after its logging, trace copy and disposal are done.
        /// </summary>
        public EventHandler<EventArgs> ImportComplete;

        private Arguments              arguments;
        private DMTSession              dmtSession;
        private DMTAppPropertiesDocument properties;
        private String                  dmtTraceLogFile;
        /// <summary>
        /// Last progress decile printed, from 0 to 10, reset for each import.
        /// </summary>
        private int                     progressPercentage;
        private TraceLogger             traceLogger = null;
        #endregion

        public IList<BrironixEnvironment> Environments { get; private set; }
        
        /// <summary>
        /// Becomes true when any import error is reported, and nothing here sets it back.
        /// </summary>
        public bool ErrorInput { get; private set; }

        /// <summary>
        /// The setter copies the server URL, SSO flag, user name and password from the new value;
        /// assigning null throws.
        /// </summary>
        public BrironixEnvironment Environment 
        { 
            get 
            {
                return this._environment;
            }
            set
            {
                this._environment = value;
                this.ConnectionURL = value.AppServerUrl;
                this.Sso = value.Sso;
                this.UserName = value.UserName;
                this.Password = value.Password;
            }
        }

        public string ConnectionURL { get; private set; }

        public bool Sso { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Each configuration step receives the environment chosen by the one before it: the
        /// default or first environment, then app properties, then command arguments.
        /// </summary>
        public void Run()
        {
           this.Environments = ConfigurationHelper.GetEnvironments(this.dmtSession);

           BrironixEnvironment defaultEnv = ConfigurationHelper.GetEnvironmentByName(this.Environments, "default");
           // Uses the environment named "default" if one exists, else the first in the list; with
           // an empty list the property is never set here and is passed on unset.
           if (defaultEnv == null)
           {
               if (this.Environments.Count > 0)
               {
                   this.Environment = this.Environments[0];
               }
           }
           else
           {
               this.Environment = defaultEnv;
           }

            this.Environment = ConfigurationHelper.GetFieldsFromAppPropertiesDocument(this.properties, this.Environments, this.Environment);

           this.Environment = ConfigurationHelper.GetFieldsFromCommandArguments(this.arguments, this.Environments, this.Environment);
         
           if(arguments.LogDetailedException!= null)
           {
               // Parses the argument's text, which must read true or false, or bool.Parse throws.
               Brironix.DMT.Lib.Util.LogExceptionStackTrace = bool.Parse(arguments.LogDetailedException.ToString());
           }

           this.dmtSession.EndpointBinding = this.Environment.EndpointBinding;

           // The two Azure channel bindings log on with the environment name only; any other
           // binding passes the SSO flag, user name and password from the arguments.
           if (this.Environment.EndpointBinding.Equals("HttpsBinaryAzureChannel", StringComparison.OrdinalIgnoreCase) || this.Environment.EndpointBinding.Equals("HttpsOffloadBinaryAzureChannel", StringComparison.OrdinalIgnoreCase))
           {
               Authenticator.Logon(this.dmtSession, this.Environment.EnvironmentName, true);
           }
           else
           {
               Authenticator.Logon(this.dmtSession, arguments.SingleSignOn, arguments.UserName, arguments.PassWord, this.Environment.EnvironmentName);
           }

            MenuManager menuManager = new MenuManager(this.dmtSession, this.arguments);
            menuManager.CreateMenus(this.dmtSession.BrironixClientDirectory);
            // Historical imports are added to the menus only when their assembly loaded and no
            // update is required; otherwise a message is printed and reported.
            if (this.dmtSession.HistoricalMode)
            {
                if (HistoricalReflection.AssemblyLoaded)
                {
                    if (HistoricalReflection.UpdateIsNeeded(dmtSession))
                    {
                        string logMessage = "Imports of Historical data are unavailable because an update is required. To update, please run DMT without the -NoUI flag.";
                        Console.WriteLine(logMessage);
                        Util.DMTNoUIErrorOnStartUp(logMessage, arguments["Source"]);
                    }
                    else
                    {
                        menuManager.AddHistoricalMenu();
                    }
                        
                }
                else if (HistoricalReflection.AssemblyLoadFailed)
                {
                    string logMessage = "Error loading Historical imports " + HistoricalReflection.AssemblyLoadFailure.Message;
                    Console.WriteLine(logMessage);
                    Util.DMTNoUIErrorOnStartUp(logMessage, arguments["Source"]);
                }
            }


            if (this.arguments["Import"] != null)
            {
                //lets find the type

                Type importType = null;

                // Matches the -Import text against each menu description, ignoring case, and takes
                // the first match.
                foreach (ImportMenuItem importItem in menuManager.AllImports)
                {
                    if (importItem.Description.Equals(this.arguments["Import"], StringComparison.OrdinalIgnoreCase))
                    {
                        importType = importItem.Type;

                        break;
                    }
                }

                if (importType == null)
                {
                    throw new Exception("Import not found " + this.arguments["Import"] + ", possible security or license restriction.");
                }

                if (this.arguments["Source"] != null)
                {
                    //Lets trace the import
                    if (this.arguments.Trace)
                    {
                        this.traceLogger = new TraceLogger();

                        this.traceLogger.EnableLogging();
                        this.traceLogger.ClearLog();

                        string traceFilePath = Path.GetDirectoryName(this.arguments["Source"]);

                        // For a source items.csv this gives items.Trace.log in the same directory.
                        this.dmtTraceLogFile = Path.Combine(traceFilePath, Path.GetFileNameWithoutExtension(this.arguments["Source"]) + ".Trace.log");
                    }

                    char del = this.properties.TextFileDelimiter;
                    if (this.arguments["Delimiter"] != null)
                    {
                        // Convert.ToChar on a string needs exactly one character, so a longer
                        // -Delimiter throws.
                        del = Convert.ToChar(this.arguments["Delimiter"]);
                    }

                    DataTable data = this._loadData(this.arguments["Source"], this.arguments["Converter"], del);

                    if (data == null)
                    {
                        throw new Exception(Brironix.DMT.UI.Resources.Strings.ErrorMessage_ErrorReadingFile + this.arguments["Source"]);
                    }

                    // An empty table is reported, but the import still goes ahead with no rows.
                    if (data.Rows.Count < 1)
                    {
                        string logMessage = string.Format("No data in file '{0}' {1}", 0, Path.GetFileName(arguments["Source"]));
                        Console.WriteLine(logMessage);
                        Util.DMTNoUIErrorOnStartUp(logMessage, arguments["Source"]);
                    }

                    Importer importer = new Importer(importType, this.dmtSession, this.properties);

                    // A mode is used only when the import allows it and its flag is present. Each
                    // log is written unless its No flag was given.
                    bool add = ( importer.CanAddNew && arguments["Add"] != null);
                    bool update = (importer.CanUpdateExisting && arguments["Update"] != null);
                    bool delete = (importer.CanDelete && arguments["Delete"] != null);

                    bool writeCompleteLog = (arguments["NoCompleteLog"] == null);
                    bool writeErrorLog =    (arguments["NoErrorLog"] == null);
                    bool writeErrorInput =  (arguments["NoErrorInput"] == null);

                    this.progressPercentage = 0;
                    importer.ErrorOccurred += new EventHandler<ImportErrorEventArgs>(this._importErrorOccurred);
                    importer.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(this._importProgressChanged);
                    importer.ImportComplete += new EventHandler<ImportCompleteEventArgs>(this._importComplete);
                    // clearLogs is true, so logs left beside the source by an earlier run are
                    // deleted first.
                    importer.Process(data, arguments["Source"], add, update, delete, writeCompleteLog, writeErrorLog, writeErrorInput, true);
                }
                else
                {
                    string logMessage = "If using -Import you must supply a -Source argument -Source=\"FullPath\"";
                    Console.WriteLine(logMessage);
                    Util.DMTNoUIErrorOnStartUp(logMessage, arguments["Source"]);
                }
            }
            else if (arguments["Export"] != null)
            {
                // Runs synchronously, then reports completion directly with no error.
                BAQExport.ExportData(this.dmtSession, this.arguments["BAQ"], this.arguments["Target"], this.arguments.UseFieldNames, this.arguments["PageSize"]);

                this._importComplete(this, new ImportCompleteEventArgs(null));
            }
            else if (this.arguments["PlayList"] != null)
            {

                // Completion of the whole play list is reported through the same _importComplete
                // handler.
                PlayListNoUI playlistNoUIProcessor = new PlayListNoUI(this.dmtSession, menuManager.AllImports, this.properties, this.arguments, this.arguments["PlayList"].ToString());

                playlistNoUIProcessor.PlayListComplete += new EventHandler<ImportCompleteEventArgs>(this._importComplete);

                playlistNoUIProcessor.ProcessImports();

            }
            else if (this.arguments["PlayBook"] != null)
            {

                PlayBookNoUI playbookNoUIProcessor = new PlayBookNoUI(this.dmtSession, menuManager.AllImports, this.properties, this.arguments, this.arguments["PlayBook"].ToString());

                playbookNoUIProcessor.PlayBookComplete += new EventHandler<ImportCompleteEventArgs>(this._importComplete);

                playbookNoUIProcessor.ProcessPlayLists();

            }
            else
            {
                throw new Exception("Provide a valid commandline parameters to execute with -NoUI mode. Valid commandline parameters with NoUI are: [ -Import, -Export, -PlayList, -PlayBook ]");
            }
        }


        public NoUiImporter(Arguments arguments, DMTAppPropertiesDocument properties, DMTSession session)
        {
            this.arguments = arguments;
            this.properties = properties;
            this.dmtSession = session;
        }

        private DataTable _loadData(string filename, string converter, char delimiter)
        {
            try
            {
                DataProvider.LoadViaODBC = this.properties.LoadExcelViaODBC;
                return DataProvider.ProcessFile(filename, converter, delimiter);
            }
            catch (Exception ex)
            {
                string logMessage = Brironix.DMT.UI.Resources.Strings.ErrorMessage_ErrorReadingFile + ex.Message;
                Console.WriteLine(logMessage);
                Util.DMTNoUIErrorOnStartUp(logMessage, arguments["Source"]);
            }

            return null;
        }

        /// <summary>
        /// Prints and reports the message, then marks the run as having had error input.
        /// </summary>
        private void _importErrorOccurred(object sender, ImportErrorEventArgs e)
        {
            Console.WriteLine(e.Error);
            Util.DMTNoUIErrorOnStartUp(e.Error, arguments["Source"]);
            this.ErrorInput = true;
        }

        /// <summary>
        /// For example 37% gives 3, printed only when it is above the last decile printed. The
        /// Duration shown is the importer's remaining-time estimate, not the elapsed time.
        /// </summary>
        private void _importProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Post progress update every 10%
            int percent = e.ProgressPercentage / 10;

            if (percent > this.progressPercentage)
            {
                this.progressPercentage = percent;

                Importer importer = sender as Importer;

                if (importer != null)
                {
                    string logMessage = string.Format("%Complete = {0} Duration {1} RPM {2}", importer.ProgressPercentage, importer.EstDuration, importer.RPM);
                    Console.WriteLine(logMessage);
                    Util.DMTNoUIErrorOnStartUp(logMessage, arguments["Source"]);
                }
            }
        }

        /// <summary>
        /// Handles completion from an Importer, a play list, a play book or the export call.
        /// </summary>
        private void _importComplete(object sender, ImportCompleteEventArgs e)
        {

            if (!string.IsNullOrEmpty(e.Error))
            {
                Console.WriteLine("Error: " + e.Error);
                Util.DMTNoUIErrorOnStartUp("Error: " + e.Error, arguments["Source"]);
            }

            //Stop Tracing

            if (!string.IsNullOrEmpty(this.dmtTraceLogFile))
            {
                if (this.traceLogger != null)
                {
                    if (this.traceLogger.GetLogging())
                    {
                        // Replaces any earlier trace file beside the source with a copy of the
                        // logger's file, then stops logging.
                        if (File.Exists(dmtTraceLogFile))
                        {
                            File.Delete(dmtTraceLogFile);
                        }

                        File.Copy(traceLogger.GetLogFileName(), dmtTraceLogFile);
                        this.traceLogger.DisableLogging();
                    }
                }
            }
            //Finish up
            if ((sender != null) && (sender is Importer))
            {
                ((IDisposable)((Importer)sender).Import).Dispose();
            }

            if (ImportComplete != null)
            {
                this.ImportComplete(this, new EventArgs());
            }
        }
    }
}
