/*
 * Computes a 64- or 128-bit hash of bytes written through BufferWriter without keeping the whole
 * input in memory. Each time the ByteBuffer's 16-byte-multiple array fills, BufferFullCallback
 * mixes every 16-byte block into the running lanes h1 and h2 and counts the bytes. A Compute
 * method then mixes the whole blocks and the 1 to 15 leftover bytes still in the array, folds in
 * the total length and finalizes. Computing changes h1, h2, c1, c2 and the byte count, so a second
 * Compute call on the same writer returns a different value.
 */
namespace Brironix.Hashing
{
    using System;

    public class MurmurHash3Writer
    {
        private static readonly byte[] EndOfStringMarker = new byte[] { 254, 253, 254 };
        private readonly ByteBuffer bufferWriter;

        // Used as counter of hashable bytes.
        private int bytesProcessed;
        /// <summary>
        /// Two 64-bit lanes of hash state; they start from the seed and are updated once per block.
        /// </summary>
        private ulong h1;
        private ulong h2;

        // ReSharper disable InconsistentNaming
        private ulong c1 = 0x87c37b91114253d5L;
        /// <summary>
        /// Block multipliers; both are advanced after every block, so the same 16 bytes mix
        /// differently at different positions in the input.
        /// </summary>
        private ulong c2 = 0x4cf5ad432745937f;
        // ReSharper restore InconsistentNaming

        public MurmurHash3Writer(int minimumSize = 256, uint seed = 3314489979)
        {
            // Rounded up so the buffer always holds whole 16-byte blocks.
            int bufferSize = DetermineBufferSize(minimumSize);
            bufferWriter = new ByteBuffer(bufferSize, BufferFullCallback);
            // The seed is xored into both fixed starting values.
            h1 = 10621991767809651316UL ^ seed;
            h2 = 6371974587529090045UL ^ seed;
        }

        public ByteBuffer BufferWriter
        {
            get { return this.bufferWriter; }
        }

        /// <summary>
        /// Returns the low 32 bits of the finalized h1; the 64-bit variants return all of h1, and
        /// ComputeUInt128 also returns h2.
        /// </summary>
        public int ComputeInt32()
        {
            this.ComputeFinalValue();
            return unchecked((int)this.h1);
        }

        public uint ComputeUInt32()
        {
            this.ComputeFinalValue();
            return unchecked((uint)this.h1);
        }

        public long ComputeInt64()
        {
            this.ComputeFinalValue();
            return unchecked((long)this.h1);
        }

        public ulong ComputeUInt64()
        {
            this.ComputeFinalValue();
            return this.h1;
        }

        public ulong[] ComputeUInt128()
        {
            this.ComputeFinalValue();
            return new ulong[] { this.h1, this.h2 };
        }

        /// <summary>
        /// Rounds up to the next multiple of 16: 100 becomes 112, 256 stays 256, and values below 1
        /// throw.
        /// </summary>
        private static int DetermineBufferSize(int minimumSize)
        {
            if (minimumSize < 1)
            {
                throw new ArgumentException("The minimumSize must be a positive number.");
            }

            // Buffer size must be divisible by 16 without remainder
            return minimumSize % 16 != 0 ? (minimumSize / 16 + 1) * 16 : minimumSize;
        }

        /// <summary>
        /// Runs inside ByteBuffer when its array is full; because the size is a multiple of 16,
        /// every byte belongs to a whole block and nothing carries over to the next fill.
        /// </summary>
        private void BufferFullCallback()
        {
            this.bytesProcessed += this.bufferWriter.Buffer.Length;
            var numberBlocksToProcess = this.bufferWriter.Buffer.Length / 16;
            this.ProcessBlocks(numberBlocksToProcess);
        }

        private void ComputeFinalValue()
        {
            this.ProcessTail();
            this.FinalizeHash();
        }

        private void FinalizeHash()
        {
            // Adds the bytes left in the buffer, so bytesProcessed becomes the total written; that
            // length is folded into h2, then the lanes are cross-added and each is mixed by
            // xor-shifts and multiplies.
            this.bytesProcessed += this.bufferWriter.Length;
            this.h2 ^= (ulong)this.bytesProcessed;

            this.h1 += this.h2;
            this.h2 += this.h1;

            this.h1 ^= this.h1 >> 33;
            this.h1 *= 18397679294719823053UL;
            this.h1 ^= this.h1 >> 33;
            this.h1 *= 14181476777654086739UL;
            this.h1 ^= this.h1 >> 33;

            this.h2 ^= this.h2 >> 33;
            this.h2 *= 18397679294719823053UL;
            this.h2 ^= this.h2 >> 33;
            this.h2 *= 14181476777654086739UL;
            this.h2 ^= this.h2 >> 33;

            this.h1 += this.h2;
            this.h2 += this.h1;
        }

        /// <summary>
        /// Processes each block of 16-byte data stored in <see cref="BufferWriter"/>.
        /// </summary>
        /// <param name="blocksToProcess">Number of 16-byte blocks to process</param>
        private void ProcessBlocks(int blocksToProcess)
        {
#pragma warning disable SA1305 // Field names may not begin with underscore
            // The buffer is read as 64-bit words through conv; block i uses words 2i and 2i+1 as
            // k1 and k2.
            BytetoUInt64Converter conv = new BytetoUInt64Converter { Bytes = this.bufferWriter.Buffer };
            var _bufferAsUInts = conv.UInts;
#pragma warning restore SA1305 // Field names may not begin with underscore

            for (var block = 0; block < blocksToProcess; block++)
            {
                ulong k1 = _bufferAsUInts[(block * 2) + 0];
                ulong k2 = _bufferAsUInts[(block * 2) + 1];

                // k1 is scrambled into h1, then h2 is shift-xored before k2 is scrambled into it,
                // so each lane feeds the other.
                k1 *= this.c1;
                k1 ^= k1 >> 23;
                k1 *= this.c2;
                this.h1 ^= k1;
                this.h1 += this.h2;

                this.h2 ^= this.h2 >> 41;

                k2 *= this.c2;
                k2 ^= k2 >> 23;
                k2 *= this.c1;
                this.h2 ^= k2;
                this.h2 += this.h1;

                this.h1 = (this.h1 * 3) + 0x52dce729;
                this.h2 = (this.h2 * 3) + 0x38495ab5;
                this.c1 = (this.c1 * 5) + 0x7b7d159c;
                this.c2 = (this.c2 * 5) + 0x6bce6396;
            }
        }

        private void ProcessTail()
        {
            // Whole blocks still in the partly filled buffer are mixed first, because the callback
            // only fires when the array is full.
            var blocksToProcess = this.bufferWriter.Length / 16;
            if (blocksToProcess > 0)
            {
                this.ProcessBlocks(blocksToProcess);
            }

            ulong k1 = 0;
            ulong k2 = 0;

            var idx = blocksToProcess * 16;

            var remaining = this.bufferWriter.Buffer;
            var tailLength = this.bufferWriter.Length - idx;
            // An empty tail, when the length is a multiple of 16, needs no mixing; 15 is the
            // largest tail possible.
            if (tailLength < 1 || tailLength > 15)
            {
                return;
            }

            // Tail bytes are packed starting from the first into the highest positions used: with
            // 3 bytes b0, b1, b2, k1 becomes b0<<16 | b1<<8 | b2. With more than 8 bytes, the
            // first tailLength-8 go into k2 and the last 8 into k1.
            if (tailLength >= 15)
                k2 ^= (ulong)remaining[idx++] << 48;
            if (tailLength >= 14)
                k2 ^= (ulong)remaining[idx++] << 40;
            if (tailLength >= 13)
                k2 ^= (ulong)remaining[idx++] << 32;
            if (tailLength >= 12)
                k2 ^= (ulong)remaining[idx++] << 24;
            if (tailLength >= 11)
                k2 ^= (ulong)remaining[idx++] << 16;
            if (tailLength >= 10)
                k2 ^= (ulong)remaining[idx++] << 8;
            if (tailLength >= 9)
                k2 ^= remaining[idx++];
            if (tailLength >= 8)
                k1 ^= (ulong)remaining[idx++] << 56;
            if (tailLength >= 7)
                k1 ^= (ulong)remaining[idx++] << 48;
            if (tailLength >= 6)
                k1 ^= (ulong)remaining[idx++] << 40;
            if (tailLength >= 5)
                k1 ^= (ulong)remaining[idx++] << 32;
            if (tailLength >= 4)
                k1 ^= (ulong)remaining[idx++] << 24;
            if (tailLength >= 3)
                k1 ^= (ulong)remaining[idx++] << 16;
            if (tailLength >= 2)
                k1 ^= (ulong)remaining[idx++] << 8;
            k1 ^= remaining[idx++];

            // The tail is mixed exactly like a block, including the update of c1 and c2.
            k1 *= this.c1;
            k1 ^= k1 >> 23;
            k1 *= this.c2;
            this.h1 ^= k1;
            this.h1 += this.h2;

            this.h2 ^= this.h2 >> 41;

            k2 *= this.c2;
            k2 ^= k2 >> 23;
            k2 *= this.c1;
            this.h2 ^= k2;
            this.h2 += this.h1;

            this.h1 = (this.h1 * 3) + 0x52dce729;
            this.h2 = (this.h2 * 3) + 0x38495ab5;
            this.c1 = (this.c1 * 5) + 0x7b7d159c;
            this.c2 = (this.c2 * 5) + 0x6bce6396;
        }
    }
}
