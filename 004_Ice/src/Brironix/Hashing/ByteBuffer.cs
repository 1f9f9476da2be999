/*
 * Fills a fixed-size byte array from typed writes and hands each full array to a callback, then
 * starts over at offset zero. The callback runs synchronously inside whichever Write call fills
 * the last slot, so it must read Buffer at that moment, because the next writes overwrite it. Ints
 * are written low byte first, strings as their raw UTF-16 code units followed by a three-byte
 * marker, and byte arrays in chunks, so one long array can trigger several callbacks in a single
 * call. Between calls, length stays below BufferSize.
 */
namespace Brironix.Hashing
{
    using System;
    using System.Linq;

    public class ByteBuffer
    {
        /// <summary>
        /// Every string, null or empty included, is followed by these three bytes, so an empty
        /// string still adds three bytes and adjacent strings are separated.
        /// </summary>
        private static readonly byte[] EndOfStringMarker = new byte[] { 254, 253, 254 };
        private readonly byte[] buffer;
        private readonly Action bufferFullCallback;
        /// <summary>
        /// Count of bytes written since the last callback; it is set back to zero right after each
        /// callback returns.
        /// </summary>
        private int length;

        public ByteBuffer(int bufferSize, Action bufferFullCallback)
        {
            if (bufferSize < 1)
            {
                throw new ArgumentException("The bufferSize must be at least one byte.");
            }

            if (bufferFullCallback == null)
            {
                throw new ArgumentNullException(nameof(bufferFullCallback));
            }

            this.buffer = new byte[bufferSize];
            this.bufferFullCallback = bufferFullCallback;
        }

        public int BufferSize
        {
            get { return this.buffer.Length; }
        }

        public int Length
        {
            get { return this.length; }
        }

        internal byte[] Buffer
        {
            get { return this.buffer; }
        }

        public void Write(byte value)
        {
            this.buffer[this.length] = value;
            this.length += 1;
            // When this byte fills the last slot, the callback sees the full array before length
            // returns to zero.
            if (this.length >= this.buffer.Length)
            {
                this.bufferFullCallback();
                this.length = 0;
            }
        }

        /// <summary>
        /// Writes the entire array to the buffer.
        /// </summary>
        public void Write(byte[] value)
        {
            if (value != null)
            {
                this.WriteArrayInternal(value, value.Length);
            }
        }

        /// <summary>
        /// Writes up to <paramref name="count"/> bytes of <paramref name="value"/> to the buffer.
        /// </summary>
        public void Write(byte[] value, int count)
        {
            if (value != null)
            {
                // A count larger than the array is clamped to the array length; a negative count
                // writes nothing because WriteBytesInternal only loops while a positive number of
                // bytes remains.
                this.WriteArrayInternal(value, Math.Min(count, value.Length));
            }
        }

        public void Write(int value)
        {
            // With four or fewer bytes free, the int may reach the end of the array, so it goes
            // through Write(byte), which fires the callback at the exact byte that fills it; e.g.
            // with 3 bytes free, the first three bytes fill and flush the array and the fourth
            // lands at offset 0.
            if (this.buffer.Length - this.length <= sizeof(int))
            {
                this.Write((byte)value);
                this.Write((byte)(value >> 8));
                this.Write((byte)(value >> 16));
                this.Write((byte)(value >> 24));
            }
            else
            {
                // More than four bytes are free here, so these direct stores can never fill the
                // array and no callback check is needed.
                unchecked
                {
                    this.buffer[this.length++] = (byte)value;
                    this.buffer[this.length++] = (byte)(value >> 8);
                    this.buffer[this.length++] = (byte)(value >> 16);
                    this.buffer[this.length++] = (byte)(value >> 24);
                }
            }
        }

        public void Write(string value)
        {
            // A null or empty string writes only the end marker.
            if (!string.IsNullOrEmpty(value))
            {
                this.WriteStringInternal(value);
            }

            this.Write(EndOfStringMarker);
        }

        public void Write(Guid value)
        {
            this.Write(value.ToByteArray());
        }

        private unsafe void WriteArrayInternal(byte[] bytes, int numberBytesToCopy)
        {
            fixed (byte* arrayPtr = bytes)
            fixed (byte* bufferPtr = this.buffer)
            {
                this.WriteBytesInternal(arrayPtr, bufferPtr, numberBytesToCopy);
            }
        }

        private unsafe void WriteStringInternal(string value)
        {
            // Each char is copied as its two in-memory bytes, with no text encoding applied.
            int byteCount = value.Length * 2;
            fixed (char* strPtr = value)
            {
                var bytePtr = (byte*)strPtr;
                fixed (byte* bufferPtr = this.buffer)
                {
                    this.WriteBytesInternal(bytePtr, bufferPtr, byteCount);
                }
            }
        }

        private unsafe void WriteBytesInternal(byte* sourcePtr, byte* bufferPtr, int numberBytesToCopy)
        {
            int sourceByteCopyIndex = 0;
            int bytesRemainingToCopy = numberBytesToCopy;
            while (bytesRemainingToCopy > 0)
            {
                // Each pass copies at most the free space; when a pass fills the array, the
                // callback runs and copying resumes at offset 0. Example: size 16, length 10, 20
                // bytes to copy: 6 bytes fill and flush the array, then 14 bytes leave length at
                // 14.
                int spaceAvailable = this.buffer.Length - this.length;
                int numberBytesCopied = Math.Min(bytesRemainingToCopy, spaceAvailable);
                this.CopyBytes(sourcePtr + sourceByteCopyIndex, bufferPtr + this.length, numberBytesCopied);
                this.length += numberBytesCopied;
                bytesRemainingToCopy -= numberBytesCopied;
                sourceByteCopyIndex += numberBytesCopied;
                if (numberBytesCopied == spaceAvailable)
                {
                    this.bufferFullCallback();
                    this.length = 0;
                }
            }
        }

        /// <summary>
        /// Moves four ints per step while 16 or more bytes remain, then handles the 8, 4, 2 and 1
        /// byte leftovers; e.g. 27 bytes go as 16, then 8, then 2, then 1.
        /// </summary>
        private unsafe void CopyBytes(byte* sourceMemory, byte* destinationMemory, int byteCount)
        {
            while (byteCount >= 16)
            {
                *(int*)destinationMemory = *(int*)sourceMemory;
                *(int*)(destinationMemory + 4) = *(int*)(sourceMemory + 4);
                *(int*)(destinationMemory + 8) = *(int*)(sourceMemory + 8);
                *(int*)(destinationMemory + 12) = *(int*)(sourceMemory + 12);
                destinationMemory += 16;
                sourceMemory += 16;
                byteCount -= 16;
            }

            if (byteCount >= 8)
            {
                *(int*)destinationMemory = *(int*)sourceMemory;
                *(int*)(destinationMemory + 4) = *(int*)(sourceMemory + 4);
                destinationMemory += 8;
                sourceMemory += 8;
                byteCount -= 8;
            }

            if (byteCount >= 4)
            {
                *(int*)destinationMemory = *(int*)sourceMemory;
                destinationMemory += 4;
                sourceMemory += 4;
                byteCount -= 4;
            }

            if (byteCount >= 2)
            {
                *(short*)destinationMemory = *(short*)sourceMemory;
                destinationMemory += 2;
                sourceMemory += 2;
                byteCount -= 2;
            }

            if (byteCount >= 1)
            {
                *destinationMemory = *sourceMemory;
                destinationMemory += 1;
                sourceMemory += 1;
            }
        }
    }
}
