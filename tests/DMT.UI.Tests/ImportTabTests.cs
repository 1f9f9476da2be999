/*
 * Drives an import tab's view-model from start to finish. A session is logged on against a server
 * object and a one-row CSV is written to a fresh folder. The view-model is then pointed at that
 * file, which loads the row count. ProcessPause starts the import, and the test treats the
 * CanViewLogs property-change notification as the completion signal. Afterwards it checks the
 * counters, the header, the complete log written beside the source file and the row now held in
 * the server's UD01 data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Brironix.DMT.Lib;
using Brironix.DMT.Lib.Imports;
using Brironix.DMT.UI;
using Xunit;

namespace DMT.Tests
{
    /// <summary>
    /// The window's job: log on, open an import tab and run its import against the stand-in.
    /// </summary>
    public class ImportTabTests
    {
        [Fact]
        public void ImportTabLoadsTheSourceAndRunsTheImport()
        {
            // The server is disposed at the end of this using block, so every assertion that reads
            // server.Data has to stay inside it.
            using (var server = new DMTServer())
            {
                // As LoginViewModel.Login logs on to the environment the user chose.
                DMTSession session = DMTServer.NewSession();
                Authenticator.Logon(session, false, "manager", "manager", "default");

                // A new folder per run keeps the source file, and the ".CompleteLog.txt" written
                // beside it, apart from other runs.
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");
                // A header line naming the two columns plus one data row, so Count reads "1"
                // before the run and "1/1" after it.
                File.WriteAllText(source, "Key1,Character01\r\nT1,From the tab\r\n");

                // As TabsViewModel opens the tab for the UD01 menu entry; a playlist run hides the result box.
                var arguments = new Arguments(new string[0]) { HideResult = true };
                var import = new ImportViewModel(typeof(UD01Import), "UD01 1", "UD01", session, null, null, null, session.DMTVersion, new DMTAppPropertiesDocument(), arguments);

                import.SourceFilePath = source;
                Assert.Equal("1", import.Count);
                Assert.True(import.CanProcessPause);
                Assert.Equal("Process", import.ProcessPauseButtonText);

                using (var done = new ManualResetEventSlim())
                {
                    import.PropertyChanged += (s, e) => { if (e.PropertyName == "CanViewLogs") done.Set(); };
                    // ProcessPause is called with no synchronization context; the saved context is
                    // put back in finally even if the call throws.
                    SynchronizationContext context = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(null);
                    try
                    {
                        import.ProcessPause();
                    }
                    finally
                    {
                        SynchronizationContext.SetSynchronizationContext(context);
                    }

                    // Wait returns false once 120 seconds pass without the signal, which fails
                    // with this message instead of blocking the run.
                    Assert.True(done.Wait(TimeSpan.FromSeconds(120)), "The import did not complete.");
                }

                Assert.Equal(0, import.ErrorCount);
                Assert.Equal("1/1", import.Count);
                Assert.False(string.IsNullOrEmpty(import.EndTime));
                Assert.Equal("UD01 1", import.HeaderContent);
                Assert.True(import.CanViewLogs);
                // The log is found by appending ".CompleteLog.txt" to the full source path.
                Assert.Contains("Import Mode:\tAdd,Update", File.ReadAllText(source + ".CompleteLog.txt"));
                Assert.Equal("From the tab", server.Data.UD01.Values.Single(x => x.Key1 == "T1").Character01);
            }
        }
    }
}
