/*
 * Covers the rules that command-line imports rest on. These include argument parsing, reading a
 * macro-enabled workbook, choosing an environment from config files, hiding imports by licence
 * type and menu rights, and Azure AD logon. They also cover licence refusal, the record limit,
 * counting fast failures, pausing, and progress under a held UI thread. Tests needing a server
 * start their own in-process server, which writes Config\default.sysconfig into the shared client
 * folder. The collection attribute keeps this class from running alongside the other classes in
 * that collection. Around Process and Run the synchronization context is cleared so progress goes
 * to the thread pool, then restored in finally.
 */
using System;
using System.IO;
using System.Linq;
using Brironix.DMT.Lib;
using Brironix.DMT.UI;
using Xunit;

namespace DMT.Tests
{
    /// <summary>
    /// The rules the command-line jobs rest on.
    /// </summary>
    [Collection("DMT client folder")]
    public class RuleTests
    {
        [Fact]
        public void ArgumentsTakeDashSlashEqualsAndSpaceForms()
        {
            // Options start with -, -- or /, and take their value after = or as the next argument;
            // surrounding single quotes are dropped. The indexer ignores case, so Source is found
            // as source, and an absent option reads as null.
            var arguments = new Arguments(new[] { "DMT.exe", "-NoUI", "--User", "bob", "/Pass=secret", "-Source", "C:\\data\\parts.csv", "--Files=3", "/Input='in.csv'", "-Trace" });

            Assert.True(arguments.NoUI);
            Assert.Equal("bob", arguments.UserName);
            Assert.Equal("secret", arguments.PassWord);
            Assert.Equal("C:\\data\\parts.csv", arguments["source"]);
            Assert.True(arguments.Scripted);
            Assert.Equal(3, arguments.FileCount);
            Assert.Equal("in.csv", arguments.InputFile);
            Assert.True(arguments.Trace);
            Assert.Null(arguments["Import"]);
        }

        [Fact]
        public void MacroEnabledWorkbookIsReadAsAWorkbook()
        {
            string source = Path.Combine(DMTServer.NewFolder(), "ud01.xlsm");
            // Written with the macro-enabled workbook type and the .xlsm extension. ProcessFile is
            // expected to read it as a workbook rather than as comma-separated text, taking the
            // first row as column names.
            var workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(NPOI.XSSF.UserModel.XSSFWorkbookType.XLSM);
            var sheet = workbook.CreateSheet("UD01");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Key1");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("R1");
            using (var stream = File.Create(source))
            {
                workbook.Write(stream);
            }

            var table = DataProvider.ProcessFile(source, ',');

            Assert.Equal("Key1", table.Columns[0].ColumnName);
            Assert.Equal("R1", table.Rows.Cast<System.Data.DataRow>().Single()[0]);
        }

        [Fact]
        public void EnvironmentsAreReadFromTheSysconfigFilesAndTheCommandLineOverridesThem()
        {
            string client = DMTServer.NewFolder();
            Directory.CreateDirectory(Path.Combine(client, "Config"));
            // Each .sysconfig file in Config is one candidate environment named after its file.
            // broken.sysconfig has no server URL, and the single result shows it is left out.
            File.WriteAllText(Path.Combine(client, "Config", "live.sysconfig"),
                "<configuration><appSettings><AppServerURL value=\"http://127.0.0.1:8301/ERP/\" /><EndpointBinding value=\"HttpsOffloadBinaryUserNameChannel\" />" +
                "<SingleSignOn value=\"yes\" /><DMTDocumentationURL value=\"http://127.0.0.1/dmt/\" /></appSettings>" +
                "<userSettings><UserID value=\"manager\" /><Password value=\"manager\" /></userSettings></configuration>");
            File.WriteAllText(Path.Combine(client, "Config", "broken.sysconfig"),
                "<configuration><appSettings><EndpointBinding value=\"UsernameSslChannel\" /></appSettings></configuration>");

            var session = new DMTSession { BrironixClientDirectory = client };
            var environments = ConfigurationHelper.GetEnvironments(session);

            var live = Assert.Single(environments);
            Assert.Equal("live", live.EnvironmentName);
            Assert.Equal("http://127.0.0.1:8301/ERP/", live.AppServerUrl);
            Assert.Equal("HttpsOffloadBinaryUserNameChannel", live.EndpointBinding);
            Assert.Equal("manager", live.UserName);
            Assert.Equal("manager", live.Password);
            // SingleSignOn set to yes still reads as false, and a file with no cryptography
            // setting gives None.
            Assert.False(live.Sso);
            Assert.Equal("None", live.CryptographyRegime);
            Assert.Equal("http://127.0.0.1/dmt/", live.DMTDocumentationURL);

            // -ConfigValue picks the environment by file name. The result is the same instance
            // from the list, with -User overwriting its user name in place.
            var arguments = new Arguments(new[] { "DMT.exe", "-ConfigValue=live.sysconfig", "-User=clerk" });
            var chosen = ConfigurationHelper.GetFieldsFromCommandArguments(arguments, environments, new Brironix.DMT.UI.Utilities.BrironixEnvironment());
            Assert.Same(live, chosen);
            Assert.Equal("clerk", chosen.UserName);
        }

        [Fact]
        public void MenuHidesImportsByLicenceTypeAndByTheUsersMenuRights()
        {
            // Copying the test assembly into the client folder under this name lets the menu load
            // it as an extension, bringing in LicenceRestrictedImport. The finally deletes it so
            // later tests see no extra import.
            string extension = Path.Combine(DMTServer.ClientDirectory, "Brironix.DMT.Extension.Tests.dll");
            File.Copy(typeof(RuleTests).Assembly.Location, extension, true);
            try
            {
                using (var server = new DMTServer())
                {
                    var session = DMTServer.NewSession();
                    session.EndpointBinding = DMTServer.Binding;
                    Authenticator.Logon(session, false, "manager", "manager", "default");
                    Assert.Equal(DMTServer.LicenseID, session.DMTLicenseType);

                    var menu = new MenuManager(session, new Arguments(new string[0]));
                    // An empty string means CreateMenus had nothing to report. Only UD01 is listed
                    // because the restricted import is disabled for this licence type.
                    Assert.Equal(string.Empty, menu.CreateMenus(session.BrironixClientDirectory));
                    Assert.Equal(new[] { "UD01" }, menu.AllImports.Select(i => i.Description).ToArray());

                    // Listing UD01's menu ID as without access hides the import. A new MenuManager
                    // is built because the old one already holds its list.
                    server.Data.MenusWithoutAccess["manager"] = new System.Collections.Generic.HashSet<string> { "UDMT1001" };
                    menu = new MenuManager(session, new Arguments(new string[0]));
                    menu.CreateMenus(session.BrironixClientDirectory);
                    Assert.Empty(menu.AllImports);
                }
            }
            finally
            {
                File.Delete(extension);
            }
        }

        [Fact]
        public void AzureADLogonSendsTheSignedInAccountsTokenAndTakesTheServersLicence()
        {
            using (var server = new DMTServer())
            {
                // The account that runs the tests signs in to Azure AD; the server knows it as the manager.
                server.State.Users[Environment.UserName] = server.State.Users["manager"];
                // The config points at the running server with the Azure binding and the directory
                // and app IDs the sign-in needs.
                string client = DMTServer.NewFolder();
                Directory.CreateDirectory(Path.Combine(client, "Config"));
                File.WriteAllText(Path.Combine(client, "Config", "azure.sysconfig"),
                    "<configuration><appSettings><AppServerURL value=\"" + server.Host.AppServerUrl + "\" /><EndpointBinding value=\"HttpsOffloadBinaryAzureChannel\" />" +
                    "<AzureADDirectoryID value=\"directory\" /><AzureADWebAppID value=\"server\" /><AzureADNativeClientAppID value=\"dmt\" /></appSettings></configuration>");

                var session = new DMTSession { BrironixClientDirectory = client };
                // UserID comes back as manager only through the alias made above from the test
                // account's name to the manager's server user.
                Authenticator.Logon(session, "azure", true);

                Assert.Equal("manager", session.UserID);
                Assert.Equal(DMTServer.LicenseID, session.DMTLicenseType);
            }
        }

        [Fact]
        public void ImportIsRefusedForASessionWithoutALicence()
        {
            using (var server = new DMTServer(licensed: false))
            {
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");
                File.WriteAllText(source, "Key1\r\nR1\r\n");

                // The bootstrapper turns this into its no-UI log line and exit code 3.
                var importer = new NoUiImporter(new Arguments(new[] { "DMT.exe", "-NoUI", "-Import=UD01", "-Source=" + source, "-Add", "-User=manager", "-Pass=manager" }), new DMTAppPropertiesDocument(), DMTServer.NewSession());
                // Run throws synchronously here, so the test calls it directly instead of through
                // RunNoUI's wait.
                var refused = Assert.Throws<UnauthorizedAccessException>(() => importer.Run());
                Assert.Equal("User manager holds no licence for DMT.", refused.Message);
                // No row reached the server.
                Assert.Empty(server.Data.UD01);
            }
        }

        [Fact]
        public void ImportStopsAtTheLicencesRecordLimit()
        {
            using (var server = new DMTServer(recordLimit: 3))
            {
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");
                File.WriteAllText(source, "Key1\r\nR1\r\nR2\r\nR3\r\nR4\r\nR5\r\n");

                // RunNoUI blocks until ImportComplete fires, failing the test after two minutes.
                NoUiImporter importer = DMTServer.RunNoUI("DMT.exe", "-NoUI", "-Import=UD01", "-Source=" + source, "-Add", "-User=manager", "-Pass=manager");

                // The importer asks the worker to stop once the count passes limit - 2, so the
                // row after that is never sent.
                Assert.False(importer.ErrorInput);
                // With a limit of 3, limit - 2 is 1: the stop comes once the count reaches 2. R1
                // and R2 are stored out of five rows, and the log reports 2/5.
                Assert.Equal(new[] { "R1", "R2" }, server.Data.UD01.Values.Select(r => r.Key1).OrderBy(k => k).ToArray());
                Assert.Contains("Records:\t2/5", File.ReadAllText(source + ".CompleteLog.txt"));
            }
        }
        [Fact]
        public void RowsFailingWithinOneMillisecondAreStillCountedAndLogged()
        {
            using (var server = new DMTServer())
            {
                // Rows of a company without a DMT licence fail on the client, each well under a millisecond.
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");
                // 500 rows whose Company is not among the companies the licence covers.
                File.WriteAllText(source, "Company,Key1\r\n" + string.Concat(Enumerable.Range(1, 500).Select(i => "OTHER,R" + i + "\r\n")));

                DMTServer.RunNoUI("DMT.exe", "-NoUI", "-Import=UD01", "-Source=" + source, "-Add", "-NoErrorLog", "-NoErrorInput", "-User=manager", "-Pass=manager");

                // Every failure must be counted even when its time rounds to zero milliseconds, so
                // the log shows all 500.
                Assert.Contains("Errors:\t\t500", File.ReadAllText(source + ".CompleteLog.txt"));
            }
        }

        [Fact]
        public void PausedImportHoldsBeforeTheNextRowUntilResumed()
        {
            using (var server = new DMTServer())
            {
                var session = LoggedOnSession();
                var data = ThreeRows();
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");

                var type = typeof(Brironix.DMT.Lib.Imports.UD01Import);
                // Importer is driven directly to reach Pause and Resume; the Process flags are not
                // what this test checks.
                var importer = new Importer(type, session, new DMTAppPropertiesDocument());
                using (var paused = new System.Threading.ManualResetEventSlim())
                using (var done = new System.Threading.ManualResetEventSlim())
                {
                    // The first progress report pauses the import; the paused check stops later
                    // reports from pausing it again.
                    importer.ProgressChanged += (s, e) =>
                    {
                        if (!paused.IsSet)
                        {
                            importer.Pause();
                            paused.Set();
                        }
                    };
                    importer.ImportComplete += (s, e) => done.Set();

                    var context = System.Threading.SynchronizationContext.Current;
                    System.Threading.SynchronizationContext.SetSynchronizationContext(null);
                    try
                    {
                        importer.Process(data, source, true, true, false, true, true, true, true);
                    }
                    finally
                    {
                        System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                    }

                    Assert.True(paused.Wait(TimeSpan.FromSeconds(60)));
                    // While paused, the import neither completes within a second nor sends a
                    // further row: one row is stored and IsRunning stays true.
                    Assert.False(done.Wait(TimeSpan.FromSeconds(1)));
                    Assert.Equal(1, server.Data.UD01.Count);
                    Assert.True(importer.IsRunning);

                    importer.Resume();

                    Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
                    Assert.Equal(3, server.Data.UD01.Count);
                    // Count reads rows done over total.
                    Assert.Equal("3/3", importer.Count);
                }
            }
        }

        [Fact]
        public void ImportGoesOnWhileTheUIThreadHasNotYetRunItsProgressHandlers()
        {
            using (var server = new DMTServer())
            {
                var session = LoggedOnSession();
                var data = ThreeRows();

                // A UI thread that runs what is posted to it only now and then, as in a playlist's wait loop.
                var ui = new HeldUIThread();
                // HeldUIThread queues every Post instead of running it, so progress handlers pile
                // up until the test drains them.
                var importer = new Importer(typeof(Brironix.DMT.Lib.Imports.UD01Import), session, new DMTAppPropertiesDocument());
                var context = System.Threading.SynchronizationContext.Current;
                System.Threading.SynchronizationContext.SetSynchronizationContext(ui);
                try
                {
                    importer.Process(data, Path.Combine(DMTServer.NewFolder(), "ud01.csv"), true, true, false, true, true, true, true);
                }
                finally
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                }

                // All three rows reach the server while no posted handler has run, showing the
                // import does not wait on the UI thread.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => server.Data.UD01.Count == 3, TimeSpan.FromSeconds(20)));

                Action posted;
                // Runs the queued callbacks until the importer reports it has stopped; each take
                // waits up to 20 seconds for the next post.
                while (importer.IsRunning && ui.Posted.TryTake(out posted, TimeSpan.FromSeconds(20)))
                {
                    posted();
                }

                // The count is checked only after the queue has been drained.
                Assert.Equal("3/3", importer.Count);
            }
        }

        /// <summary>
        /// A session logged on to the stand-in as the manager, as the login screen does it.
        /// </summary>
        private static DMTSession LoggedOnSession()
        {
            var session = DMTServer.NewSession();
            session.EndpointBinding = DMTServer.Binding;
            Authenticator.Logon(session, false, "manager", "manager", "default");
            return session;
        }

        private static System.Data.DataTable ThreeRows()
        {
            var data = new System.Data.DataTable();
            data.Columns.Add("Key1");
            data.Rows.Add("R1");
            data.Rows.Add("R2");
            data.Rows.Add("R3");
            return data;
        }

        /// <summary>
        /// Only Post is overridden; Send keeps the base behaviour of running the callback at once
        /// on the caller's thread.
        /// </summary>
        private sealed class HeldUIThread : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// A thread-safe queue, since the import posts from worker threads while the test takes
            /// on its own.
            /// </summary>
            public readonly System.Collections.Concurrent.BlockingCollection<Action> Posted = new System.Collections.Concurrent.BlockingCollection<Action>();

            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                this.Posted.Add(() => d(state));
            }
        }
    }

    /// <summary>
    /// An import the licence type of the stand-in's licence hides, found by the menu in the
    /// copy of this assembly placed in the client folder as an extension.
    /// </summary>
    [DMTImport(Menu = "Licence Restricted", GroupMenu = "System")]
    [DMTLicence(Menu = "Licence Restricted", DisableIfLicense = DMTServer.LicenseID)]
    public class LicenceRestrictedImport
    {
    }
}
