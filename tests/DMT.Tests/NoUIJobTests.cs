/*
 * Runs the DMT's command-line jobs end to end: splitting an import file, importing UD01 rows,
 * running playlists and playbooks, and exporting a BAQ to a file. The split tests need no server
 * and call SplitImportFile.DoSplit directly. Each other test starts a DMTServer in a using block
 * and writes its inputs to a fresh folder from DMTServer.NewFolder. It then drives NoUiImporter
 * through DMTServer.RunNoUI with a bootstrapper-style command line. Finally it checks the log and
 * reprocess files written beside the source, and the rows held in the server's state.
 */
using System;
using System.IO;
using System.Linq;
using Brironix.DMT.Lib.Contracts;
using Brironix.DMT.UI;
using Xunit;

namespace DMT.Tests
{
    /// <summary>
    /// The DMT's command-line jobs through the program's own classes against the stand-in.
    /// </summary>
    [Collection("DMT client folder")]
    public class NoUIJobTests
    {
        [Fact]
        public void SplitWritesEachPartWithTheHeader()
        {
            string folder = DMTServer.NewFolder();
            string input = Path.Combine(folder, "parts.csv");
            File.WriteAllText(input, "PartNum,Description\r\nP1,One\r\nP2,Two\r\nP3,Three\r\n");

            // With 3 data rows and a limit of 2, the expected result is two parts: parts_1 with P1
            // and P2, and parts_2 with P3, each starting with the header line.
            SplitImportFile.DoSplit(input, 2);

            Assert.Equal(new[] { "PartNum,Description", "P1,One", "P2,Two" }, File.ReadAllLines(Path.Combine(folder, "parts_1.csv")));
            Assert.Equal(new[] { "PartNum,Description", "P3,Three" }, File.ReadAllLines(Path.Combine(folder, "parts_2.csv")));
            // Three rows at two per part fill exactly two parts, so a third file would be an extra
            // part.
            Assert.False(File.Exists(Path.Combine(folder, "parts_3.csv")));
        }

        [Fact]
        public void SplitKeepsALastRowWithoutLineBreak()
        {
            string folder = DMTServer.NewFolder();
            string input = Path.Combine(folder, "parts.csv");
            // The last row has no trailing CRLF here, and P3 must still reach the second part.
            File.WriteAllText(input, "PartNum,Description\r\nP1,One\r\nP2,Two\r\nP3,Three");

            SplitImportFile.DoSplit(input, 2);

            Assert.Equal(new[] { "PartNum,Description", "P1,One", "P2,Two" }, File.ReadAllLines(Path.Combine(folder, "parts_1.csv")));
            Assert.Equal(new[] { "PartNum,Description", "P3,Three" }, File.ReadAllLines(Path.Combine(folder, "parts_2.csv")));
        }

        [Fact]
        public void ImportWritesLogsAndReprocessFileAndFlagsTheBadRow()
        {
            using (var server = new DMTServer())
            {
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");
                // The second data row has an empty Key1, so it should fail while A1 is added.
                File.WriteAllText(source, "Key1,Character01,Number01\r\nA1,Good row,12\r\n,Bad row,7\r\n");

                // -Add and -Update together show up as "Add,Update" in the log's Import Mode line.
                NoUiImporter importer = DMTServer.RunNoUI("DMT.exe", "-NoUI", "-Import=UD01", "-Source=" + source, "-Add", "-Update", "-User=manager", "-Pass=manager");

                // The bootstrapper exits with 1 when the importer flagged an error.
                Assert.True(importer.ErrorInput);

                string complete = File.ReadAllText(source + ".CompleteLog.txt");
                Assert.Contains("UD01 EPIC06 A1 Added", complete);
                // "2/2" with one error means both rows were processed and only one failed.
                Assert.Contains("Records:\t2/2", complete);
                Assert.Contains("Errors:\t\t1", complete);
                Assert.Contains("Import Mode:\tAdd,Update", complete);

                string errors = File.ReadAllText(source + ".Errors.txt");
                Assert.Contains("Key1 is required.", errors);
                // The errors file reports only the failing row, so the good key A1 must not appear
                // in it.
                Assert.DoesNotContain("A1", errors);

                // The reprocess file keeps the header and only the failed rows in their input
                // form, so it can be fed back in as a source.
                Assert.Equal(new[] { "Key1,Character01,Number01", ",Bad row,7" }, File.ReadAllLines(source + ".Errors.Reprocess.csv"));

                // Single fails unless exactly one row was stored, which means the bad row was not
                // saved.
                var stored = server.Data.UD01.Values.Single();
                Assert.Equal("A1", stored.Key1);
                Assert.Equal("Good row", stored.Character01);
                Assert.Equal(12m, stored.Number01);
            }
        }

        [Fact]
        public void ReprocessFileQuotesAValueHoldingTheDelimiter()
        {
            using (var server = new DMTServer())
            {
                string source = Path.Combine(DMTServer.NewFolder(), "ud01.csv");
                // With ';' as the delimiter, the Character01 value holds the delimiter, so it is
                // quoted in the input and must stay quoted in the reprocess file.
                File.WriteAllText(source, "Key1;Character01\r\n;\"Bad; row\"\r\n");

                DMTServer.RunNoUI(new DMTAppPropertiesDocument { TextFileDelimiter = ';' }, "DMT.exe", "-NoUI", "-Import=UD01", "-Source=" + source, "-Add", "-User=manager", "-Pass=manager");

                Assert.Equal(new[] { "Key1;Character01", ";\"Bad; row\"" }, File.ReadAllLines(source + ".Errors.Reprocess.csv"));
            }
        }

        [Fact]
        public void PlayListRunsItsImports()
        {
            using (var server = new DMTServer())
            {
                string folder = DMTServer.NewFolder();
                File.WriteAllText(Path.Combine(folder, "items.csv"), "Key1,Character01\r\nP1,From playlist\r\n");
                string playList = Path.Combine(folder, "nightly.csv");
                // The Source column is relative: items.csv is found beside the playlist file.
                File.WriteAllText(playList, "Import,Source,Add,Update,Delete,Wait\r\nUD01,items.csv,True,True,False,True\r\n");

                NoUiImporter importer = DMTServer.RunNoUI("DMT.exe", "-NoUI", "-PlayList=" + playList, "-User=manager", "-Pass=manager");

                Assert.False(importer.ErrorInput);
                Assert.Equal("From playlist", server.Data.UD01.Values.Single().Character01);
                Assert.Contains("UD01 EPIC06 P1 Added", File.ReadAllText(Path.Combine(folder, "items.csv.CompleteLog.txt")));
                // The playlist's error log is named from the playlist name without its extension
                // plus "Error.Log". Its absence shows no import in the list failed.
                Assert.False(File.Exists(Path.Combine(folder, "nightlyError.Log")));
            }
        }

        [Fact]
        public void PlayListWithOnlyAHeaderCompletes()
        {
            using (var server = new DMTServer())
            {
                string playList = Path.Combine(DMTServer.NewFolder(), "empty.csv");
                // With a header and no rows there is nothing to import. The run must still raise
                // ImportComplete, or RunNoUI's 120-second wait fails, and it must flag no error.
                File.WriteAllText(playList, "Import,Source,Add,Update,Delete,Wait\r\n");

                NoUiImporter importer = DMTServer.RunNoUI("DMT.exe", "-NoUI", "-PlayList=" + playList, "-User=manager", "-Pass=manager");

                Assert.False(importer.ErrorInput);
            }
        }

        [Fact]
        public void PlayBookRunsItsPlayListsAndLogsThoseWithErrors()
        {
            using (var server = new DMTServer())
            {
                string folder = DMTServer.NewFolder();
                File.WriteAllText(Path.Combine(folder, "items.csv"), "Key1,Character01\r\nB1,From playbook\r\n");
                // The second playlist row names an unknown import. The playlist logs it in
                // loadError.Log, and the playbook then records load.csv as having errors in
                // weeklyError.Log. The first row still imports.
                File.WriteAllText(Path.Combine(folder, "load.csv"), "Import,Source,Add,Update,Delete\r\nUD01,items.csv,True,True,False\r\nNo Such Import,items.csv,True,True,False\r\n");
                string playBook = Path.Combine(folder, "weekly.csv");
                File.WriteAllText(playBook, "PlayList,Wait\r\nload.csv,True\r\n");

                DMTServer.RunNoUI("DMT.exe", "-NoUI", "-PlayBook=" + playBook, "-User=manager", "-Pass=manager");

                Assert.Equal("From playbook", server.Data.UD01.Values.Single().Character01);
                Assert.Contains("Import not found: No Such Import", File.ReadAllText(Path.Combine(folder, "loadError.Log")));
                Assert.Contains("load.csv had errors", File.ReadAllText(Path.Combine(folder, "weeklyError.Log")));
            }
        }

        [Fact]
        public void BAQExportWritesTheQueryResultPageByPage()
        {
            using (var server = new DMTServer())
            {
                // The rows go straight into the server's data. The first value holds a comma, so
                // the export must quote it.
                server.Data.UD01["1"] = new UD01Row { Company = "EPIC06", Key1 = "K1", Character01 = "First, with comma", Number01 = 1.5m };
                server.Data.UD01["2"] = new UD01Row { Company = "EPIC06", Key1 = "K2", Character01 = "Second", CheckBox01 = true };
                string target = Path.Combine(DMTServer.NewFolder(), "ud01-export.csv");

                // -PageSize=1 makes the export fetch one row per page, so two pages must end up
                // under a single header.
                NoUiImporter importer = DMTServer.RunNoUI("DMT.exe", "-NoUI", "-Export", "-BAQ=UD01", "-Target=" + target, "-PageSize=1", "-User=manager", "-Pass=manager");

                Assert.False(importer.ErrorInput);
                // The header uses column labels with spaces. Unset key and date columns come out
                // empty, an unset number comes out as 0, and the check box comes out as False or
                // True.
                Assert.Equal(new[]
                {
                    "Company,Key 1,Key 2,Key 3,Key 4,Key 5,Character 01,Number 01,Date 01,Check Box 01",
                    "EPIC06,K1,,,,,\"First, with comma\",1.5,,False",
                    "EPIC06,K2,,,,,Second,0,,True",
                }, File.ReadAllLines(target));
            }
        }
    }
}
