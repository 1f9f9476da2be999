using System;
using System.Collections.Generic;
using System.IO;
using Brironix.Data;
using Ice.ExtendedData;
using Ice.Lib;

namespace Ice.Utility
{
    internal static class RowSerializer
    {
        // standard Serializer function: string.Serialize
        private static readonly Dictionary<Type, Action<object, Stream>> SerializerMap = new Dictionary<Type, Action<object, Stream>>
        {
			// STRING
			{ typeof(string), (o, stm) => Serializer.Serialize(GetStringFromObject(o), stm) },

			// BYTE
			{ typeof(byte), (o, stm) => Serializer.Serialize(GetByteFromObject(o), stm) },
            { typeof(byte?), (o, stm) => Serializer.Serialize(GetNullableByteFromObject(o), stm) },

			// CHAR
			{ typeof(char), (o, stm) => Serializer.Serialize(GetCharFromObject(o), stm) },
            { typeof(char?), (o, stm) => Serializer.Serialize(GetNullableCharFromObject(o), stm) },

			// DECIMAL
			{ typeof(decimal), (o, stm) => Serializer.Serialize(GetDecimalFromObject(o), stm) },
            { typeof(decimal?), (o, stm) => Serializer.Serialize(GetNullableDecimalFromObject(o), stm) },

			// SHORT
			{ typeof(short), (o, stm) => Serializer.Serialize(GetInt16FromObject(o), stm) },
            { typeof(short?), (o, stm) => Serializer.Serialize(GetNullableInt16FromObject(o), stm) },

			// INT
			{ typeof(int), (o, stm) => Serializer.Serialize(GetInt32FromObject(o), stm) },
            { typeof(int?), (o, stm) => Serializer.Serialize(GetNullableInt32FromObject(o), stm) },

			// LONG
			{ typeof(long), (o, stm) => Serializer.Serialize(GetInt64FromObject(o), stm) },
            { typeof(long?), (o, stm) => Serializer.Serialize(GetNullableInt64FromObject(o), stm) },

			// DATE TIME
			{ typeof(DateTime), (o, stm) => Serializer.SerializeDate(GetDateTimeFromObject(o), stm) },
            { typeof(DateTime?), (o, stm) => Serializer.SerializeDate(GetNullableDateTimeFromObject(o), stm) },

			// BOOLEAN
			{ typeof(bool), (o, stm) => Serializer.Serialize(GetBooleanFromObject(o), stm) },
            { typeof(bool?), (o, stm) => Serializer.Serialize(GetNullableBooleanFromObject(o), stm) },

			// GUID
			{ typeof(Guid), (o, stm) => Serializer.Serialize(GetGuidFromObject(o), stm) },
            { typeof(Guid?), (o, stm) => Serializer.Serialize(GetNullableGuidFromObject(o), stm) },
        };

        // standard Deserializer function: string.Deserialize
        private static readonly Dictionary<Type, Func<Stream, object>> DeserializerMap = new Dictionary<Type, Func<Stream, object>>
        {
			// STRING
			{ typeof(string), Serializer.DeserializeString },

			// BYTE
			{ typeof(byte), stm => Serializer.DeserializeByte(stm) },
            { typeof(byte?), stm => Serializer.DeserializeNullableByte(stm) },

			// CHAR
			{ typeof(char), stm => Serializer.DeserializeChar(stm) },
            { typeof(char?), stm => Serializer.DeserializeNullableChar(stm) },

			// DECIMAL
			{ typeof(decimal), stm => Serializer.DeserializeDecimal(stm) },
            { typeof(decimal?), stm => Serializer.DeserializeNullableDecimal(stm) },

			// SHORT
			{ typeof(short), stm => Serializer.DeserializeInt16(stm) },
            { typeof(short?), stm => Serializer.DeserializeNullableInt16(stm) },

			// INT
			{ typeof(int), stm => Serializer.DeserializeInt32(stm) },
            { typeof(int?), stm => Serializer.DeserializeNullableInt32(stm) },

			// LONG
			{ typeof(long), stm => Serializer.DeserializeInt64(stm) },
            { typeof(long?), stm => Serializer.DeserializeNullableInt64(stm) },

			// DATE TIME
			{ typeof(DateTime), stm => Serializer.DeserializeDateTime(stm) },
            { typeof(DateTime?), stm => Serializer.DeserializeNullableDateTime(stm) },

			// BOOLEAN
			{ typeof(bool), stm => Serializer.DeserializeBoolean(stm) },
            { typeof(bool?), stm => Serializer.DeserializeNullableBoolean(stm) },

			// GUID
			{ typeof(Guid), stm => Serializer.DeserializeGuid(stm) },
            { typeof(Guid?), stm => Serializer.DeserializeNullableGuid(stm) },
        };

        /// <summary>
        /// Null stays null rather than becoming an empty string.
        /// </summary>
        private static string GetStringFromObject(object o)
        {
            if (o is string s)
            {
                return s;
            }

            return o?.ToString();
        }

        private static byte GetByteFromObject(object o)
        {
            if (o is byte b)
            {
                return b;
            }

            // Null throws here so non-nullable columns fail and get their mask bit set by the
            // caller instead of writing a default.
            return Convert.ToByte(o ?? throw new ArgumentNullException());
        }

        private static byte? GetNullableByteFromObject(object o)
        {
            return (o == null) ? null : (byte?)GetByteFromObject(o);
        }

        private static char GetCharFromObject(object o)
        {
            if (o is char c)
            {
                return c;
            }

            return Convert.ToChar(o ?? throw new ArgumentNullException());
        }

        private static char? GetNullableCharFromObject(object o)
        {
            return (o == null) ? null : (char?)GetCharFromObject(o);
        }

        private static decimal GetDecimalFromObject(object o)
        {
            if (o is decimal d)
            {
                return d;
            }

            return Convert.ToDecimal(o ?? throw new ArgumentNullException());
        }

        private static decimal? GetNullableDecimalFromObject(object o)
        {
            return (o == null) ? null : (decimal?)GetDecimalFromObject(o);
        }

        private static short GetInt16FromObject(object o)
        {
            if (o is short s)
            {
                return s;
            }

            return Convert.ToInt16(o ?? throw new ArgumentNullException());
        }

        private static short? GetNullableInt16FromObject(object o)
        {
            return (o == null) ? null : (short?)GetInt16FromObject(o);
        }

        private static DateTime GetDateTimeFromObject(object o)
        {
            if (o is DateTime d)
            {
                return d;
            }

            return Convert.ToDateTime(o ?? throw new ArgumentNullException());
        }

        private static DateTime? GetNullableDateTimeFromObject(object o)
        {
            return (o == null) ? null : (DateTime?)GetDateTimeFromObject(o);
        }

        private static int GetInt32FromObject(object o)
        {
            if (o is int i)
            {
                return i;
            }

            return Convert.ToInt32(o ?? throw new ArgumentNullException());
        }

        private static int? GetNullableInt32FromObject(object o)
        {
            return (o == null) ? null : (int?)GetInt32FromObject(o);
        }

        private static long GetInt64FromObject(object o)
        {
            if (o is long l)
            {
                return l;
            }

            return Convert.ToInt64(o ?? throw new ArgumentNullException());
        }

        private static long? GetNullableInt64FromObject(object o)
        {
            return (o == null) ? null : (long?)GetInt64FromObject(o);
        }

        private static bool GetBooleanFromObject(object o)
        {
            if (o is bool b)
            {
                return b;
            }

            return Convert.ToBoolean(o ?? throw new ArgumentNullException());
        }

        private static bool? GetNullableBooleanFromObject(object o)
        {
            return (o == null) ? null : (bool?)GetBooleanFromObject(o);
        }

        private static Guid GetGuidFromObject(object o)
        {
            if (o is Guid g)
            {
                return g;
            }

            // Non-Guid values go through their string form, so only a parseable Guid text
            // succeeds.
            return Guid.Parse((o ?? throw new ArgumentNullException()).ToString());
        }

        private static Guid? GetNullableGuidFromObject(object o)
        {
            return (o == null) ? null : (Guid?)GetGuidFromObject(o);
        }

        /// <summary>
        /// Writes the mask first and the values after it, so values go to a side buffer until every
        /// mask bit is known; the stream need not be seekable here.
        /// </summary>
        internal static void SerializeRowExtendedFields(DynamicColumnValues dynamicColumnValues, ExtendedColumn[] extendedColumns, Stream stream)
        {
            var cols = extendedColumns.Length;
            var mask = IceRow.CreateColumnBitMask(cols);
            var columnValues = dynamicColumnValues?.ColumnValuesList;

            // store the serialized values.  After the column bit mask, they will be transferred to the stream
            using (var stream2 = new MemoryStream())
            {
                for (var c = 0; c < cols; c++)
                {
                    // A column missing from the dynamic values is marked nil exactly like a null
                    // value, so the reader cannot tell the two apart.
                    if (columnValues == null || !columnValues.TryGetValue(extendedColumns[c].ColumnName, out var value))
                    {
                        // there is no dynamic data in the datatable for this column, so keep the mask bit set
                        IceRow.SetBit(mask, c, true);

                        continue;
                    }

                    try
                    {
                        // DBNull becomes null before serializing, so the typed helpers see null
                        // and the non-nullable ones throw.
                        SerializeColumnValue(value == DBNull.Value ? null : value, extendedColumns[c].ColumnType, stream2, extendedColumns[c].ColumnName);
                    }
                    catch (Exception e)
                    {
                        // unable to serialize the object as the data type defined, so keep the mask bit set
                        IceRow.SetBit(mask, c, true);
                        // Logging failures are swallowed so one bad column never aborts the whole
                        // row.
                        try
                        {
                            IceDbHostInfo.DbHost.LogException(e);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // write the custom bit mask before the serialized fields
                Serializer.Serialize(mask, stream);
                var dynamicValues = stream2.ToArray();
                stream.Write(dynamicValues, 0, dynamicValues.Length);
            }
        }

        /// <summary>
        /// Write the extension row data into the following format:
        /// Offset		Size				Description
        /// 0			8					Number of columns in the extension
        /// 8			ceil(cols/8)		Column bit mask indicating columns that are nil
        /// ???			???					Serialized values for non-nil column values
        /// </summary>
        /// <param name="columnValues">The column values</param>
        /// <param name="columns">Collection of columns in the extension table in definition order</param>
        /// <param name="stream"></param>
        internal static void SerializeExtensionRow(object[] columnValues, IceColumnCollection columns, Stream stream)
        {
            var cols = columns.Count;
            var mask = IceRow.CreateColumnBitMask(cols);

            // make room in the stream for the column bit mask at the front
            var offset = stream.Position;
            Serializer.Serialize(mask, stream);

            for (var c = 0; c < cols; c++)
            {
                // assign this to a new variable to avoid nasty business when defining Serializer's types
                var value = columnValues[c];

                if (value == DBNull.Value)
                {
                    value = null;
                }

                if (value == null)
                {
                    // mark this column as nil
                    IceRow.SetBit(mask, c, true);

                    continue;
                }

                try
                {
                    // Serialize the column value onto the stream
                    SerializeColumnValue(value, columns[c].DataType, stream, columns[c].ColumnName);
                }
                catch (Exception e)
                {
                    // unable to serialize the object as the data type defined, so keep the mask bit set
                    IceRow.SetBit(mask, c, true);
                    try
                    {
                        IceDbHostInfo.DbHost.LogException(e);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // write the current pointer in the stream, then move to the beginning overwrite the bit mask placeholder
            var ptr = stream.Position;
            stream.Position = offset;
            Serializer.Serialize(mask, stream);
            stream.Position = ptr;
        }

        /// <summary>
        /// Will read a series of byte values to update an existing Extension Row Values
        /// from ColumnValues array of objects
        /// The number of columns in the ext does NOT vary across rows in a table; so, the columns passed in must match the number of columns deserialized.
        /// </summary>
        /// <param name="columnValues">Values of columns in this row</param>
        /// <param name="columns">Collection of columns in this row NOTE: the column count must exactly match the defined number of columns in the row</param>
        /// <param name="stream"></param>
        internal static void DeserializeExtensionRow(Stream stream, object[] columnValues, IceColumnCollection columns)
        {
            var cols = columns.Count;
            var mask = Serializer.DeserializeBytes(stream);

            // The mask is read first and is assumed to hold at least one bit per column; a set bit
            // means no value follows for that column, so the stream position stays aligned only if
            // the writer skipped the same columns.
            for (var c = 0; c < cols; c++)
            {
                if (IceRow.GetBit(mask, c))
                {
                    columnValues[c] = null;
                    continue;
                }

                columnValues[c] = DeserializeColumnValue(stream, columns[c].DataType, columns[c].ColumnName);
            }
        }

        /// <summary>
        /// Serialize the dynamic column onto the stream
        /// </summary>
        internal static void SerializeColumnValue(object columnValue, Type tableColumnType, Stream stream, string columnName)
        {
            try
            {
                // Types outside the map, including enums and arrays, fall back to generic object
                // serialization, and the reader must use the same fallback for that type.
                if (SerializerMap.TryGetValue(tableColumnType, out var serFunc))
                {
                    serFunc(columnValue, stream);
                }
                else
                {
                    Serializer.SerializeObject(columnValue, stream);
                }
            }
            catch (Exception e)
            {
                // Wraps with the column name and type so the caller's log identifies which column
                // failed.
                throw new Exception(
                    $"Unable to serialize value {columnValue} as type {tableColumnType.Name} for the column {columnName}", e);
            }
        }

        /// <summary>
        /// Deserialize the column value from the database onto a common object pointer
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="tableColumnType">Data type for the column</param>
        /// <param name="columnName">Name of the column</param>
        /// <returns></returns>
        internal static object DeserializeColumnValue(Stream stream, Type tableColumnType, string columnName)
        {
            try
            {
                // Any read failure yields null after logging; the stream position after a failure
                // is whatever the failed read left, so later columns may misread.
                return DeserializerMap.TryGetValue(tableColumnType, out var deserFunc)
                           ? deserFunc(stream)
                           : Serializer.DeserializeObject(stream);
            }
            catch (Exception e)
            {
                try
                {
                    IceDbHostInfo.DbHost.LogException(new Exception("Unable to deserialize " + tableColumnType.Name + " for the column " + columnName, e));
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        /// <summary>
        /// The column array must match the one used when writing, in count, order and type, or
        /// values are assigned to the wrong columns.
        /// </summary>
        internal static void DeserializeRowExtendedFields<TRow>(TRow row, ExtendedColumn[] extendedColumns, Stream stream) where TRow : IceRow, new()
        {
            var count = extendedColumns.Length;
            var mask = Serializer.DeserializeBytes(stream);

            //now the fields, we skip null columns
            for (var i = 0; i < count; i++)
            {
                if (IceRow.GetBit(mask, i))
                {
                    continue;
                }

                // A value that failed to deserialize is stored as null rather than skipped.
                var val = DeserializeColumnValue(stream, extendedColumns[i].ColumnType, extendedColumns[i].ColumnName);
                ((TempRowBase)row)[extendedColumns[i].ColumnName] = val == DBNull.Value ? null : val;
            }
        }
    }
}
