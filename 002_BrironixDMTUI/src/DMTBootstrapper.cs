/*
 * Starts the application and picks one of three modes from the command line: splitting an import
 * file, running an import with no windows, or showing a login dialog and then the main window.
 * OnStartup builds the shared state in a fixed order: window manager, parsed arguments, settings
 * document, version and session. It then passes the arguments, settings and session to whichever
 * mode runs. The exitCode field holds the process result: 0 by default, 3 after a caught
 * exception, and 1 when a no-window import reports bad input. Explicit exits go through
 * Environment.Exit with that code, while a successful UI session ends when its last window closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using Brironix.DMT.Lib;
using Brironix.DMT.UI.Utilities;
using static Brironix.DMT.UI.Utilities.UIConstants;

namespace Brironix.DMT.UI
{
    public class DMTBootstrapper : BootstrapperBase
    {
        private string installationPath = String.Empty;
        private DMTWindowManager windowManager;
        private int exitCode = 0;
        private Arguments arguments;
        private DMTAppPropertiesDocument properties;
        private DMTSession dmtSession;
        /// <summary>
        /// Kept in a field so NoUiComplete can read its ErrorInput flag after the import has
        /// finished or failed.
        /// </summary>
        private NoUiImporter noUiImporter;
        private string dmtVersion;
        private MainViewModel main;
        /// <summary>
        /// These two are filled from the chosen environment by the LoginViewModel constructor, so
        /// they hold null until a login dialog has been created.
        /// </summary>
        internal static string cryptographyRegime;
        internal static string dmtDocumentationURL;

        public DMTBootstrapper()
            : base(true)
        {
            // Initialize sets up the framework; because the base constructor was given true, it
            // attaches to the WPF Application, whose startup later calls OnStartup.
            Initialize();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            try
            {
                this.windowManager = new DMTWindowManager();

                // Get installation path
                this.installationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Switched to explicit shutdown before any window opens, so closing the login
                // dialog, the only window at that point, does not end the application; RunUI turns
                // close-on-last-window back on once login succeeds.
                this.DisableAutomaticShutdown();

                // parse command arguments
                this.arguments = new Arguments(Environment.GetCommandLineArgs());

                if (this.arguments.LogDetailedException.HasValue)
                {
                    // Only set when the argument was supplied; otherwise the Util default stays
                    // until the LoginViewModel constructor overwrites it from the environment.
                    Util.LogExceptionStackTrace = bool.Parse(this.arguments.LogDetailedException.ToString());
                }

                // Command line help requested ?
                if (this.arguments["?"] != null)
                {
                    // Showing help does not stop startup; the chosen mode still runs after the box
                    // is closed.
                    MessageBox.Show(this.arguments.GetHelp(), "Command line help", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                // load properties document
                LoadDMTAppSettings();

                // gets the DMT version number
                this.GetDMTVersion();

                // Built after GetDMTVersion because DMTVersion copies the field it fills; this one
                // instance is passed to the importer and the view models, and LoginViewModel
                // writes EndpointBinding into it.
                this.dmtSession = new DMTSession
                {
                    BrironixClientDirectory = this.installationPath,
                    ProductName = "Brironix DMT",
                    DMTVersion = this.dmtVersion,
                    HotFix = 0
                };

                new EmbeddedDependencyLoader().LoadResources();

                Logger.Configure();

                // Split File requested ?
                if (this.arguments["Split"] != null)
                {
                    SplitImportFile.DoSplit(arguments.InputFile, arguments.FileCount);
                    // Split mode exits at once with the still-zero exit code, so neither window
                    // mode starts.
                    Environment.Exit(this.exitCode);
                }
                else if (arguments.NoUI)
                {
                    // UI free mode- for autommation
                    this.RunNoUI();
                }
                else
                {
                    // Standard UI mode
                    this.RunUI();
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is shown and the process exits with code 3.
                MessageBox.Show("Exception Occurred" + Environment.NewLine + ex.Message, "DMT Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.exitCode = 3;
                this.Exit();
            }
        }

        private void GetDMTVersion()
        {
            // ProductVersion is read from the version resource of the running executable file, not
            // from the assembly version attribute.
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.dmtVersion = fileVersion.ProductVersion;
        }

        private void EnableAutomaticShutdown()
        {
            Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        private void DisableAutomaticShutdown()
        {
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        /// <summary>
        /// Run the DMT with no UI.
        /// Creates a NoUiImporter which executes the selected operation.
        /// </summary>
        private void RunNoUI()
        {
            try
            {
                // Because shutdown is explicit, this path ends the process only when
                // ImportComplete fires or a catch below calls NoUiComplete.
                noUiImporter = new NoUiImporter(this.arguments, this.properties, this.dmtSession);
                noUiImporter.ImportComplete += NoUiImporter_ImportComplete;
                noUiImporter.Run();
            }
            catch (System.Data.DataException ex)
            {
                // Each catch shows its own message, sets code 3 and exits through NoUiComplete;
                // FileNotFoundException derives from IOException, so it must be caught before it.
                MessageBox.Show("Record not found" + Environment.NewLine + ex.Message, "Command line help", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.exitCode = 3;
                this.NoUiComplete();
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show("File not found" + Environment.NewLine + ex.Message, "Command line help", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.exitCode = 3;
                this.NoUiComplete();
            }
            catch (IOException ex)
            {
                MessageBox.Show("File Access Error" + Environment.NewLine + ex.Message, "Command line help", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.exitCode = 3;
                this.NoUiComplete();
            }
            catch (Exception ex)
            {
                // The general case writes to the console and hands Util the first of Source,
                // PlayList or PlayBook that was given, in that order, or an empty string when none
                // was.
                var dmtMessage = "DMT Error: " + ex.GetType().ToString() + " " + Environment.NewLine + " " + ex.Message;
                System.Console.WriteLine(dmtMessage);

                string param = string.Empty;
                if (this.arguments["Source"] != null)
                {
                    param = this.arguments["Source"];
                }
                else if(this.arguments["PlayList"] != null)
                {
                    param = this.arguments["PlayList"];
                }
                else if (this.arguments["PlayBook"] != null)
                {
                    param = this.arguments["PlayBook"];
                }

                Util.DMTNoUIErrorOnStartUp(dmtMessage, param);

                this.exitCode = 3;
                this.NoUiComplete();
            }
        }

        private void NoUiImporter_ImportComplete(object sender, EventArgs e)
        {
            this.NoUiComplete();
        }

        /// <summary>
        /// Called when the NoUiImporter has completed import.
        /// Sets the exitcode to 1 if there where errors.
        /// Exits after completion.
        /// </summary>
        private void NoUiComplete()
        {
            // noUiImporter is null when its constructor threw; when it exists and flags
            // ErrorInput, the code becomes 1 even if a catch had already set 3.
            if ((this.noUiImporter != null) && (this.noUiImporter.ErrorInput))
            {
                this.exitCode = 1;
            }

            this.Exit();
        }

        /// <summary>
        /// Connect to brironix using a Login window.
        /// Prompts for authentication data.
        /// Managers the UI only mode.
        /// </summary>
        private void RunUI()
        {
            try
            {
                var loginViewModel = new LoginViewModel(this.arguments, this.properties, this.windowManager, this.dmtSession);
                // ShowDialog blocks until the login window closes, after which Success tells
                // whether Login succeeded or the user cancelled.
                this.windowManager.ShowDialog(loginViewModel);
                if (loginViewModel.Success)
                {
                    this.main = new MainViewModel(this.arguments, this.properties, this.windowManager, this.dmtSession, loginViewModel.ClassicStyle);
                    // Enabled just before the main window opens, so closing it ends the
                    // application instead of leaving a process with no windows.
                    this.EnableAutomaticShutdown();
                    this.windowManager.ShowWindow(this.main);

                    // Export Data option
                    if (this.arguments["ExportData"] != null) { this.windowManager.ShowWindow(new ExportDatasetsViewModel(arguments, dmtSession, main.MenuManager.AllImports, windowManager)); }
                }
                else
                {
                    // A cancelled or failed login exits with the current code, which is still 0 on
                    // this path.
                    this.Exit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception Occurred " + Environment.NewLine + ex.Message, "DMT Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.exitCode = 3;
                this.Exit();
            }
        }

        private void LoadDMTAppSettings()
        {

            // Starts from a default document so that a failure at any step below still leaves one
            // to use.
            this.properties = new DMTAppPropertiesDocument();
            try
            {
                // Lookup order is the shared settings file, then a per-user file beside the
                // executable, then the built-in application settings.
                if (File.Exists(Path.Combine(AppSettingsFolder, AppSettingsFileName)))
                {
                    this.properties = ObjectXMLSerializer<DMTAppPropertiesDocument>.Load(Path.Combine(AppSettingsFolder, AppSettingsFileName));
                }
                else
                {
                    // For example, C:\Apps\DMT.exe run by user1 gives
                    // C:\Apps\DMT.user1.ConfigAppSettings.
                    var entryLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + "." + Environment.UserName + ".ConfigAppSettings";
                    if (File.Exists(entryLocation))
                    {
                        this.properties = ObjectXMLSerializer<DMTAppPropertiesDocument>.Load(entryLocation);
                    }
                    else
                    {
                        this.properties.LoadExcelViaODBC = Properties.Settings.Default.LoadExcelViaODBC;
                        this.properties.TextFileDelimiter = Properties.Settings.Default.TextFileDelimiter;
                        this.properties.DefaultDataEditor = Properties.Settings.Default.DefaultDataEditor;
                        this.properties.FileDialogInitialDirectory = Properties.Settings.Default.FileDialogInitialDirectory;

                    }
                    // Saved only when the shared file was missing; a document loaded from that
                    // file is not rewritten here.
                    this.properties.Save();
                }
            }
            catch
            {
                // Any read or save error discards what was loaded and falls back to an all-default
                // document without telling the user.
                this.properties = new DMTAppPropertiesDocument();
            }
        }

        private void Exit()
        {
            // Environment.Exit ends the process at once with exitCode, without waiting for open
            // windows.
            Environment.Exit(this.exitCode);
        }
    }
}
