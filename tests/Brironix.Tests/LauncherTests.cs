/*
 * Checks the launcher's start-up path against a throwaway deployment site created and disposed per
 * test. Each test writes a local configuration and, where the server copy matters, a server
 * configuration, then builds a Configuration from the file name the launcher derives from the
 * arguments. That order matters because the Configuration reads a file that must already exist.
 * The tests then check the update decision, the staging of AutoUpdate's files, the arguments
 * handed to AutoUpdate, auto-deployment, the choice of menu, and how a server configuration is
 * merged into the local one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Ice.Lib;
using Ice.Lib.Deployment;
using Xunit;
using Launcher = Ice.Lib.Brironix;

namespace Brironix.Tests
{
   public class LauncherTests
   {
      /// <summary>
      /// The files the staging test expects copied out of the client folder; each file's content is
      /// its own name, so a wrong copy shows up as a content mismatch.
      /// </summary>
      private static readonly string[] AutoUpdateComponents =
         { "AutoUpdate.exe", "ICSharpCode.SharpZipLib.dll", "Ice.Lib.Deployment.dll", "Brironix.ServiceModel.dll" };

      [Fact]
      public void OutOfDateInstallIsDetectedAndAutoUpdateIsStaged()
      {
         using (var site = new DeploymentSite())
         {
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0"));
            site.WriteServerConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.200.0"));
            foreach (string component in AutoUpdateComponents)
            {
               File.WriteAllText(Path.Combine(site.Client, component), component);
            }

            var arguments = new CommandArguments("-Config=test.sysconfig", "-CLASSIC");
            var configuration = new Configuration(Launcher.DetermineConfigurationFileName(arguments));

            // The method's return value only says the check could be made; the decision itself
            // comes back in updateNeeded.
            Assert.True(Launcher.TryDetermineIfUpdateIsNeeded(arguments, configuration, out bool updateNeeded));
            Assert.True(updateNeeded);
            // After the check, the launcher's static ServerConfiguration is expected to hold the
            // server copy that was read.
            Assert.Equal("10.2.200.0", Launcher.ServerConfiguration.Version);

            DirectoryInfo staged = Launcher.StageAutoUpdate(configuration);
            try
            {
               foreach (string component in AutoUpdateComponents)
               {
                  Assert.Equal(component, File.ReadAllText(Path.Combine(staged.FullName, component)));
               }
            }
            finally
            {
               // The staged folder is deleted even when an assertion fails, so it does not linger
               // between runs.
               staged.Delete(true);
            }

            string autoUpdateArguments = Launcher.BuildAutoUpdateArguments(arguments, configuration);
            // The expected start is the install path, the deploy address, the launch type taken
            // from -CLASSIC, then the configuration name without its -Config= prefix.
            Assert.StartsWith("InstallPath=" + Launcher.InstallPathDirectory + " DeployUri=" + site.Deploy + " LaunchType=CLASSIC test.sysconfig", autoUpdateArguments);
            // The original arguments are passed on unchanged for the relaunch, with /SKI added at
            // the end.
            Assert.EndsWith(" RunOnSuccess=-Config=test.sysconfig -CLASSIC /SKI", autoUpdateArguments);
         }
      }

      [Fact]
      public void SameKeyVersionNeedsNoUpdate()
      {
         using (var site = new DeploymentSite())
         {
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.0100.0"));
            site.WriteServerConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0"));
            var arguments = new CommandArguments("-Config=test.sysconfig");

            Assert.True(Launcher.TryDetermineIfUpdateIsNeeded(arguments, new Configuration(Launcher.DetermineConfigurationFileName(arguments)), out bool updateNeeded));
            Assert.False(updateNeeded);
         }
      }

      [Fact]
      public void ForcedUpdateIgnoresEqualVersions()
      {
         using (var site = new DeploymentSite())
         {
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0"));
            site.WriteServerConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0"));
            // The configuration is named without -Config=, and /UPD forces an update even though
            // both versions are equal.
            var arguments = new CommandArguments("test.sysconfig", "/UPD");

            Assert.True(Launcher.TryDetermineIfUpdateIsNeeded(arguments, new Configuration(Launcher.DetermineConfigurationFileName(arguments)), out bool updateNeeded));
            Assert.True(updateNeeded);
            // The forcing switch is expected to be dropped from what AutoUpdate receives, so the
            // relaunched program is not forced to update again.
            Assert.DoesNotContain("/UPD", Launcher.BuildAutoUpdateArguments(arguments, new Configuration(Launcher.DetermineConfigurationFileName(arguments))));
         }
      }

      [Fact]
      public void SkippedCheckDoesNotReadTheServer()
      {
         using (var site = new DeploymentSite())
         {
            // the server has no copy of the configuration: only a skipped check gets past this
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0"));
            // With the lower-case -ski switch, the check must succeed with no update, because no
            // server copy was written for it to read.
            var arguments = new CommandArguments("-Config=test.sysconfig", "-ski");

            Assert.True(Launcher.TryDetermineIfUpdateIsNeeded(arguments, new Configuration(Launcher.DetermineConfigurationFileName(arguments)), out bool updateNeeded));
            Assert.False(updateNeeded);
         }
      }

      [Fact]
      public void AutoDeploymentDeploysTheCoreManifestAndRetrievesAssembliesOnDemand()
      {
         using (var site = new DeploymentSite())
         {
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0"));
            // The core manifest lists only CORE.TXT, so only that file is expected in the install
            // folder after set-up.
            File.WriteAllText(Path.Combine(site.Client, "AutoDeployCoreManifest.xml"),
               "<AutoDeployManifest CoreManifestDeployed=\"true\"><File Name=\"CORE.TXT\" /></AutoDeployManifest>");
            File.WriteAllText(Path.Combine(site.Client, "CORE.TXT"), "core");
            // OnDemand.dll is not in the manifest, so it stays absent until the assembly retriever
            // asks for it.
            site.EmitLaunchAssembly("OnDemand.dll", "OnDemand.Launch");
            var configuration = new Configuration(Launcher.DetermineConfigurationFileName(new CommandArguments("test.sysconfig")));

            Launcher.SetUpAutoDeployment(ref configuration);

            Assert.Equal("core", File.ReadAllText(Path.Combine(site.Install, "CORE.TXT")));
            Assert.False(File.Exists(Path.Combine(site.Install, "OnDemand.dll")));

            Assembly onDemand = WellKnownAssemblyRetrievers.SessionlessAssemblyRetriever.RetrieveAssembly("OnDemand.dll");

            Assert.NotNull(onDemand.GetType("OnDemand.Launch"));
            Assert.True(File.Exists(Path.Combine(site.Install, "OnDemand.dll")));
            // Fetching the assembly on demand is expected to record it as Deployed in the install
            // folder's manifest.
            Assert.Equal(AutoDeployAssemblyState.Deployed, new CompositeManifest(site.Install).GetAssemblyState(null, "OnDemand.dll"));

            // An update that changes nothing leaves the recorded states as they were.
            var manifest = new AutoDeployManifest(site.Install);
            // An empty BeginUpdate/EndUpdate pair must not reset the Deployed state recorded by
            // the retrieval.
            manifest.BeginUpdate();
            manifest.EndUpdate();
            Assert.Equal(AutoDeployAssemblyState.Deployed, new CompositeManifest(site.Install).GetAssemblyState(null, "OnDemand.dll"));
         }
      }

      /// <summary>
      /// The third row shows that a Shortcut element in the configuration overrides -SHELL and
      /// starts the classic menu.
      /// </summary>
      [Theory]
      [InlineData("-SHELL", "", "Ice.Lib.UI.App.IceShellLaunch")]
      [InlineData("-CLASSIC", "", "Ice.Lib.UI.App.Launch")]
      [InlineData("-SHELL", "<Shortcut />", "Ice.Lib.UI.App.Launch")]
      public void MenuIsChosenByLaunchTypeAndStarted(string launchArgument, string shortcut, string expectedLaunchClass)
      {
         using (var site = new DeploymentSite())
         {
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0", extra: shortcut));
            site.EmitLaunchAssembly("IceShell.dll", "Ice.Lib.UI.App.IceShellLaunch");
            site.EmitLaunchAssembly("Ice.Menu.Main.dll", "Ice.Lib.UI.App.Launch");
            var arguments = new CommandArguments("-Config=test.sysconfig", launchArgument);
            var configuration = new Configuration(Launcher.DetermineConfigurationFileName(arguments));
            Launcher.SetUpAutoDeployment(ref configuration);
            // Clears the marker the launched class sets, so the assertion sees only this launch
            // and not one from an earlier row.
            AppDomain.CurrentDomain.SetData(DeploymentSite.LaunchedKey, null);

            Launcher.LaunchMenu(arguments, configuration);

            Assert.Equal(expectedLaunchClass, AppDomain.CurrentDomain.GetData(DeploymentSite.LaunchedKey));
         }
      }

      [Fact]
      public void NewServerConfigurationIsPulledOnceKeepingUserSettings()
      {
         using (var site = new DeploymentSite())
         {
            site.WriteLocalConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0", appServerUrl: "net.tcp://127.0.0.1/Old",
               extra: "<userSettings><SessionManagerUri value=\"local\" /><LaunchType value=\"Shell\" options=\"Shell|MainMenu\" /></userSettings>"));
            site.WriteServerConfig(DeploymentSite.ConfigXml(site.Deploy, "10.2.100.0", appServerUrl: "net.tcp://127.0.0.1/New",
               extra: "<userSettings><SessionManagerUri value=\"server\" /></userSettings>"));
            string configFileName = Path.Combine("config", "test.sysconfig");
            // AutoUpdate records the configuration it deployed
            var manifests = new CompositeManifest(site.Install);
            manifests.BeginUpdate();
            // Marks the configuration as newly deployed by AutoUpdate, which is what lets set-up
            // pull the server copy.
            manifests.SetFileState(null, configFileName, AutoDeployFileState.New);
            manifests.EndUpdate();
            var configuration = new Configuration(configFileName);

            Launcher.SetUpAutoDeployment(ref configuration);

            // Connection settings come from the server copy.
            Assert.Equal("net.tcp://127.0.0.1/New", configuration.AppServerUrl);
            // The user's own SessionManagerUri ("local") survives, while the server's value
            // ("server") does not.
            Assert.Equal("local", configuration.SessionManagerUri);
            var saved = new XmlDocument();
            saved.Load(configFileName);
            XmlElement launchType = (XmlElement)saved.SelectSingleNode("//userSettings/LaunchType");
            Assert.Equal("", launchType.GetAttribute("value"));
            // KineticHome is appended to the options during the merge.
            Assert.Equal("Shell|MainMenu|KineticHome", launchType.GetAttribute("options"));
            // After the pull, the file is recorded as Deleted, so a later start does not pull the
            // server copy again.
            Assert.Equal(AutoDeployFileState.Deleted, new CompositeManifest(site.Install).GetFileState(null, configFileName));
         }
      }

      [Fact]
      public void ActiveHomeLaunchTypeBecomesKineticHome()
      {
         var local = new XmlDocument();
         local.LoadXml("<configuration><userSettings><LaunchType value=\"ActiveHome\" options=\"Shell|MainMenu|ActiveHome\" /></userSettings></configuration>");
         // The server copy has no userSettings, so the LaunchType that comes out can only have
         // been produced from the local one.
         var server = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<configuration><appSettings /></configuration>"));

         XmlDocument updated = ConfigurationUpdater.UpdateLocalConfigurationXml(local, server, "test.sysconfig");

         XmlElement launchType = (XmlElement)updated.SelectSingleNode("//userSettings/LaunchType");
         // ActiveHome is replaced by KineticHome in both the value and the options list.
         Assert.Equal("KineticHome", launchType.GetAttribute("value"));
         Assert.Equal("Shell|MainMenu|KineticHome", launchType.GetAttribute("options"));
      }
   }
}
