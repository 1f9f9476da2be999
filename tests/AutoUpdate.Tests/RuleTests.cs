/*
 * These tests check the rules behind the update jobs one at a time against the library's static
 * methods and small classes, without running a job: version comparison, reading a configuration
 * without a version, which files and folders are protected, wildcard file lists, command-line
 * parsing, the deploy and clear decision tables, and saving and reloading the auto-deploy
 * manifest.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ice.Lib;
using Ice.Lib.Actions;
using Ice.Lib.Deployment;
using Xunit;

namespace AutoUpdate.Tests
{
    /// <summary>
    /// The rules the update jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// A leading zero in a numeric part (04 and 4) still counts as the same version. An extra
        /// .0 part, or text that differs only in case, makes the versions different. Two empty
        /// strings are the same.
        /// </summary>
        [Theory]
        [InlineData("5.31.04.BaseNextPatch", "5.31.4.BaseNextPatch", true)]
        [InlineData("4.0", "4.0.0", false)]
        [InlineData("4.0.Tag", "4.0.tag", false)]
        [InlineData("", "", true)]
        public void VersionsCompareNumericPartsByValueAndTextPartsExactly(string version1, string version2, bool same)
        {
            Assert.Equal(same, Configuration.VersionsAreTheSame(version1, version2));
        }

        [Fact]
        public void ConfigurationWithoutVersionReadsAsEmptyAndComparesWithoutError()
        {
            // Removes the Version element entirely, so the version has to be read from a
            // configuration that lacks it.
            string xml = SampleInstall.Sysconfig("1.0", "XCopy", "/srv/deploy", "Core", "", "Shell").Replace("<Version value=\"1.0\" />", "");
            var local = new Configuration(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "local.sysconfig");
            // The server side is the same XML plus one Zip customization.
            var server = new Configuration(new MemoryStream(Encoding.UTF8.GetBytes(xml.Replace("<customizations>", "<customizations>" + string.Format(SampleInstall.Customization, "Zip")))), "server.sysconfig");

            Assert.Equal(string.Empty, local.Version);
            Assert.Equal(Configuration.ClearDirOption.Core, local.ClearClientDir);
            Assert.Equal(Configuration.DeployType.Zip, server.Customizations.Single().DeployMethod);
            // Same (empty) version, but the server's customization is missing locally.
            Assert.False(Configuration.VersionsAreTheSame(local, server));
            Assert.True(Configuration.VersionsAreTheSame(server, server));
        }

        [Fact]
        public void ProtectedFilesAreKeptOnlyAtTheTopLevelAndInTheInstallFolder()
        {
            // The second argument states whether AutoUpdate is running in the install folder. The
            // version is the server's, and the settings-folder checks below use it.
            var inInstallFolder = new ProtectedFileDeterminer("2.0", true);
            var elsewhere = new ProtectedFileDeterminer("2.0", false);

            // The updater's own executable is skipped only at the top level and only when running
            // in the install folder, since that is the copy in use.
            Assert.False(inInstallFolder.ShouldDeployFile("", "AutoUpdate.exe"));
            Assert.True(inInstallFolder.ShouldDeployFile("sub", "AutoUpdate.exe"));
            Assert.True(elsewhere.ShouldDeployFile("", "AutoUpdate.exe"));
            // The second argument is the depth: the launcher at the top (0) is kept, and a copy
            // one level down is deleted.
            Assert.False(elsewhere.ShouldDeleteFileWhenClearingClientDir(new FileInfo("Brironix.exe"), 0));
            Assert.True(elsewhere.ShouldDeleteFileWhenClearingClientDir(new FileInfo("Brironix.exe"), 1));
            Assert.False(elsewhere.ShouldDeleteDirectoryWhenClearingClientDir(new DirectoryInfo("Config"), 0));
            // Settings folders named shared or 02.0 are kept, while 1.0 is deleted. 02.0 is the
            // one the test expects to match the 2.0 version it was given.
            Assert.False(elsewhere.ShouldDeleteDirectorWhenClearingSettingDirectory(new DirectoryInfo("shared"), 0));
            Assert.False(elsewhere.ShouldDeleteDirectorWhenClearingSettingDirectory(new DirectoryInfo("02.0"), 0));
            Assert.True(elsewhere.ShouldDeleteDirectorWhenClearingSettingDirectory(new DirectoryInfo("1.0"), 0));
        }

        [Fact]
        public void WildcardListsMatchOnlyAssembliesAgainstAnyPattern()
        {
            // The patterns are comma-separated, with spaces around them ignored and case ignored;
            // * and ? work as wildcards.
            var list = new WildcardFileCollection(" ice.*.DLL , App?.exe");

            Assert.True(list.IsFileInList("Ice.Core.dll"));
            Assert.True(list.IsFileInList("App1.exe"));
            Assert.False(list.IsFileInList("Ice.Core.txt"));
            // Other.dll is an assembly, but it matches neither pattern.
            Assert.False(list.IsFileInList("Other.dll"));
            // A list made only of blanks matches nothing.
            Assert.False(new WildcardFileCollection(" ").IsFileInList("Ice.Core.dll"));
        }

        [Fact]
        public void CommandLineIsParsed()
        {
            string[] args = { "Prod.SysConfig", "update", "LaunchType=Shell", "DeployUri=/srv/d", "RunOnSuccess=-Config=a b" };

            var arguments = new AutoUpdateCommandArguments(args, "AutoUpdate.exe " + string.Join(" ", args));

            // The configuration name is lower-cased and placed under the config folder.
            Assert.Equal(Path.Combine("config", "prod.sysconfig"), arguments.ConfigurationFileName);
            // The bare word update sets ForceUpdate.
            Assert.True(arguments.ForceUpdate);
            Assert.Equal("Shell", arguments.LaunchType);
            Assert.Equal("/srv/d", arguments.DeploymentUri);
            // Only the first = splits the argument, so the value keeps its own = and the space.
            Assert.Equal("-Config=a b", arguments.RunOnSuccess);
            // With no InstallPath argument, the updater counts as running in the install folder.
            Assert.True(arguments.IsRunningInInstallDirectory);
            Assert.False(arguments.Optimize);
        }

        /// <summary>
        /// Only the first row skips the deploy: not forced, no new folder, clear set to Never and
        /// the same version. Changing any one of these deploys.
        /// </summary>
        [Theory]
        [InlineData(false, null, Configuration.ClearDirOption.Never, true, false)]
        [InlineData(true, null, Configuration.ClearDirOption.Never, true, true)]
        [InlineData(false, "/new", Configuration.ClearDirOption.Never, true, true)]
        [InlineData(false, null, Configuration.ClearDirOption.Always, true, true)]
        [InlineData(false, null, Configuration.ClearDirOption.Core, false, true)]
        public void CoreIsDeployedWhenForcedMovedClearedOrOutOfDate(bool force, string newFolder, Configuration.ClearDirOption clear, bool sameVersion, bool deploy)
        {
            Assert.Equal(deploy, AutoUpdateAction.ShouldDeployPrimaryDeployment(force, newFolder, clear, sameVersion));
        }

        /// <summary>
        /// Core clears the folder only when the version differs; Prompt does not clear it in either
        /// case shown.
        /// </summary>
        [Theory]
        [InlineData(Configuration.ClearDirOption.Core, false, true)]
        [InlineData(Configuration.ClearDirOption.Core, true, false)]
        [InlineData(Configuration.ClearDirOption.Prompt, false, false)]
        public void ClientFolderIsClearedAlwaysOrForACoreVersionChange(Configuration.ClearDirOption clear, bool sameVersion, bool cleared)
        {
            Assert.Equal(cleared, AutoUpdateAction.ShouldClearTheClientDirectory(clear, sameVersion));
        }

        [Fact]
        public void ManifestKeepsDeployedFilesAndDropsDeletedOnes()
        {
            // A unique temp folder keeps this test's manifest apart from any other.
            string folder = Path.Combine(Path.GetTempPath(), "au-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var manifest = new AutoDeployManifest(folder))
                {
                    // The changes are made between BeginUpdate and EndUpdate and the manifest is
                    // disposed before it is read again, so the reread sees the saved state.
                    manifest.BeginUpdate();
                    // Present is stored but reads back as deployed and still needing associated
                    // files.
                    manifest.SetAssemblyState("Brironix.exe", AutoDeployAssemblyState.Present);
                    manifest.SetFileState("config\\a.sysconfig", AutoDeployFileState.New);
                    manifest.SetFileState("b.txt", AutoDeployFileState.Updated);
                    // Marking a file Updated and then Deleted removes it, so it reads back as
                    // None.
                    manifest.SetFileState("b.txt", AutoDeployFileState.Deleted);
                    manifest.EndUpdate();
                }

                var reread = new AutoDeployManifest(folder);
                // The lookup by a lower-case name with no extension still finds the assembly that
                // was stored as an executable.
                Assert.Equal(AutoDeployAssemblyState.Deployed | AutoDeployAssemblyState.NeedsAssociatedFiles, reread.GetAssemblyState("brironix"));
                Assert.Equal(AutoDeployAssemblyState.None, reread.GetAssemblyState("Other.dll"));
                // A file set as New reads back as Deployed.
                Assert.Equal(AutoDeployFileState.Deployed, reread.GetFileState("config\\a.sysconfig"));
                Assert.Equal(AutoDeployFileState.None, reread.GetFileState("b.txt"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
