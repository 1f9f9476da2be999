/*
 * Tests the tableset model itself: row ownership, column access, the IsSpecified flag, sorting,
 * XML conversion, extension tables with their relations, and the binary serializer. BuildTableset
 * fills one instance that is also used by the JSON and copy tests. It covers added-state rows, UD
 * columns, a null value and keys that arrive out of order. The relation test swaps the
 * process-wide database host for a server stub and restores the client host in a finally block.
 * The binary tests write a tableset to a memory stream and read it into a fresh one.
 */
namespace Brironix.ServiceModel.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Ice;
    using Ice.Extensions;
    using Ice.Tableset;
    using Ice.Tablesets;
    using Ice.Utility;
    using Xunit;

    public class TablesetTests
    {
        internal static ContextTableset BuildTableset()
        {
            // The extended column list is cached per row type; start each tableset from the rows.
            IceTable<BpmDataRow>.ResetExtendedColumnCache();
            var ts = new ContextTableset();
            // The client row is marked as added and given a new SysRowID so the binary round trip
            // can check that both survive.
            var client = new ClientRow { ClientType = "WINFORMS", CurrentCompany = "EPIC06", RowMod = IceRow.ROWSTATE_ADDED, SysRowID = Guid.NewGuid() };
            ts.Client.Add(client);
            var bpm = new BpmDataRow { Character01 = "first", Number01 = 12.345m, Date01 = new DateTime(2024, 2, 29, 13, 14, 15), Checkbox01 = true };
            // UD columns are set through the indexer; only the first BPM row gets them, so the
            // second row reads them back as null.
            bpm["UDText_c"] = "extra";
            bpm["UDBytes_c"] = new byte[] { 1, 2, 3 };
            ts.BpmData.Add(bpm);
            ts.BpmData.Add(new BpmDataRow { Character01 = "second", Number01 = 1m });
            // StateId values are added as b then a so sorting has to reorder them, and b's Value
            // is null to carry a null through serialization.
            ts.CallState.Add(new CallStateRow { StateId = "b", Value = null });
            ts.CallState.Add(new CallStateRow { StateId = "a", Value = "v" });
            ts.CallStack.Add(new CallStackRow { FullMethodName = "Erp.BO.Part.Update", LevelType = "M" });
            ts.ClientHandler.Add(new ClientHandlerRow { HandlerId = "InfoMessageHandler", ClientFeedback = true });
            ts.InfoMessage.Add(new InfoMessageRow { BO = "Part", MessageText = "Saved", Severity = 2, DisplayMode = 1 });
            return ts;
        }

        [Fact]
        public void Tableset_rows_columns_sort_relations_and_xml()
        {
            var ts = BuildTableset();

            // Client, BpmData, CallState, CallStack, ClientHandler and InfoMessage, each filled by
            // BuildTableset.
            Assert.Equal(6, ts.Tables.Count);
            Assert.Same(ts, ts.Client.Tableset);
            Assert.Equal("EPIC06", ts.Client[0]["CurrentCompany"]);
            // IsSpecified is true for a column that was assigned and false for CurrentPlant, which
            // never was.
            Assert.True(ts.Client[0].IsSpecified("CurrentCompany"));
            Assert.False(ts.Client[0].IsSpecified("CurrentPlant"));
            Assert.Equal(typeof(decimal), ts.BpmData.Columns["Number01"].DataType);
            Assert.Equal("extra", ts.BpmData[0]["UDText_c"]);

            // Sort takes a "by" expression with an optional desc; a bare column name throws the
            // server exception.
            ts.CallState.Sort("by StateId");
            Assert.Equal(new[] { "a", "b" }, ts.CallState.Select(r => r.StateId));
            ts.CallState.Sort("by StateId desc");
            Assert.Equal(new[] { "b", "a" }, ts.CallState.Select(r => r.StateId));
            Assert.Throws<Ice.Common.BrironixServerException>(() => ts.CallState.Sort("StateId"));

            // addUDFields writes the UD column into the XML alongside the regular fields; reading
            // the document back restores the decimal value.
            var xml = IceRowConvert.ToXDocument(ts.BpmData[0], true, addUDFields: true);
            Assert.Equal("first", xml.Descendants("Character01").Single().Value);
            Assert.Equal("extra", xml.Descendants("UDText_c").Single().Value);
            var back = IceRowConvert.ToIceRow<BpmDataRow>(xml);
            Assert.Equal(12.345m, back.Number01);
        }

        [Fact]
        public void Extension_table_relations_from_metadata_on_the_server()
        {
            var ts = new ContextTableset();
            ts.Client.Add(new ClientRow { CurrentCompany = "EPIC06" });
            // Switches the global database host to a server stub for this test; the relations
            // below are built under that host.
            Ice.Lib.IceDbHostInfo.InitializeServer(new ServerHost());
            try
            {
                // an extension table related to the Client table
                var meta = new ExtensionMetadata("Ice", "ClientExt", "Ice", "ClientExt");
                meta.AddColumn("Key1", typeof(string));
                meta.AddColumn("Amount", typeof(decimal));
                meta.AddPrimaryKey(new[] { "Key1" });
                // Declares Client as the parent table, joining its CurrentCompany to the extension
                // table's Key1; the second list, for child tables, is empty.
                meta.AddRelations(new ExtensionMetadata.RelatedTable { SystemCode = "Ice", TableName = "Client", RelatedColumns = new List<ColumnRelation> { new ColumnRelation("CurrentCompany", "Key1") } }, new List<ExtensionMetadata.RelatedTable>());
                var xTable = ExtensionTableBuilder.CreateExtensionTable(meta, ts);
                var xRow = xTable.AddNewRow();
                xRow["Key1"] = "EPIC06";
                xRow["Amount"] = 5m;
                // Relations are built after the extension table exists and holds a row; exactly
                // one relation, from Client to the extension table, must result.
                ts.InitializeRelationsFromMetadata(new[] { meta });

                var relations = ts.GetChildRelationsForTable(ts.Client);
                var relation = Assert.Single(relations);
                Assert.Same(ts.Client, relation.ParentTable);
                Assert.Same(xTable, relation.ChildTable);
                Assert.Equal("Key1", relation.ColumnRelations[0].ChildColumn);
            }
            finally
            {
                // Puts back the host held in ClientHost so later tests run as a client again.
                Ice.Lib.IceDbHostInfo.InitializeServer(ClientHost);
            }
        }

        private static readonly Ice.Lib.IIceDbHost ClientHost = Ice.Lib.IceDbHostInfo.DbHost;

        /// <summary>
        /// Host stub that reports a server process; every other lookup returns false or null, and
        /// the row and exception hooks do nothing.
        /// </summary>
        private class ServerHost : Ice.Lib.IIceDbHost
        {
            public bool IsServerProcess => true;
            public bool IsLinqRow(object row) => false;
            public bool IsLinqRowType(Type rowType) => false;
            public bool IsEntityRowType(Type declaringType) => false;
            public Ice.ExtendedData.ExtendedTable GetExtendedTable(string schemaName, string tableName) => null;
            public void InitializeRow(IceRow iceRow) { }
            public void LogException(Exception ex) { }
        }

        [Fact]
        public void Adding_a_row_of_another_table_is_refused()
        {
            var ts1 = new ContextTableset();
            var ts2 = new ContextTableset();
            var row = new ClientRow();
            ts1.Client.Add(row);
            // A row already owned by one tableset's Client table cannot be added to another
            // tableset's table.
            var ex = Assert.Throws<ArgumentException>(() => ts2.Client.Add(row));
            Assert.Contains("belongs to another table", ex.Message);
        }

        [Fact]
        public void Binary_round_trip_keeps_tables_nulls_dates_decimals_bytes_and_ud_columns()
        {
            var ts = BuildTableset();
            var meta = new ExtensionMetadata("Ice", "ClientExt", "Ice", "ClientExt");
            meta.AddColumn("Key1", typeof(string));
            // Amount is nullable here so the second extension row, which sets only Key1, can carry
            // a null through serialization.
            meta.AddColumn("Amount", typeof(decimal?));
            meta.AddPrimaryKey(new[] { "Key1" });
            var xTable = ExtensionTableBuilder.CreateExtensionTable(meta, ts);
            var xRow = xTable.AddNewRow();
            xRow["Key1"] = "K";
            xRow["Amount"] = 5.5m;
            xTable.AddNewRow()["Key1"] = "L";
            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                ts.Serialize(stream);
                bytes = stream.ToArray();
            }

            var copy = new ContextTableset();
            using (var stream = new MemoryStream(bytes))
            {
                copy.Deserialize(stream);
                // Reading must consume the stream exactly to its end.
                Assert.Equal(stream.Length, stream.Position);
            }

            Assert.Equal(2, copy.BpmData.Count);
            var bpm = copy.BpmData[0];
            Assert.Equal("first", bpm.Character01);
            Assert.Equal(12.345m, bpm.Number01);
            Assert.Equal(new DateTime(2024, 2, 29, 13, 14, 15), bpm.Date01);
            // The second BPM row never set Date01, so it must come back as null and not as a
            // default date.
            Assert.Null(copy.BpmData[1].Date01);
            Assert.True(bpm.Checkbox01);
            Assert.Equal("extra", bpm["UDText_c"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])bpm["UDBytes_c"]);
            Assert.Null(copy.BpmData[1]["UDText_c"]);
            Assert.Null(copy.CallState.Single(r => r.StateId == "b").Value);
            Assert.Equal(ts.Client[0].SysRowID, copy.Client[0].SysRowID);
            Assert.Equal(IceRow.ROWSTATE_ADDED, copy.Client[0].RowMod);
            Assert.True(copy.Client[0].IsSpecified("CurrentCompany"));
            Assert.Equal("Erp.BO.Part.Update", copy.CallStack[0].FullMethodName);
            Assert.True(copy.ClientHandler[0].ClientFeedback);
            Assert.Equal(2, copy.InfoMessage[0].Severity);
            Assert.Equal("Saved", copy.InfoMessage[0].MessageText);
            // Deserialization recreates the extension table, which is then found by its system
            // code and table name.
            var xCopy = (ExtensionTable)copy.GetTable("Ice", "ClientExt");
            Assert.Equal(2, xCopy.Count);
            Assert.Equal(5.5m, xCopy[0]["Amount"]);
            Assert.Null(xCopy[1]["Amount"]);
            Assert.False(copy.Client[0].IsSpecified("CurrentPlant"));
        }

        [Fact]
        public void Deserialize_refuses_a_table_count_mismatch_and_a_truncated_stream()
        {
            using (var stream = new MemoryStream())
            {
                // A stream holding only a table count of 2 does not match this tableset's tables,
                // so deserialization refuses it.
                Serializer.Serialize((short)2, stream);
                stream.Position = 0;
                Assert.Throws<Ice.Common.BrironixServerException>(() => new ContextTableset().Deserialize(stream));
            }

            // Five bytes are too few to read a decimal, so the reader reports end of stream rather
            // than returning a value.
            Assert.Throws<EndOfStreamException>(() => Serializer.DeserializeDecimal(new MemoryStream(new byte[5])));
        }
    }
}
