/*
 * Collects bytes in a growable array sized in 256-byte blocks, appending single bytes, arrays,
 * ints low byte first, and strings as two bytes per char, low byte first. Add(string) follows the
 * chars with a three-byte marker and writes only that marker for null, while AddRaw writes nothing
 * for null. GetBytes returns a trimmed copy, and GetBuffer exposes the live array together with
 * the used length.
 */
using System;

namespace Brironix.Hashing
{
    public class ByteContainer
    {
        private const int BLOCK_SIZE = 256;

        private byte[] buffer;

        private int blockCount = 1;
        /// <summary>
        /// Next write position, which is also the number of bytes in use.
        /// </summary>
        private int ptr;

        public ByteContainer()
        {
            this.buffer = new byte[this.blockCount * BLOCK_SIZE];
        }

        public void Add(byte theByte)
        {
            this.GrowIfNeeded(1);
            this.buffer[this.ptr] = theByte;
            this.ptr += 1;
        }

        public void Add(string str)
        {
            this.AddRaw(str);
            this.Add(new byte[] { 254, 253, 254 });
        }

        public void AddRaw(string str)
        {
            if (str != null)
            {
                var j = 0;
                var strAry = new byte[str.Length * 2];
                var chars = str.ToCharArray();
                this.GrowIfNeeded(strAry.Length);
                foreach (var c in chars)
                {
                    strAry[j] = (byte)c;
                    j += 1;
                    strAry[j] = (byte)(c >> 8);
                    j += 1;
                }

                Buffer.BlockCopy(strAry, 0, this.buffer, this.ptr, strAry.Length);
                this.ptr += strAry.Length;
            }
        }

        public void Add(byte[] theBytes)
        {
            this.GrowIfNeeded(theBytes.Length);
            Buffer.BlockCopy(theBytes, 0, this.buffer, this.ptr, theBytes.Length);
            this.ptr += theBytes.Length;
        }

        public void Add(int theValue)
        {
            this.GrowIfNeeded(4);
            this.buffer[this.ptr] = (byte)theValue;
            this.ptr += 1;
            this.buffer[this.ptr] = (byte)(theValue >> 8);
            this.ptr += 1;
            this.buffer[this.ptr] = (byte)(theValue >> 16);
            this.ptr += 1;
            this.buffer[this.ptr] = (byte)(theValue >> 24);
            this.ptr += 1;
        }

        /// <summary>
        /// Returns the live array without copying it, and that array is replaced on the next
        /// growth. Callers must use only the first length bytes and must not keep the array across
        /// Add calls.
        /// </summary>
        internal byte[] GetBuffer(out int length)
        {
            length = this.ptr;
            return this.buffer;
        }

        public byte[] GetBytes()
        {
            var outAry = new byte[this.ptr];
            Buffer.BlockCopy(this.buffer, 0, outAry, 0, this.ptr);
            return outAry;
        }

        /// <summary>
        /// Adds enough whole blocks for the request and copies the used bytes across; e.g. with ptr
        /// at 200, 300 more bytes exceed 256, so 300/256+1 = 2 blocks are added, giving 768 bytes.
        /// </summary>
        private void GrowIfNeeded(int growthSize = 8)
        {
            if (this.ptr + growthSize > this.blockCount * BLOCK_SIZE)
            {
                var newGrowth = (growthSize / BLOCK_SIZE) + 1; //add at least one block, more if necessary
                this.blockCount += newGrowth;

                var tempAry = new byte[this.blockCount * BLOCK_SIZE];
                Buffer.BlockCopy(this.buffer, 0, tempAry, 0, this.ptr);
                this.buffer = tempAry;
            }
        }
    }
}
