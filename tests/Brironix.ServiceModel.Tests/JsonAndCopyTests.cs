/*
 * Round-trips the context tableset and its matching dataset through the default JSON serializer,
 * and exercises the copy and compare helpers. Each test builds its data in one of two ways: with
 * TablesetTests.BuildTableset, or by filling a typed or untyped DataSet. It then pushes that data
 * through one conversion or copy and asserts on the values, column types and UD columns that come
 * back. The two private helpers let every JSON test write to and read from plain strings.
 */
namespace Brironix.ServiceModel.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using Brironix.Data;
    using Ice;
    using Ice.Api.Serialization;
    using Ice.Bpm.Context;
    using Ice.Tablesets;
    using Newtonsoft.Json;
    using Xunit;

    public class JsonAndCopyTests
    {
        /// <summary>
        /// Serializes into an in-memory writer and returns the text, so assertions can search for
        /// exact property fragments.
        /// </summary>
        private static string ToJson(object value)
        {
            var writer = new StringWriter();
            JsonSerializerFactory.Default.Serialize(writer, value);
            return writer.ToString();
        }

        /// <summary>
        /// A given converter is inserted at position zero so it is consulted before the
        /// serializer's other converters; without one, deserialization uses only what the default
        /// serializer already has.
        /// </summary>
        private static T FromJson<T>(string json, JsonConverter converter = null)
        {
            var serializer = JsonSerializerFactory.Default;
            if (converter != null)
            {
                serializer.Converters.Insert(0, converter);
            }

            return serializer.Deserialize<T>(new JsonTextReader(new StringReader(json)));
        }

        [Fact]
        public void Json_writes_a_tableset_and_both_readers_read_it_back()
        {
            var ts = TablesetTests.BuildTableset();
            var json = ToJson(ts);
            Assert.Contains("\"Character01\":\"first\"", json);

            // Both reads start from the same JSON: one uses the serializer as it is, the other
            // puts the tableset creator first, and the loop below demands the same results from
            // either path.
            var viaConverter = FromJson<ContextTableset>(json);
            var viaCreator = FromJson<ContextTableset>(json, new IceTablesetCreator());

            foreach (var copy in new[] { viaConverter, viaCreator })
            {
                Assert.Equal(2, copy.BpmData.Count);
                Assert.Equal(12.345m, copy.BpmData[0].Number01);
                Assert.Equal(new DateTime(2024, 2, 29, 13, 14, 15), copy.BpmData[0].Date01);
                Assert.Equal("EPIC06", copy.Client[0].CurrentCompany);
                // Deserialized rows must be attached to the table that holds them, not merely
                // listed in it.
                Assert.Same(copy.Client, copy.Client[0].Table);
            }

            // the data members carry the UD values through the converter path
            Assert.Equal("extra", viaConverter.BpmData[0]["UDText_c"]);
        }

        [Fact]
        public void Json_contract_dataset_goes_through_its_tableset_and_untyped_dataset_keeps_its_schema()
        {
            var ds = new ContextDataSet();
            ds.ClientHandler.AddClientHandlerRow("InfoMessageHandler", "payload", true, Guid.NewGuid(), "A");
            ds.BpmData.Rows.Add(ds.BpmData.NewRow());
            ds.BpmData[0].Character01 = "bpm";
            ds.BpmData[0].Number02 = 2.5m;

            var json = ToJson(ds);
            // The handler id must appear in the output as a plain named JSON property with its
            // value.
            Assert.Contains("\"HandlerId\":\"InfoMessageHandler\"", json);
            var back = FromJson<ContextDataSet>(json);
            Assert.Equal("payload", back.ClientHandler[0].Data);
            Assert.True(back.ClientHandler[0].ClientFeedback);
            Assert.Equal(2.5m, back.BpmData[0].Number02);

            // This set has no typed tableset behind it, so the check is that the Qty column comes
            // back typed as decimal with its value intact.
            var untyped = new DataSet("Plain");
            var table = untyped.Tables.Add("Parts");
            table.Columns.Add("PartNum", typeof(string));
            table.Columns.Add("Qty", typeof(decimal));
            table.Rows.Add("P-1", 3m);
            var untypedBack = FromJson<DataSet>(ToJson(untyped));
            Assert.Equal(typeof(decimal), untypedBack.Tables["Parts"].Columns["Qty"].DataType);
            Assert.Equal(3m, untypedBack.Tables["Parts"].Rows[0]["Qty"]);
        }

        [Fact]
        public void Copy_and_compare_find_equal_and_changed_rows()
        {
            var source = TablesetTests.BuildTableset();
            var target = new ContextTableset();
            // Copies every table of the populated tableset into an empty one; the compare must
            // then find no difference, and the UD column must have been copied too.
            DataCopy.CopyTableset(source, target);

            Assert.True(DataCompare.CompareTableset(source, target));
            Assert.Equal("extra", target.BpmData[0]["UDText_c"]);

            target.BpmData[1].Number01 = 99m;
            target.BpmData[0]["UDText_c"] = "changed";
            // Keys are row indexes and values are the names of columns that differ; with the UD
            // text changed on row 0 and Number01 on row 1, the expected map is 0 to UDText_c and 1
            // to Number01.
            var differences = new SortedDictionary<int, List<string>>();
            Assert.False(DataCompare.CompareTable(source.BpmData, target.BpmData, differences));
            Assert.Equal(new[] { "UDText_c" }, differences[0]);
            Assert.Equal(new[] { "Number01" }, differences[1]);

            var row = new BpmDataRow();
            BufferCopy.Copy(source.BpmData[0], row);
            // The copied row was never added to a table, so it equals its source only once the
            // Table member is excluded; the plain Compare below confirms that difference.
            Assert.True(BufferCompare.CompareExceptFor(source.BpmData[0], row, "Table"));
            Assert.False(BufferCompare.Compare(source.BpmData[0], row)); // the row's table differs
            // Row 1 differs from its copy only in Number01, set to 99 above, and in its table, so
            // excluding both names gives equality, while comparing on Number01 alone reports the
            // change.
            Assert.True(BufferCompare.CompareExceptFor(source.BpmData[1], target.BpmData[1], "Number01", "Table"));
            Assert.False(BufferCompare.CompareUsing(source.BpmData[1], target.BpmData[1], "Number01"));
        }

        [Fact]
        public void Dataset_adapter_moves_the_call_context_between_dataset_and_tableset()
        {
            // Rows move in both directions: the client handler table is copied whole, and the BPM
            // data table is copied sparsely, carrying only assigned fields.
            var ds = new ContextDataSet();
            ds.ClientHandler.AddClientHandlerRow("H1", "d", false, Guid.NewGuid(), "");
            ds.BpmData.Rows.Add(ds.BpmData.NewRow());
            ds.BpmData[0].Character02 = "only this";

            var ts = new ContextTableset();
            DatasetAdapter.CopyDataTableToTSTable(ds.ClientHandler, ts.ClientHandler);
            DatasetAdapter.CopySparsely(ds.BpmData, ts.BpmData);
            Assert.Equal("H1", ts.ClientHandler[0].HandlerId);
            // Only Character02 was assigned on the source row, so the sparse copy marks only that
            // field as carrying a value.
            Assert.Equal(new[] { "Character02" }, ts.BpmData[0].GetNonSparseFieldNames());

            var back = new ContextDataSet();
            DatasetAdapter.CopyTSTableToDataTable<ClientHandlerRow, ContextDataSet.ClientHandlerDataTable>(ts.ClientHandler, back.ClientHandler);
            // The selector says which fields to take from each tableset row; the unassigned
            // Character01 then reads back as the typed column's empty-string default.
            DatasetAdapter.CopySparsely(ts.BpmData, back.BpmData, r => r.GetNonSparseFieldNames());
            Assert.Equal("d", back.ClientHandler[0].Data);
            Assert.Equal("only this", back.BpmData[0].Character02);
            Assert.Equal(string.Empty, back.BpmData[0].Character01);

            var copy = back.Copy();
            Assert.IsType<ContextDataSet>(copy);
            Assert.Equal("H1", ((ContextDataSet)copy).ClientHandler[0].HandlerId);
            // HandlerId is expected to act as a unique key in the dataset, so adding a second H1
            // row must raise a constraint error.
            Assert.Throws<ConstraintException>(() => back.ClientHandler.AddClientHandlerRow("H1", "again", false, Guid.NewGuid(), ""));
        }
    }
}
