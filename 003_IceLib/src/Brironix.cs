using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Ice.Lib.Deployment;
using Ice.Lib.Utilities;

namespace Ice.Lib
{
   /// <summary>
   /// Start of the client. Reads and checks the local configuration, hands an install that is older
   /// than the deployment server to AutoUpdate, and otherwise sets up auto deployment and starts the
   /// menu that the command line asks for.
   /// </summary>
   public static class Brironix
   {
      private const string ConfigFolder = "config";
      private const string DefaultConfigurationFileName = "default.sysconfig";
      private const string AutoUpdateFileName = "AutoUpdate.exe";
      private const string LaunchMethodName = "ShowDialog";

      private static Configuration serverConfiguration;

      /// <summary>
      /// Gets the folder the client is installed in, the folder of this program.
      /// </summary>
      public static string InstallPathDirectory
      {
         get { return Path.GetDirectoryName(Path.GetFullPath(typeof(Brironix).Assembly.Location)); }
      }

      /// <summary>
      /// Gets or sets the copy of the configuration that the deployment server holds.
      /// </summary>
      public static Configuration ServerConfiguration
      {
         get { return serverConfiguration; }
         set { serverConfiguration = value; }
      }

      [STAThread]
      public static void Main(string[] args)
      {
         CommandArguments commandArguments = new CommandArguments(args);
         CommandArguments.Current = commandArguments;

         if (commandArguments.FindArgument("?") != null)
         {
            RtlAwareMessageBox.Show(Properties.Resources.BrironixClientUsage + Environment.NewLine + Environment.NewLine + Properties.Resources.BrironixClientOptions,
               Properties.Resources.LaunchInfo, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
         }

         try
         {
            // Relative paths, such as the config folder and the auto deploy folder, resolve against the install folder.
            Directory.SetCurrentDirectory(InstallPathDirectory);

            Configuration configuration = new Configuration(DetermineConfigurationFileName(commandArguments));
            if (!new ConfigurationVerifier(ShowError).Verify(configuration))
            {
               return;
            }

            ConfigureTcpKeepAlive.Configure(configuration.TcpKeepAlive);

            bool updateNeeded;
            if (!TryDetermineIfUpdateIsNeeded(commandArguments, configuration, out updateNeeded))
            {
               return;
            }

            if (updateNeeded)
            {
               StartAutoUpdate(commandArguments, configuration);
               return;
            }

            SetUpAutoDeployment(ref configuration);
            LaunchMenu(commandArguments, configuration);
         }
         catch (Exception ex)
         {
            ShowError(ex.Message);
         }
      }

      /// <summary>
      /// Builds the retriever used to load assemblies before any session exists: the auto deploy
      /// retrievers first, then the install folder.
      /// </summary>
      public static IAssemblyRetriever BuildSessionlessAssemblyRetriever(IAssemblyRetriever autoDeployAssemblyRetriever)
      {
         var retrievers = new System.Collections.Generic.List<IAssemblyRetriever>();
         if (autoDeployAssemblyRetriever != null)
         {
            retrievers.Add(autoDeployAssemblyRetriever);
         }

         retrievers.Add(new LocalDirectoryAssemblyRetriever(InstallPathDirectory));
         return CompositeAssemblyRetriever.BuildSimpleOrCompositeAssemblyRetriever(retrievers);
      }

      /// <summary>
      /// A configuration name without a folder is looked for in the config folder of the install;
      /// without a name, default.sysconfig is used.
      /// </summary>
      internal static string DetermineConfigurationFileName(CommandArguments commandArguments)
      {
         string configurationFileName = commandArguments.ConfigurationFileName;
         if (string.IsNullOrWhiteSpace(configurationFileName))
         {
            configurationFileName = DefaultConfigurationFileName;
         }

         if (Path.GetDirectoryName(configurationFileName).Length == 0)
         {
            configurationFileName = Path.Combine(ConfigFolder, configurationFileName);
         }

         return configurationFileName;
      }

      /// <summary>
      /// Reads the server's copy of the configuration and compares the versions, unless the check is
      /// skipped (as after an update). Returns false when the server's copy cannot be read.
      /// </summary>
      internal static bool TryDetermineIfUpdateIsNeeded(CommandArguments commandArguments, Configuration configuration, out bool updateNeeded)
      {
         updateNeeded = commandArguments.ForceUpdate;
         if (commandArguments.SkipCheck && !updateNeeded)
         {
            return true;
         }

         Uri serverConfigurationUri = StreamHelperBase.BuildUri(configuration.DeploymentPath,
            "Client/" + ConfigFolder + "/" + Path.GetFileName(configuration.FileName));
         StreamHelperBase streamHelper = StreamHelperFactory.Create(serverConfigurationUri);
         Stream serverStream;
         try
         {
            serverStream = streamHelper.OpenReadOnlyStream(10000, true);
         }
         catch (Exception e)
         {
            if (!streamHelper.IsFileNotFoundException(e))
            {
               throw;
            }

            ShowError(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ServerConfigFileNotFound, serverConfigurationUri.LocalPath));
            return false;
         }

         if (serverStream == null)
         {
            // the user canceled
            return false;
         }

         using (serverStream)
         {
            ServerConfiguration = new Configuration(serverStream, serverConfigurationUri.LocalPath);
         }

         updateNeeded = updateNeeded || !Configuration.VersionsAreTheSame(configuration, ServerConfiguration);
         return true;
      }

      /// <summary>
      /// Copies AutoUpdate and the libraries it runs on from the deployment server into a temporary
      /// folder, so that it can replace the files of the install folder. Returns null when a
      /// component is missing (the message is shown).
      /// </summary>
      internal static DirectoryInfo StageAutoUpdate(Configuration configuration)
      {
         return new DownloadAutoUpdateComponents(TryCopyStream, ShowError).Download(configuration.DeploymentPath);
      }

      /// <summary>
      /// AutoUpdate runs outside the install folder, updates it, and starts this program again with
      /// the same arguments, skipping the version check. RunOnSuccess takes the rest of the command
      /// line, so it comes last.
      /// </summary>
      internal static string BuildAutoUpdateArguments(CommandArguments commandArguments, Configuration configuration)
      {
         StringBuilder arguments = new StringBuilder();
         AppendArgument(arguments, "InstallPath=" + InstallPathDirectory);
         AppendArgument(arguments, "DeployUri=" + configuration.DeploymentPath);

         if (!string.IsNullOrEmpty(commandArguments.LaunchTypeText))
         {
            AppendArgument(arguments, "LaunchType=" + commandArguments.LaunchTypeText.TrimStart('/', '-'));
         }

         if (!string.IsNullOrEmpty(commandArguments.ConfigurationFileName))
         {
            AppendArgument(arguments, commandArguments.ConfigurationFileName);
         }

         commandArguments.ForceUpdate = false;
         commandArguments.SkipCheck = true;
         arguments.Append(" RunOnSuccess=").Append(commandArguments.RebuildCommandLine());
         return arguments.ToString();
      }

      /// <summary>
      /// Sets up the auto deploy retrievers (pulling a newer configuration once), publishes them and
      /// deploys the files of the core manifest.
      /// </summary>
      internal static void SetUpAutoDeployment(ref Configuration configuration)
      {
         ConfigureForAutoDeployment autoDeployment = new ConfigureForAutoDeployment();
         autoDeployment.SetUpAssemblyRetrieversAndPossiblyGetNewConfiguration(ref configuration);

         WellKnownAssemblyRetrievers.AutoDeployAssemblyRetriever = autoDeployment.AutoDeployAssemblyRetriever;
         WellKnownAssemblyRetrievers.SessionlessAssemblyRetriever = autoDeployment.SessionlessAssemblyRetriever;

         ConfigureForAutoDeployment.EnsureAutoDeployCoreManifestFilesHaveBeenDeployed(autoDeployment.AutoDeployAssemblyRetriever);
      }

      /// <summary>
      /// Loads the menu assembly through the retrievers and starts its launch class.
      /// </summary>
      internal static void LaunchMenu(CommandArguments commandArguments, Configuration configuration)
      {
         string assemblyFileName;
         string launchClassName;
         LaunchMenuDeterminer.DetermineMenuToLaunch(commandArguments.LaunchType, configuration.IsShortcutFile,
            out assemblyFileName, out launchClassName);

         Assembly menuAssembly = WellKnownAssemblyRetrievers.SessionlessAssemblyRetriever.RetrieveAssembly(assemblyFileName);
         if (menuAssembly == null)
         {
            ShowError(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ApplicationCannotBeStarted, assemblyFileName));
            return;
         }

         object launch = Activator.CreateInstance(menuAssembly.GetType(launchClassName, true));
         try
         {
            launch.GetType().GetMethod(LaunchMethodName, Type.EmptyTypes).Invoke(launch, null);
         }
         catch (TargetInvocationException e) when (e.InnerException != null)
         {
            // the menu's own failure is what the user is told, not the reflection wrapper
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
         }
      }

      private static void StartAutoUpdate(CommandArguments commandArguments, Configuration configuration)
      {
         bool adminAccessNeeded = AutoUpdateVerifier.IsAdminAccessNeeded();

         DirectoryInfo autoUpdateDirectory = StageAutoUpdate(configuration);
         if (autoUpdateDirectory == null)
         {
            return;
         }

         ProcessStartInfo startInfo = new ProcessStartInfo(
            Path.Combine(autoUpdateDirectory.FullName, AutoUpdateFileName),
            BuildAutoUpdateArguments(commandArguments, configuration));
         if (adminAccessNeeded)
         {
            startInfo.Verb = "runas";
         }

         Process.Start(startInfo);
      }

      private static bool TryCopyStream(Uri fromUri, string toFileName, out Exception exception)
      {
         exception = null;
         StreamHelperBase streamHelper = StreamHelperFactory.Create(fromUri);
         try
         {
            streamHelper.CopyFile(toFileName);
            return true;
         }
         catch (Exception e)
         {
            // a missing file is told by the caller's message alone
            if (!streamHelper.IsFileNotFoundException(e))
            {
               exception = e;
            }

            return false;
         }
      }

      private static void AppendArgument(StringBuilder arguments, string argument)
      {
         if (arguments.Length > 0)
         {
            arguments.Append(' ');
         }

         if (argument.Contains(" "))
         {
            arguments.Append('"').Append(argument).Append('"');
         }
         else
         {
            arguments.Append(argument);
         }
      }

      private static void ShowError(string message)
      {
         RtlAwareMessageBox.Show(message, Properties.Resources.LaunchError, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
   }
}
