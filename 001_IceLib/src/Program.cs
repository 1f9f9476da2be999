/*
 * Entry point of the updater. It resolves and validates the working folder, loads the local
 * configuration, and takes a machine-wide mutex so only one instance works on a folder. It then
 * copies required assemblies, fetches the server configuration, and runs AutoUpdateAction on a
 * thread pool thread while a ProgressForm runs the UI message loop. Static state such as
 * WorkingPath, Settings, ServerConfiguration, the mutex and progressForm links these steps, and
 * the lazy Optimizer and SettingsPath need ServerConfiguration set first. Once the mutex is held,
 * a configuration problem, a cancel or a failed action exits with code 1; earlier problems are
 * only shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Ice.Lib.Actions;
using Ice.Lib.Forms;
using Ice.Lib.Properties;
using Ice.Lib.Utilities;

namespace Ice.Lib
{
    public static class Program
    {
        public const string ConfigFolder = "config";
        public const string DefaultConfigurationFileName = @"config\default.sysconfig";

        private static Mutex autoUpdateRunningMutex;
        /// <summary>
        /// Shared with AutoUpdateAction, which receives this same instance in Main.
        /// </summary>
        internal static ProgramSettings Settings = new ProgramSettings();
        private static OptimizeHelper optimizer;
        private static ProgressForm progressForm;
        private static Configuration serverConfiguration;
        private static string settingsPath;
        private static string workingPath;
        /// <summary>
        /// Filled on the first call to checkPathForTokens and reused after that.
        /// </summary>
        private static readonly List<string> tokens = new List<string>();

        /// <summary>
        /// The name is "Global\" plus the full path of AutoUpdate.exe in WorkingPath, with
        /// backslashes turned into slashes, because a backslash is only allowed in the namespace
        /// prefix of a kernel object name. For example, working path C:\App gives
        /// "Global\C:/App/AutoUpdate.exe". The Global prefix makes the name visible across all
        /// sessions.
        /// </summary>
        private static string AutoUpdateMutexName
        {
            get
            {
                return "Global\\" + System.IO.Path.GetFullPath(
                    System.IO.Path.Combine(WorkingPath, @"AutoUpdate.exe")).Replace('\\', '/');
            }
        }

        /// <summary>
        /// Created on first use from ServerConfiguration, so ServerConfiguration must be set first;
        /// a null value makes the OptimizeHelper constructor throw. The record file is
        /// config\OptimizedAssemblies.xml under WorkingPath.
        /// </summary>
        public static OptimizeHelper Optimizer
        {
            get
            {
                if (optimizer == null)
                {
                    optimizer = new OptimizeHelper(
                        Path.Combine(Path.Combine(WorkingPath, ConfigFolder), "OptimizedAssemblies.xml"),
                        ServerConfiguration);
                }

                return optimizer;
            }
        }

        public static Configuration ServerConfiguration
        {
            get { return serverConfiguration; }
            set { serverConfiguration = value; }
        }

        public static string SettingsPath
        {
            get
            {
                if (settingsPath == null)
                {
                    if (string.IsNullOrEmpty(ServerConfiguration.AlternateCacheFolder))
                    {
                        settingsPath = Path.Combine(
                            Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                Settings.Company),
                            GetSessionSpecificDirectoryName());
                    }
                    else
                    {
                        settingsPath = Path.Combine(
                            Path.Combine(
                                checkPathForTokens(ServerConfiguration.AlternateCacheFolder),
                                Settings.Company),
                            GetSessionSpecificDirectoryName());
                    }
                }

                return settingsPath;
            }
            set { settingsPath = value; }
        }

        public static string WorkingPath
        {
            get { return workingPath; }
            set { workingPath = value; }
        }

        /// <summary>
        /// A null or blank path throws instead of returning a message. For example, "C:\" fails as
        /// a root because GetDirectoryName returns null, "App\Sub" fails with CannotDeterminePath
        /// because its root is empty, and "C:\App" passes.
        /// </summary>
        public static bool IsValidWorkingPath(string workingPath, out string message)
        {
            if (string.IsNullOrWhiteSpace(workingPath))
            {
                throw new ArgumentException(Resources.WorkingPathMustBeSpecified, "workingPath");
            }

            if (string.IsNullOrEmpty(Path.GetDirectoryName(workingPath)))
            {
                message = Resources.ApplicationIsInRoot;
                return false;
            }

            string root = Path.GetPathRoot(workingPath);
            if (root.Length == 0)
            {
                message = Resources.CannotDeterminePath;
                return false;
            }

            if (root == workingPath)
            {
                message = Resources.ApplicationIsInRoot;
                return false;
            }

            message = null;
            return true;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Settings.CommandArguments = new AutoUpdateCommandArguments(args, Environment.CommandLine);
            Settings.RunningPath = GetPathFromAssembly(typeof (Program).Assembly);

            // Without an install path, the program updates the folder it runs from. With one, it
            // works on that folder and loads SharpZipLib explicitly from the running folder.
            if (Settings.CommandArguments.InstallPath == null)
            {
                WorkingPath = Settings.RunningPath;
            }
            else
            {
                WorkingPath = Settings.CommandArguments.InstallPath;
                Assembly.LoadFrom(Path.Combine(Settings.RunningPath, "ICSharpCode.SharpZipLib.dll"));
            }

            string errorMessage;
            if (!IsValidWorkingPath(WorkingPath, out errorMessage))
            {
                RtlAwareMessageBox.Show(
                    errorMessage,
                    Resources.UpdateError,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // From here on, relative paths such as the default config\default.sysconfig resolve
            // against WorkingPath.
            Directory.SetCurrentDirectory(WorkingPath);

            if (!String.IsNullOrEmpty(Settings.CommandArguments.DeploymentUri))
            {
                // This is applied before the local configuration file is loaded below.
                UpdateConfigurationsAction.UpdateLocalDeploymentServerSettings(Settings.CommandArguments.DeploymentUri);
            }

            string configurationFileName = DetermineConfigurationFileName(Settings.CommandArguments);

            // A bad local configuration is only reported to the user. Main returns before taking
            // the mutex, so the exit code stays 0.
            try
            {
                Settings.LocalConfiguration = new Configuration(configurationFileName);
                ConfigureTcpKeepAlive.Configure(Settings.LocalConfiguration.TcpKeepAlive);
            }
            catch (Exception ex)
            {
                RtlAwareMessageBox.Show(
                    ex.Message,
                    Resources.AutoUpdate,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // WaitOne(0) tests the mutex without waiting. The early return happens before the try,
            // so the finally block never tries to release a mutex this process does not own.
            autoUpdateRunningMutex = new Mutex(false, AutoUpdateMutexName);
            if (!autoUpdateRunningMutex.WaitOne(0, false))
            {
                // There was an instance of auto update already running.
                return;
            }

            bool error = false;
            try
            {
                // Runs after the local configuration is loaded, because the copy source is its
                // DeploymentPath, and before the server configuration is fetched.
                EnsureAllRequiredAutoUpdateReferencesAreDownloaded();

                // Optimize and Unoptimize runs reuse the local configuration as the server
                // configuration and skip the server lookup.
                if (Settings.CommandArguments.Optimize || Settings.CommandArguments.Unoptimize)
                {
                    serverConfiguration = Settings.LocalConfiguration;
                }
                else
                {
                    var configFileRetriever = new ServerConfigurationStreamRetriever(
                        Settings.LocalConfiguration.DeploymentPath,
                        configurationFileName);

                    Stream configurationFile;
                    string actualFileName;
                    // Each failing case sets error and returns. The finally block still runs and
                    // exits with code 1.
                    switch (configFileRetriever.GetServerConfigurationStream(out configurationFile, out actualFileName))
                    {
                        case ServerConfigurationStreamRetriever.RetrieveState.RetrievedConfig:
                            try
                            {
                                ServerConfiguration = new Configuration(configurationFile, actualFileName);
                            }
                            catch (Exception ex)
                            {
                                RtlAwareMessageBox.Show(
                                    ex.Message,
                                    Resources.AutoUpdate,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                error = true;
                                return;
                            }
                            break;

                        case ServerConfigurationStreamRetriever.RetrieveState.ServerConfigDoesNotExist:
                            RtlAwareMessageBox.Show(
                                String.Format(CultureInfo.CurrentCulture, Resources.ServerConfigFileMissing, actualFileName),
                                Resources.AutoUpdate,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            error = true;
                            return;

                        case ServerConfigurationStreamRetriever.RetrieveState.UserCanceled:
                            error = true;
                            return;
                        default:
                            throw new InvalidProgramException("Unknown RetrieveState.");
                    }
                }

                if (!error)
                {
                    TraceProvider.SetupTraceProvider(Settings.CommandArguments.LogFileName);

                    ProtectedFileDeterminer protectedFileDeterminer = new ProtectedFileDeterminer(
                        ServerConfiguration.Version,
                        Settings.CommandArguments.IsRunningInInstallDirectory);

                    AutoUpdateAction rootAction = new AutoUpdateAction(
                        Settings,
                        protectedFileDeterminer,
                        InvokeOnUIThread);

                    // The form receives a function that reads rootAction.Progress, not a fixed
                    // value.
                    progressForm = new ProgressForm(
                        Settings.LocalConfiguration.ImagePath,
                        () => rootAction.Progress);

                    progressForm.Show();

                    rootAction.Complete +=
                        delegate
                            {
                                // CAUTION: this delegate is called from a separate thread
                                // close the form, passing the exception
                                progressForm.Close(rootAction.FailureException);
                            };

                    ThreadPool.QueueUserWorkItem(rootAction.Run);

                    // Blocks this thread in the form's message loop until the form closes. The
                    // Complete handler closes it when the action finishes.
                    Application.Run(progressForm);

                    // no need to call _progressForm.InvokeRequired - we are back in the main thread now
                    error = rootAction.FailureException != null;
                }
            }
            finally
            {
                // Cleared before the release, so ReleaseAutoUpdateMutex releases directly on this
                // thread instead of invoking through a form that is already closed.
                progressForm = null;
                ReleaseAutoUpdateMutex();

                // An exception escaping the try leaves error false, so it propagates out of Main
                // rather than producing exit code 1.
                if (error)
                    Environment.Exit(1);
            }
        }

        /// <summary>
        /// Mutex.ReleaseMutex must run on the thread that acquired the mutex, which is the main
        /// thread that also runs the form. Calls from other threads are therefore marshalled
        /// through the form while it exists. Setting the field to null makes repeated calls do
        /// nothing.
        /// </summary>
        public static void ReleaseAutoUpdateMutex()
        {
            if (autoUpdateRunningMutex != null)
            {
                // If we're in the progress form and the mutex hasn't been closed then release the mutex.
                // This should only fail if the application is quit before completion.  In this case,
                // run the method in the UI.
                if (progressForm != null && progressForm.InvokeRequired)
                {
                    progressForm.Invoke(new MethodInvoker(ReleaseAutoUpdateMutex));
                    return;
                }
                autoUpdateRunningMutex.ReleaseMutex();
                autoUpdateRunningMutex = null;
            }
        }

        internal static void TellUserUnableToOptimize()
        {
            RtlAwareMessageBox.Show(
                Resources.UnableToOptimize,
                Resources.AutoUpdate,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Expands %USERNAME%, %USERDOMAIN%, %APPDATA%, %HOMEPATH% and %ALLUSERSPROFILE% in any
        /// letter case, leaving other %...% text untouched. An unset or empty variable is replaced
        /// by its own name. For example, "D:\%HOMEPATH%\cache" with HOMEPATH "\home" becomes
        /// "D:\home\cache", with the leading separator dropped to avoid a doubled one. With
        /// HOMEPATH unset it becomes "D:\HOMEPATH\cache".
        /// </summary>
        private static string checkPathForTokens(string path)
        {
            if (tokens.Count == 0)
            {
                string[] tokensToTest = {
                                            "USERNAME", "USERDOMAIN", "APPDATA", "HOMEPATH", "ALLUSERSPROFILE"
                                        };
                tokens.AddRange(tokensToTest);
            }

            foreach (string token in tokens)
            {
                string tokenChecker = "%" + token + "%";

                // Only the search uses the upper-cased copy, which makes the match
                // case-insensitive. The text actually cut out is taken from the original path with
                // Substring.
                int tokenStart = path.ToUpper().IndexOf(tokenChecker);

                string tokenReplacement = Environment.GetEnvironmentVariable(token);
                if (String.IsNullOrEmpty(tokenReplacement))
                {
                    tokenReplacement = token;
                }

                while (tokenStart > -1)
                {
                    string stringToStrip = path.Substring(tokenStart, tokenChecker.Length);
                    string stringToInsert = tokenReplacement;
                    if (tokenStart > 0)
                    {
                        if (path[tokenStart - 1] == Path.DirectorySeparatorChar
                            || path[tokenStart - 1] == Path.AltDirectorySeparatorChar)
                        {
                            if (stringToInsert[0] == Path.DirectorySeparatorChar
                                || stringToInsert[0] == Path.AltDirectorySeparatorChar)
                            {
                                stringToInsert = stringToInsert.Substring(1);
                            }
                        }
                    }

                    // Replace swaps every occurrence with this exact spelling at once. The search
                    // then repeats, so copies with different letter case are handled on later
                    // passes.
                    path = path.Replace(stringToStrip, stringToInsert);

                    tokenStart = path.ToUpper().IndexOf(tokenChecker);
                }
            }
            return path;
        }

        /// <summary>
        /// A null, empty or whitespace-only argument falls back to config\default.sysconfig, a
        /// relative path.
        /// </summary>
        internal static string DetermineConfigurationFileName(AutoUpdateCommandArguments commandArguments)
        {
            string configurationFileName = commandArguments.ConfigurationFileName;
            if (String.IsNullOrWhiteSpace(configurationFileName))
            {
                configurationFileName = DefaultConfigurationFileName;
            }
            return configurationFileName;
        }

        /// <summary>
        /// StreamHelperBase.CopyFile is the copy routine. The running folder is the target and the
        /// local configuration's DeploymentPath is the source, so LocalConfiguration must already
        /// be loaded.
        /// </summary>
        private static void EnsureAllRequiredAutoUpdateReferencesAreDownloaded()
        {
            var assemblyDownloader = new RequiredAssemblyDownloader(StreamHelperBase.CopyFile);
            assemblyDownloader.Download(Settings.RunningPath, Settings.LocalConfiguration.DeploymentPath);
        }

        private static string GetPathFromAssembly(Assembly assembly)
        {
            string path;
            if (AppDomain.CurrentDomain.ShadowCopyFiles)
            {
                // When ShadowCopyFiles is true, CLR stores assemblies in a cache, which is inside
                // the directory: %ApplicationData%\Microsoft\CLR\1.0\CachedAssemblies. The directory
                // where assemblies came from is embedded into the codebase of the assembly, where URI
                // syntax is used to specify the URI.
                Uri uri = new Uri(assembly.CodeBase);
                path = Path.GetDirectoryName(uri.LocalPath);
            }
            else
                path = Path.GetDirectoryName(assembly.Location);

            return Path.GetFullPath(path);
        }

        private static string GetSessionSpecificDirectoryName()
        {
            string directoryName;

            Uri appServerUri;
            if (Uri.TryCreate(ServerConfiguration.AppServerUrl, UriKind.Absolute, out appServerUri))
            {
                directoryName = appServerUri.Host + "-" + appServerUri.Port.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                directoryName = ServerConfiguration.ProductId;
            }

            var invalidPathChars = System.IO.Path.GetInvalidPathChars();

            foreach (char c in invalidPathChars)
            {
                // trim off invalid chars
                directoryName = directoryName.Replace(c, '-');
            }

            return directoryName;
        }

        /// <summary>
        /// Handed to AutoUpdateAction as its way to run code on the UI thread. Control.Invoke
        /// blocks the worker until the action has run there. It needs progressForm to be set, which
        /// Main does before queuing the action.
        /// </summary>
        private static void InvokeOnUIThread(Action action)
        {
            if (progressForm.InvokeRequired)
            {
                progressForm.Invoke(action);
                return;
            }

            action.Invoke();
        }
    }
}
