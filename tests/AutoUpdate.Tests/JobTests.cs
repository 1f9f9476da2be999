/*
 * Each job test builds a throwaway install with SampleInstall, prepares an AutoUpdateAction from a
 * command line, runs it on a pool thread and then checks the client folder, the rewritten
 * configuration XML or the exception the action reports. Prepare resets Program's statics and the
 * process working directory, so these tests only work one at a time, which SampleInstall's
 * assembly attribute enforces. Two tests skip the action: one shows the progress window directly
 * and one calls the helper-library downloader directly.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Ice.Lib;
using Ice.Lib.Actions;
using Ice.Lib.Deployment;
using Ice.Lib.Forms;
using Ice.Lib.Utilities;
using Xunit;

namespace AutoUpdate.Tests
{
    /// <summary>
    /// One test per AutoUpdate job, each run through AutoUpdateAction as Program.Main starts it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Loads the whole file and returns the text of the first node the XPath selects. A missing
        /// node makes SelectSingleNode return null, so the call throws and the test fails instead
        /// of comparing against null.
        /// </summary>
        private static string ReadConfig(string path, string xpath)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document.SelectSingleNode(xpath).Value;
        }

        /// <summary>
        /// The local config is at 1.0, the server at 2.0, clearClientDir is Always and there is one
        /// XCopy customization, so the job has to clear the folder, copy the core and the
        /// customization, and then merge the configuration.
        /// </summary>
        [Fact]
        public void UpdateByXCopyClearsClientDeploysCoreAndCustomizationAndUpdatesConfiguration()
        {
            using (var install = new SampleInstall("XCopy", "Always", string.Format(SampleInstall.Customization, "XCopy")))
            {
                AutoUpdateAction action = install.Prepare("test.sysconfig", "InstallPath=" + install.Client);

                // A null result means the action finished without recording a FailureException.
                Assert.Null(SampleInstall.Run(action));

                Assert.False(File.Exists(install.ClientFile("old.txt")));
                Assert.False(Directory.Exists(install.ClientFile("OldStuff")));
                Assert.Equal("server App.Core.dll", File.ReadAllText(install.ClientFile("App.Core.dll")));
                Assert.Equal("help", File.ReadAllText(install.ClientFile("Help", "index.txt")));
                Assert.Equal("custom", File.ReadAllText(install.ClientFile("Cust1.txt")));
                string config = install.ClientFile("config", "test.sysconfig");
                // The server's version replaces the local 1.0 once the core is deployed.
                Assert.Equal("2.0", ReadConfig(config, "//appSettings/Version/@value"));
                // The customization, with the version 7 set in SampleInstall.Customization, is
                // added even though the local config started with an empty customizations list.
                Assert.Equal("7", ReadConfig(config, "//customizations/customization/@version"));
                // The local user settings survive the update.
                Assert.Equal("MainMenu", ReadConfig(config, "//userSettings/LaunchType/@value"));
            }
        }

        /// <summary>
        /// The server gains a default.sysconfig, but the client's other.sysconfig matches no server
        /// file, so the update must leave it as it is.
        /// </summary>
        [Fact]
        public void UpdateLeavesALocalConfigurationTheServerHasNoCopyOf()
        {
            using (var install = new SampleInstall("XCopy"))
            {
                string serverConfig = Path.Combine(install.Deploy, "Client", "config");
                // Copies the server's test.sysconfig under another name, so the server holds a
                // configuration that is not named other.sysconfig.
                File.Copy(Path.Combine(serverConfig, "test.sysconfig"), Path.Combine(serverConfig, "default.sysconfig"));
                string other = install.ClientFile("config", "other.sysconfig");
                File.WriteAllText(other, SampleInstall.Sysconfig("1.0", "XCopy", "/srv/other", "Never", "", "Shell"));
                AutoUpdateAction action = install.Prepare("test.sysconfig", "InstallPath=" + install.Client);

                Assert.Null(SampleInstall.Run(action));

                // The uri it was written with is still there, which shows the file was not
                // rewritten from a server copy.
                Assert.Equal("/srv/other", ReadConfig(other, "//deploymentSettings/deploymentServer/@uri"));
            }
        }

        [Fact]
        public void UpdateByZipExtractsThePackage()
        {
            using (var install = new SampleInstall("Zip"))
            {
                // The archive is built in Root and then moved, because writing it inside the
                // folder being zipped would put the archive into its own source. It is moved to
                // Client.zip, the name that Sysconfig's deploymentPackage setting gives.
                ZipFile.CreateFromDirectory(Path.Combine(install.Deploy, "Client"), Path.Combine(install.Root, "Client.zip"));
                File.Move(Path.Combine(install.Root, "Client.zip"), Path.Combine(install.Deploy, "Client.zip"));
                AutoUpdateAction action = install.Prepare("test.sysconfig", "InstallPath=" + install.Client);

                Assert.Null(SampleInstall.Run(action));

                Assert.Equal("server App.Core.dll", File.ReadAllText(install.ClientFile("App.Core.dll")));
                Assert.Equal("help", File.ReadAllText(install.ClientFile("Help", "index.txt")));
                // clearClientDir defaults to Never, so extracting the package leaves the client's
                // leftover file in place.
                Assert.True(File.Exists(install.ClientFile("old.txt")));
            }
        }

        [Fact]
        public void UpdateByAutoDeploysMinimalFilesAndWritesTheManifests()
        {
            // The core uses Auto while the customization uses Zip, so the test covers both paths
            // in one run.
            using (var install = new SampleInstall("Auto", customizations: string.Format(SampleInstall.Customization, "Zip")))
            {
                string customFolder = Path.Combine(install.Deploy, "Custom", "Client", "Cust1");
                // As in the Zip test, the archive is created outside the folder it packs and then
                // moved into the customization's folder.
                ZipFile.CreateFromDirectory(customFolder, Path.Combine(install.Root, "Cust1.zip"));
                File.Move(Path.Combine(install.Root, "Cust1.zip"), Path.Combine(customFolder, "Cust1.zip"));
                AutoUpdateAction action = install.Prepare("test.sysconfig", "InstallPath=" + install.Client);

                Assert.Null(SampleInstall.Run(action));

                // Only the minimal install files are copied; the rest comes on demand.
                Assert.True(File.Exists(install.ClientFile("Brironix.ServiceModel.dll")));
                // The core assembly is on the server but is not copied, because Auto copies only
                // the minimal set.
                Assert.False(File.Exists(install.ClientFile("App.Core.dll")));
                var core = new AutoDeployManifest(install.Client);
                // The manifest records the copied assembly as deployed and still needing its
                // associated files.
                Assert.Equal(AutoDeployAssemblyState.Deployed | AutoDeployAssemblyState.NeedsAssociatedFiles, core.GetAssemblyState("Brironix.ServiceModel.dll"));
                // Entries in the manifest appear as upper-case paths with forward slashes.
                Assert.Contains("CONFIG/TEST.SYSCONFIG", core.DeployedFiles);
                // Core Auto with a Zip customization: the customization writes its own manifest.
                Assert.Equal("custom", File.ReadAllText(install.ClientFile("Cust1.txt")));
                // Passing a customization name opens that customization's own manifest instead of
                // the core one.
                Assert.Contains("CUST1.TXT", new AutoDeployManifest(install.Client, "Cust1").DeployedFiles);
            }
        }

        /// <summary>
        /// The form polls its callback for progress, so the label text shows up only after the form
        /// has handled its messages.
        /// </summary>
        [Fact]
        public void ProgressWindowShowsTheByteCountWhenTheSizeIsUnknown()
        {
            // Auto deployment hands the window a running byte count with no total (-1).
            using (var form = new ProgressForm(null, () => new ProgressInformation("Copying", 512, -1)))
            {
                form.Show();
                // Polls at most 40 times with 50 ms between tries, about two seconds in all.
                // DoEvents pumps the form's messages so its update can run on this thread.
                for (int i = 0; i < 40 && !form.Controls.OfType<Label>().Any(label => label.Text.Contains("512")); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                // The label has to be visible as well as contain the count.
                Assert.Contains(form.Controls.OfType<Label>(), label => label.Visible && label.Text.Contains("512"));
            }
        }

        /// <summary>
        /// The launcher is an executable shell script, so this test needs a Unix-like system with
        /// sh and chmod.
        /// </summary>
        [Fact]
        public void UpdateRelaunchesTheClientWhenRunInTheInstallFolder()
        {
            using (var install = new SampleInstall("XCopy"))
            {
                // A script stands in for the launcher, recording the arguments it is started with.
                File.Delete(Path.Combine(install.Deploy, "Client", "Brironix.exe"));
                // The server copy was deleted in the line above, so the deploy cannot overwrite
                // this script with the server's file.
                string launcher = install.ClientFile("Brironix.exe");
                string launched = install.ClientFile("launched.txt");
                // The script writes every argument it receives into launched.txt.
                File.WriteAllText(launcher, "#!/bin/sh\necho \"$@\" > '" + launched + "'\n");
                Process.Start("chmod", "+x " + launcher).WaitForExit();
                // The command line has no InstallPath, so the parsed arguments take the action to
                // be running in the install folder, which is the case that relaunches the client.
                AutoUpdateAction action = install.Prepare("test.sysconfig", "LaunchType=Shell");

                Assert.Null(SampleInstall.Run(action));

                // The launcher runs as a separate process, so the test polls up to 100 times at
                // 100 ms, about ten seconds. It waits for a non-empty file because the file can
                // exist before echo has written to it.
                for (int i = 0; i < 100 && !(File.Exists(launched) && new FileInfo(launched).Length > 0); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // The relaunch passes the configuration path relative to the client folder and the
                // launch type from the command line.
                Assert.Equal("-ski -Config=config/test.sysconfig -Shell", File.ReadAllText(launched).Trim());
            }
        }

        [Fact]
        public void OptimizeFailsAtTheWindowsOnlyCacheAndRecordsNothing()
        {
            using (var install = new SampleInstall("XCopy"))
            {
                // Puts a real .NET assembly into the client folder so that the *.dll pattern has
                // something to optimize.
                File.Copy(typeof(JobTests).Assembly.Location, install.ClientFile("Tests.dll"));
                // Rewrites the local config with an NGenFileList of *.dll. Optimize uses the local
                // configuration as the server's, so this setting is the one the job reads.
                File.WriteAllText(install.ClientFile("config", "test.sysconfig"), SampleInstall.Sysconfig("1.0", "XCopy", install.Deploy, "Never", "", "Shell", "<NGenFileList value=\"*.dll\" />"));
                AutoUpdateAction action = install.Prepare("test.sysconfig", "Optimize", "InstallPath=" + install.Client);
                // Set after Prepare, because Prepare nulls the static optimizer field and the
                // optimizer is obtained afresh only afterwards.
                Program.Optimizer.CanOptimize = true;

                Exception failure = SampleInstall.Run(action);

                // NGen.exe has no path under Mono (no system directory): the NGen helper fails
                // and the action reports it.
                Assert.IsType<TypeInitializationException>(failure);
                // The failure happens before any assembly is recorded as optimized.
                Assert.Equal(0, Program.Optimizer.OptimizedAssemblies.Count);
            }
        }

        [Fact]
        public void UnoptimizeFailsAtTheWindowsOnlyCacheAndKeepsTheRecord()
        {
            using (var install = new SampleInstall("XCopy"))
            {
                // Seeds the record with one assembly marked as being in the native cache, which
                // gives the job something to remove.
                File.WriteAllText(install.ClientFile("config", "OptimizedAssemblies.xml"),
                    "<OptimizedAssemblies><Assembly AssemblyName=\"App.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\" FileName=\"" + install.ClientFile("App.Core.dll") + "\" InGac=\"false\" InNativeCache=\"true\" /></OptimizedAssemblies>");
                AutoUpdateAction action = install.Prepare("test.sysconfig", "Unoptimize", "InstallPath=" + install.Client);
                Program.Optimizer.CanOptimize = true;

                Exception failure = SampleInstall.Run(action);

                Assert.IsType<TypeInitializationException>(failure);
                // The failed removal leaves that single entry recorded.
                Assert.Equal(1, Program.Optimizer.OptimizedAssemblies.Count);
            }
        }

        [Fact]
        public void NewClientFolderForcesTheDeployAndTriesTheShortcut()
        {
            // The local and server versions are both 2.0, so the core would normally not be
            // deployed.
            using (var install = new SampleInstall("XCopy", localVersion: "2.0"))
            {
                string newFolder = Path.Combine(install.Root, "newclient");
                AutoUpdateAction action = install.Prepare("test.sysconfig", "InstallPath=" + install.Client, "NewClientFolder=" + newFolder);

                Exception failure = SampleInstall.Run(action);

                // The versions match, yet the core is deployed; the shortcut needs the Windows
                // script host, which is missing here.
                Assert.Equal("server App.Core.dll", File.ReadAllText(install.ClientFile("App.Core.dll")));
                // The deploy still happens, and the failure reported afterwards comes from
                // creating the shortcut.
                Assert.IsType<Win32Exception>(failure);
            }
        }

        [Fact]
        public void DeployUriSwitchesTheDeploymentServer()
        {
            using (var install = new SampleInstall("XCopy", customizations: string.Format(SampleInstall.Customization, "XCopy")))
            {
                // The new server holds a copy whose configuration still names the old server.
                string newServer = Path.Combine(install.Root, "deploy2");
                // Copies every file of the deploy tree to deploy2. Substring keeps the leading
                // separator of each relative path, so the concatenation gives the same layout
                // under the new root.
                foreach (string file in Directory.GetFiles(install.Deploy, "*", SearchOption.AllDirectories))
                {
                    string target = newServer + file.Substring(install.Deploy.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                // Changes the customization's content on the new server only, which shows which
                // server the copy came from.
                File.WriteAllText(Path.Combine(newServer, "Custom", "Client", "Cust1", "Cust1.txt"), "custom2");
                AutoUpdateAction action = install.Prepare("test.sysconfig", "InstallPath=" + install.Client, "DeployUri=" + newServer);

                Assert.Null(SampleInstall.Run(action));

                // Customizations come from the new server, and the local configuration keeps it.
                Assert.Equal("custom2", File.ReadAllText(install.ClientFile("Cust1.txt")));
                // The local configuration now names the new server, although the copied server
                // config still names the old one.
                Assert.Equal(newServer, ReadConfig(install.ClientFile("config", "test.sysconfig"), "//deploymentSettings/deploymentServer/@uri"));
            }
        }

        [Fact]
        public void HelperLibrariesAreDownloadedOnlyWhenMissing()
        {
            using (var install = new SampleInstall("XCopy"))
            {
                // A helper library that already exists in the client folder has to be left
                // untouched.
                File.WriteAllText(install.ClientFile("ICSharpCode.SharpZipLib.dll"), "local");

                // Calls the downloader directly with a plain file copy as its transfer method,
                // without running any action.
                new RequiredAssemblyDownloader(StreamHelperBase.CopyFile).Download(install.Client, install.Deploy);

                Assert.Equal("server Brironix.ServiceModel.dll", File.ReadAllText(install.ClientFile("Brironix.ServiceModel.dll")));
                Assert.Equal("local", File.ReadAllText(install.ClientFile("ICSharpCode.SharpZipLib.dll")));
            }
        }
    }
}
