/*
 * Writes values to a stream in a compact binary form and reads them back. Each Serialize overload
 * has a matching DeserializeX reader. The pairs share no state. A reader must call the Deserialize
 * methods in the same order and for the same types the writer used, because only SerializeObject
 * puts a marker (its tag byte) in front of a value. Fixed-size values go through BitConverter and
 * Write, and every read goes through Read. The nullable overloads add one flag byte, written by
 * WriteHasValue and read by ReadHasValue, in front of the plain overload's bytes.
 */
namespace Ice.Utility
{
	using System;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Text;

	/// <summary>
	/// The binary (IDC) writer and reader used by the generated rows, the tables and the row
	/// serializer. Every value is written little-endian with a fixed size; strings and byte arrays
	/// carry a length (-1 for null) and nullable values a leading has-value byte, so each
	/// DeserializeX reads exactly what the matching Serialize wrote.
	/// </summary>
	public static class Serializer
	{
		/// <summary>
		/// Each tag is stored as one byte ahead of a SerializeObject value, so these numbers live
		/// in written streams. Changing or reusing a number makes existing data read back as a
		/// different type.
		/// </summary>
		private enum ObjectTag : byte
		{
			Null = 0,
			String = 1,
			Bytes = 2,
			Int32 = 3,
			Int64 = 4,
			Int16 = 5,
			Byte = 6,
			Char = 7,
			Boolean = 8,
			Decimal = 9,
			DateTime = 10,
			Guid = 11,
			Double = 12,
			Single = 13,
			Other = 255
		}

		#region Serialize

		/// <summary>
		/// Writes four bytes in BitConverter's byte order, which is the byte order of the running
		/// machine. DeserializeInt32 reads them back with the same converter.
		/// </summary>
		public static void Serialize(int value, Stream stream)
		{
			Write(BitConverter.GetBytes(value), stream);
		}

		public static void Serialize(short value, Stream stream)
		{
			Write(BitConverter.GetBytes(value), stream);
		}

		public static void Serialize(long value, Stream stream)
		{
			Write(BitConverter.GetBytes(value), stream);
		}

		public static void Serialize(byte value, Stream stream)
		{
			stream.WriteByte(value);
		}

		/// <summary>
		/// A char takes two bytes (its UTF-16 code unit) and is not UTF-8 encoded.
		/// </summary>
		public static void Serialize(char value, Stream stream)
		{
			Write(BitConverter.GetBytes(value), stream);
		}

		public static void Serialize(bool value, Stream stream)
		{
			stream.WriteByte(value ? (byte)1 : (byte)0);
		}

		/// <summary>
		/// decimal.GetBits gives four ints: the low, middle and high parts of the 96-bit integer,
		/// then the flags word holding sign and scale. A decimal therefore always takes 16 bytes,
		/// and DeserializeDecimal reads them in the same order.
		/// </summary>
		public static void Serialize(decimal value, Stream stream)
		{
			foreach (var part in decimal.GetBits(value))
			{
				Serialize(part, stream);
			}
		}

		public static void Serialize(double value, Stream stream)
		{
			Write(BitConverter.GetBytes(value), stream);
		}

		public static void Serialize(float value, Stream stream)
		{
			Write(BitConverter.GetBytes(value), stream);
		}

		public static void Serialize(Guid value, Stream stream)
		{
			// ToByteArray always returns 16 bytes, which matches the fixed 16 that DeserializeGuid
			// reads.
			Write(value.ToByteArray(), stream);
		}

		public static void Serialize(DateTime value, Stream stream)
		{
			// ToBinary keeps the DateTimeKind together with the ticks.
			Serialize(value.ToBinary(), stream);
		}

		/// <summary>
		/// Uses the same layout as Serialize(DateTime) and does not strip the time part, so the
		/// value read back equals the one written.
		/// </summary>
		public static void SerializeDate(DateTime value, Stream stream)
		{
			Serialize(value, stream);
		}

		public static void SerializeDate(DateTime? value, Stream stream)
		{
			// Resolves to the DateTime? overload, so a has-value byte comes first.
			Serialize(value, stream);
		}

		public static void Serialize(string value, Stream stream)
		{
			if (value == null)
			{
				// A length of -1 marks null, so null and an empty string (length 0 and no bytes)
				// read back as different values.
				Serialize(-1, stream);
				return;
			}

			// The length prefix counts UTF-8 bytes, not characters. For example, "é" is written
			// with length 2.
			var bytes = Encoding.UTF8.GetBytes(value);
			Serialize(bytes.Length, stream);
			Write(bytes, stream);
		}

		public static void Serialize(byte[] value, Stream stream)
		{
			if (value == null)
			{
				Serialize(-1, stream);
				return;
			}

			Serialize(value.Length, stream);
			Write(value, stream);
		}

		public static void Serialize(int? value, Stream stream)
		{
			// Null writes only the byte 0. A value writes 1 and then the value's bytes; for
			// example, 5 gives 01 05 00 00 00 on a little-endian machine.
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(short? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(long? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(byte? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(char? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(bool? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(decimal? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(Guid? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		public static void Serialize(DateTime? value, Stream stream)
		{
			if (WriteHasValue(value.HasValue, stream)) Serialize(value.Value, stream);
		}

		/// <summary>
		/// Writes a value of any type with a leading type tag, so DeserializeObject can read it
		/// back without knowing the type. Types without a tag of their own go through the binary
		/// formatter.
		/// </summary>
		public static void SerializeObject(object value, Stream stream)
		{
			switch (value)
			{
				case null:
				// DBNull shares the Null tag, so it reads back as null, not as DBNull.Value.
				case DBNull _:
					stream.WriteByte((byte)ObjectTag.Null);
					break;
				case string s:
					stream.WriteByte((byte)ObjectTag.String);
					Serialize(s, stream);
					break;
				case byte[] b:
					stream.WriteByte((byte)ObjectTag.Bytes);
					Serialize(b, stream);
					break;
				// Each case writes its tag and then calls the plain overload, and
				// DeserializeObject switches on the same tag. For example, a boxed int 7 becomes
				// tag 3 plus four bytes. A boxed enum does not match this case and falls through
				// to the formatter.
				case int i:
					stream.WriteByte((byte)ObjectTag.Int32);
					Serialize(i, stream);
					break;
				case long l:
					stream.WriteByte((byte)ObjectTag.Int64);
					Serialize(l, stream);
					break;
				case short sh:
					stream.WriteByte((byte)ObjectTag.Int16);
					Serialize(sh, stream);
					break;
				case byte by:
					stream.WriteByte((byte)ObjectTag.Byte);
					Serialize(by, stream);
					break;
				case char c:
					stream.WriteByte((byte)ObjectTag.Char);
					Serialize(c, stream);
					break;
				case bool bo:
					stream.WriteByte((byte)ObjectTag.Boolean);
					Serialize(bo, stream);
					break;
				case decimal d:
					stream.WriteByte((byte)ObjectTag.Decimal);
					Serialize(d, stream);
					break;
				case DateTime dt:
					stream.WriteByte((byte)ObjectTag.DateTime);
					Serialize(dt, stream);
					break;
				case Guid g:
					stream.WriteByte((byte)ObjectTag.Guid);
					Serialize(g, stream);
					break;
				case double db:
					stream.WriteByte((byte)ObjectTag.Double);
					Serialize(db, stream);
					break;
				case float f:
					stream.WriteByte((byte)ObjectTag.Single);
					Serialize(f, stream);
					break;
				default:
					// Any other type is written as formatter bytes behind a length, so the reader
					// can hand exactly those bytes to a fresh formatter. A type BinaryFormatter
					// cannot serialize makes this call throw, after the tag byte has already been
					// written.
					stream.WriteByte((byte)ObjectTag.Other);
					using (var buffer = new MemoryStream())
					{
						new BinaryFormatter().Serialize(buffer, value);
						Serialize(buffer.ToArray(), stream);
					}
					break;
			}
		}

		#endregion

		#region Deserialize

		public static int DeserializeInt32(Stream stream)
		{
			// Reads exactly the four bytes the int overload wrote. A stream that ends early throws
			// EndOfStreamException from Read.
			return BitConverter.ToInt32(Read(stream, 4), 0);
		}

		public static short DeserializeInt16(Stream stream)
		{
			return BitConverter.ToInt16(Read(stream, 2), 0);
		}

		public static long DeserializeInt64(Stream stream)
		{
			return BitConverter.ToInt64(Read(stream, 8), 0);
		}

		public static byte DeserializeByte(Stream stream)
		{
			return Read(stream, 1)[0];
		}

		public static char DeserializeChar(Stream stream)
		{
			return BitConverter.ToChar(Read(stream, 2), 0);
		}

		public static bool DeserializeBoolean(Stream stream)
		{
			// Any nonzero byte counts as true, not only the 1 the writer uses.
			return Read(stream, 1)[0] != 0;
		}

		public static decimal DeserializeDecimal(Stream stream)
		{
			var bits = new int[4];
			for (var i = 0; i < 4; i++)
			{
				bits[i] = DeserializeInt32(stream);
			}

			// The decimal constructor checks the flags word and throws ArgumentException when its
			// scale or reserved bits are invalid.
			return new decimal(bits);
		}

		public static double DeserializeDouble(Stream stream)
		{
			return BitConverter.ToDouble(Read(stream, 8), 0);
		}

		public static float DeserializeSingle(Stream stream)
		{
			return BitConverter.ToSingle(Read(stream, 4), 0);
		}

		public static Guid DeserializeGuid(Stream stream)
		{
			return new Guid(Read(stream, 16));
		}

		public static DateTime DeserializeDateTime(Stream stream)
		{
			return DateTime.FromBinary(DeserializeInt64(stream));
		}

		public static string DeserializeString(Stream stream)
		{
			var length = DeserializeInt32(stream);
			// Any negative length gives null, not only -1.
			if (length < 0)
			{
				return null;
			}

			return Encoding.UTF8.GetString(Read(stream, length));
		}

		public static byte[] DeserializeBytes(Stream stream)
		{
			var length = DeserializeInt32(stream);
			if (length < 0)
			{
				return null;
			}

			return Read(stream, length);
		}

		public static int? DeserializeNullableInt32(Stream stream)
		{
			// Reads the has-value byte first, so the data must come from the matching nullable
			// overload. If a plain int had been written here, its first byte would be taken as the
			// flag.
			return ReadHasValue(stream) ? DeserializeInt32(stream) : (int?)null;
		}

		public static short? DeserializeNullableInt16(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeInt16(stream) : (short?)null;
		}

		public static long? DeserializeNullableInt64(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeInt64(stream) : (long?)null;
		}

		public static byte? DeserializeNullableByte(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeByte(stream) : (byte?)null;
		}

		public static char? DeserializeNullableChar(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeChar(stream) : (char?)null;
		}

		public static bool? DeserializeNullableBoolean(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeBoolean(stream) : (bool?)null;
		}

		public static decimal? DeserializeNullableDecimal(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeDecimal(stream) : (decimal?)null;
		}

		public static Guid? DeserializeNullableGuid(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeGuid(stream) : (Guid?)null;
		}

		public static DateTime? DeserializeNullableDateTime(Stream stream)
		{
			return ReadHasValue(stream) ? DeserializeDateTime(stream) : (DateTime?)null;
		}

		/// <summary>
		/// Reads a value written by SerializeObject.
		/// </summary>
		public static object DeserializeObject(Stream stream)
		{
			// Casting any byte to the enum succeeds, so a byte with no named tag reaches the
			// default case and throws.
			var tag = (ObjectTag)DeserializeByte(stream);
			switch (tag)
			{
				case ObjectTag.Null:
					return null;
				case ObjectTag.String:
					return DeserializeString(stream);
				case ObjectTag.Bytes:
					return DeserializeBytes(stream);
				case ObjectTag.Int32:
					return DeserializeInt32(stream);
				case ObjectTag.Int64:
					return DeserializeInt64(stream);
				case ObjectTag.Int16:
					return DeserializeInt16(stream);
				case ObjectTag.Byte:
					return DeserializeByte(stream);
				case ObjectTag.Char:
					return DeserializeChar(stream);
				case ObjectTag.Boolean:
					return DeserializeBoolean(stream);
				case ObjectTag.Decimal:
					return DeserializeDecimal(stream);
				case ObjectTag.DateTime:
					return DeserializeDateTime(stream);
				case ObjectTag.Guid:
					return DeserializeGuid(stream);
				case ObjectTag.Double:
					return DeserializeDouble(stream);
				case ObjectTag.Single:
					return DeserializeSingle(stream);
				case ObjectTag.Other:
					// Reads the length-prefixed formatter bytes written by the Other case of
					// SerializeObject and deserializes them from their own buffer, so the outer
					// stream is not read past them.
					using (var buffer = new MemoryStream(DeserializeBytes(stream)))
					{
						return new BinaryFormatter().Deserialize(buffer);
					}
				default:
					throw new InvalidDataException("Unknown value tag " + (byte)tag + " in the stream.");
			}
		}

		#endregion

		private static bool WriteHasValue(bool hasValue, Stream stream)
		{
			// The flag byte is written even for null, so the reader always has one byte to test.
			// Returning hasValue lets callers write the value inside the same if.
			stream.WriteByte(hasValue ? (byte)1 : (byte)0);
			return hasValue;
		}

		private static bool ReadHasValue(Stream stream)
		{
			return DeserializeBoolean(stream);
		}

		private static void Write(byte[] bytes, Stream stream)
		{
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <exception cref="EndOfStreamException">The stream ends before count bytes were read.</exception>
		private static byte[] Read(Stream stream, int count)
		{
			// Stream.Read may return fewer bytes than asked, so the loop keeps reading until count
			// bytes arrive, and 0 means the stream ended. For a count of 0 the loop is skipped and
			// an empty array is returned, which is how an empty string or byte array reads back.
			var bytes = new byte[count];
			var offset = 0;
			while (offset < count)
			{
				var read = stream.Read(bytes, offset, count - offset);
				if (read <= 0)
				{
					throw new EndOfStreamException();
				}

				offset += read;
			}

			return bytes;
		}
	}
}
