namespace Brironix.Hashing
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Specifies the message digest (hashing) algorithm.
    /// </summary>
    public enum Algorithm
    {
        /// <summary>
        /// SHA-1 Hash function.
        /// </summary>
        [Obsolete("SHA-1 is not secure. Use SHA-2 instead.")]
        Sha1 = 0,

        /// <summary>
        /// SHA-256 Hash function.
        /// </summary>
        Sha256,

        /// <summary>
        /// SHA-384 Hash function.
        /// </summary>
        Sha384,

        /// <summary>
        /// SHA-512 Hash function.
        /// </summary>
        Sha512,

        /// <summary>
        ///  Hash-based message authentication code (HMAC) with the SHA-256 hash function
        /// </summary>
        HmacSha256,
    }

    /// <summary>
    /// Auxillery class to encapsulate cryptographic routines.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct BytetoUInt64Converter
    {
        /// <summary>
        /// Byte array.
        /// </summary>
        [FieldOffset(0)]
        public Byte[] Bytes;

        /// <summary>
        /// Unsigned 64-bit integer array.
        /// </summary>
        [FieldOffset(0)]
        public UInt64[] UInts;
    }
}
