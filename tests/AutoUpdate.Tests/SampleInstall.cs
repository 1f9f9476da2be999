/*
 * Under a unique temp Root this builds a deploy tree, which is the server's Client folder with
 * config, Help and seven files whose content is "server " plus their name, together with a
 * Custom/Client/Cust1 customization, and a client tree with an older config and leftover files to
 * clear. Prepare mirrors Program.Main by resetting Program's statics, the working directory and
 * the configurations, then builds the root action. Run executes it on a pool thread. Both
 * Program's statics and the current directory are process-wide, so the assembly attribute turns
 * off parallel tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ice.Lib;
using Ice.Lib.Actions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoUpdate.Tests
{
    /// <summary>
    /// A deployment folder and a client folder built in a temp folder, and AutoUpdate's statics
    /// set up the way Program.Main sets them.
    /// </summary>
    internal sealed class SampleInstall : IDisposable
    {
        /// <summary>
        /// {0} takes the deployment type through string.Format.
        /// </summary>
        public const string Customization = "<customization name=\"Cust1\" version=\"7\" directoryName=\"Cust1\" deploymentType=\"{0}\" />";

        /// <summary>
        /// Captured at construction, before Prepare changes the working directory, so that Dispose
        /// can restore it.
        /// </summary>
        private readonly string oldCurrentDirectory = Environment.CurrentDirectory;

        /// <summary>
        /// By default the local version 1.0 differs from the server's 2.0, so the core update runs
        /// unless a test matches the versions.
        /// </summary>
        public SampleInstall(string deploymentType, string clearClientDir = "Never", string customizations = "", string localVersion = "1.0", string serverVersion = "2.0")
        {
            Root = Path.Combine(Path.GetTempPath(), "au-" + Guid.NewGuid().ToString("N"));
            Deploy = Path.Combine(Root, "deploy");
            Client = Path.Combine(Root, "client");
            string serverClient = Path.Combine(Deploy, "Client");
            Directory.CreateDirectory(Path.Combine(serverClient, "config"));
            Directory.CreateDirectory(Path.Combine(serverClient, "Help"));
            Directory.CreateDirectory(Path.Combine(Deploy, "Custom", "Client", "Cust1"));
            Directory.CreateDirectory(Path.Combine(Client, "config"));
            Directory.CreateDirectory(Path.Combine(Client, "OldStuff"));

            // Each file's content names it, so a test can tell a copied server file from a local
            // one.
            foreach (string name in new[] { "App.Core.dll", "Brironix.exe", "Brironix.exe.config", "Ice.Lib.AppSettingsHandler.dll", "Ice.Lib.Deployment.dll", "Brironix.ServiceModel.dll", "ICSharpCode.SharpZipLib.dll" })
            {
                File.WriteAllText(Path.Combine(serverClient, name), "server " + name);
            }
            File.WriteAllText(Path.Combine(serverClient, "Help", "index.txt"), "help");
            File.WriteAllText(Path.Combine(Deploy, "Custom", "Client", "Cust1", "Cust1.txt"), "custom");
            // The server config carries the customizations and LaunchType Shell, while the local
            // config below has none and MainMenu, so tests can see which values the merge keeps.
            File.WriteAllText(Path.Combine(serverClient, "config", "test.sysconfig"), Sysconfig(serverVersion, deploymentType, Deploy, clearClientDir, customizations, "Shell"));
            File.WriteAllText(Path.Combine(Client, "config", "test.sysconfig"), Sysconfig(localVersion, deploymentType, Deploy, clearClientDir, "", "MainMenu"));
            File.WriteAllText(Path.Combine(Client, "old.txt"), "old");
            File.WriteAllText(Path.Combine(Client, "OldStuff", "old.txt"), "old");
        }

        public string Client { get; }

        public string Deploy { get; }

        public string Root { get; }

        /// <summary>
        /// Collects the UI callbacks the action hands out, so that no dialog is shown.
        /// </summary>
        public List<Action> UICalls { get; } = new List<Action>();

        /// <summary>
        /// The XML is built by concatenation without escaping, so none of the values can contain
        /// quotes or markup characters. deploymentSettings is inserted as raw XML inside the
        /// deploymentSettings element.
        /// </summary>
        public static string Sysconfig(string version, string deploymentType, string deploymentServer, string clearClientDir, string customizations, string launchType, string deploymentSettings = "")
        {
            return "<configuration><appSettings><AppServerURL value=\"net.tcp://127.0.0.1/Server\" /><Version value=\"" + version + "\" /></appSettings>"
                + "<deploymentSettings><deploymentType value=\"" + deploymentType + "\" /><deploymentServer uri=\"" + deploymentServer + "\" />"
                + "<deploymentPackage value=\"Client.zip\" /><clearClientDir value=\"" + clearClientDir + "\" />" + deploymentSettings + "</deploymentSettings>"
                + "<userSettings><LaunchType value=\"" + launchType + "\" options=\"Shell|MainMenu\" /></userSettings>"
                + "<customizations>" + customizations + "</customizations></configuration>";
        }

        public string ClientFile(params string[] parts)
        {
            return Path.Combine(Client, Path.Combine(parts));
        }

        /// <summary>
        /// Sets AutoUpdate up as Main does for the given command line and builds the root action.
        /// </summary>
        public AutoUpdateAction Prepare(params string[] args)
        {
            // Relative paths such as config/test.sysconfig resolve against the client folder, as
            // they do when the updater runs from there.
            Environment.CurrentDirectory = Client;
            // Clears the private static optimizer field through reflection, so that no optimizer
            // state carries over from an earlier test.
            typeof(Program).GetField("optimizer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Program.SettingsPath = null;
            Program.Settings = new ProgramSettings();
            Program.Settings.CommandArguments = new AutoUpdateCommandArguments(args, string.Join(" ", args));
            Program.Settings.RunningPath = Client;
            Program.WorkingPath = Client;
            // A DeployUri rewrites the local configuration before it is read below, so
            // LocalConfiguration already names the new server.
            if (!string.IsNullOrEmpty(Program.Settings.CommandArguments.DeploymentUri))
            {
                UpdateConfigurationsAction.UpdateLocalDeploymentServerSettings(Program.Settings.CommandArguments.DeploymentUri);
            }
            string configurationFileName = Program.DetermineConfigurationFileName(Program.Settings.CommandArguments);
            Program.Settings.LocalConfiguration = new Configuration(configurationFileName);
            // Optimize and Unoptimize fetch nothing and use the local configuration as the
            // server's.
            if (Program.Settings.CommandArguments.Optimize || Program.Settings.CommandArguments.Unoptimize)
            {
                Program.ServerConfiguration = Program.Settings.LocalConfiguration;
            }
            else
            {
                var retriever = new ServerConfigurationStreamRetriever(Program.Settings.LocalConfiguration.DeploymentPath, configurationFileName);
                // Fails the test here if the server configuration cannot be retrieved, before any
                // action is built.
                Assert.Equal(ServerConfigurationStreamRetriever.RetrieveState.RetrievedConfig, retriever.GetServerConfigurationStream(out Stream stream, out string actualFileName));
                using (stream)
                {
                    Program.ServerConfiguration = new Configuration(stream, actualFileName);
                }
            }
            // The protected-file rules take the server's version, which is the version being
            // installed.
            var protectedFileDeterminer = new ProtectedFileDeterminer(Program.ServerConfiguration.Version, Program.Settings.CommandArguments.IsRunningInInstallDirectory);
            return new AutoUpdateAction(Program.Settings, protectedFileDeterminer, UICalls.Add);
        }

        /// <summary>
        /// Runs an action the way Main does (on a pool thread) and waits for it.
        /// </summary>
        public static Exception Run(ActionBase action)
        {
            // Runs on a pool thread, as Main does, so anything that depends on the calling thread
            // is exercised as it is in production.
            System.Threading.ThreadPool.QueueUserWorkItem(action.Run);
            // Waits up to 30 seconds and fails the test if the action has not signalled by then.
            Assert.True(action.AsyncWaitHandle.WaitOne(30000), "the action did not complete");
            // Null when the action succeeded.
            return action.FailureException;
        }

        public void Dispose()
        {
            // Restores the directory first, so the process no longer points into the tree being
            // deleted.
            Environment.CurrentDirectory = oldCurrentDirectory;
            try
            {
                // An IOException is swallowed, which leaves the temp tree behind when a file in it
                // is still held open.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
