using System;
using Brironix.Hashing;

namespace Brironix.Security.Cryptography.SHA
{
    using System.Security.Cryptography;
    using Algorithm = Brironix.Hashing.Algorithm;

    /// <summary>
    /// An hasing service helper that simplifies hash generation and 
    /// comparison.
    /// </summary>
    public class Hasher
    {
        /// <summary>
        /// Used by the Algorithm overloads when no algorithm is given.
        /// </summary>
        private const Algorithm defaultHashAlgorithm = Algorithm.Sha256;

        /// <summary>
        /// Computes a hash value given its string representation and hash algorithm.
        /// </summary>
        /// <param name="plainText">Input string to be hashed.</param>
        /// <param name="hashAlgorithmName">Hash algorithm name to be used.</param>
        /// <param name="saltBytes">Optional array of salt bytes to use.  If not provided, the salt bytes will be generated randomly.</param>
        /// <returns>Computed hash bytes, appended by the salt bytes.</returns>
        [Obsolete("Use the ComputeHash() overload that takes an Algorithm parameter.")]
        public static string ComputeHash(string plainText, string hashAlgorithmName, byte[] saltBytes = null)
        {
            // Names are matched ignoring case. An unknown or null name throws ArgumentException.
            var algorithm = GetHashAlgorithmName(hashAlgorithmName);
            return ComputeHash(plainText, algorithm, saltBytes);
        }

        /// <summary>
        /// Computes a hash value given its string representation and hash algorithm.
        /// </summary>
        /// <param name="plainText">Input string to be hashed.</param>
        /// <param name="hashAlgorithmName">Hash algorithm name to be used.</param>
        /// <param name="saltBytes">Optional array of salt bytes to use.  If not provided, the salt bytes will be generated randomly.</param>
        /// <returns>Computed hash bytes, appended by the salt bytes.</returns>

        public static string ComputeHash(string plainText, Algorithm hashAlgorithmName = defaultHashAlgorithm, byte[] saltBytes = null)
        {
            // If salt is not specified, generate it on the fly.
            if (saltBytes == null)
            {
                // Define the salt size.
                const int saltSize = 8;

                // Allocate a byte array, which will hold the salt.
                saltBytes = new byte[saltSize];

                // Initialize a random number generator.
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    // Fill the salt with cryptographically strong byte values.
                    rng.GetNonZeroBytes(saltBytes);
                }
            }

            // Convert plain text into a byte array.
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            byte[] plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (int i = 0; i < plainTextBytes.Length; i++)
            {
                // The hash input is the UTF-8 text followed by the salt. The output is the digest
                // followed by the same salt, in Base64. With SHA-256 and the generated 8-byte
                // salt, 32 + 8 = 40 bytes become 56 characters. A null salt gets 8 random non-zero
                // bytes; an empty array is taken as given, meaning no salt. A null plainText
                // throws from GetBytes.
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            }

            // Append salt bytes to the resulting array.
            for (int i = 0; i < saltBytes.Length; i++)
            {
                // The salt must sit after the digest in the output, because VerifyHash reads it
                // from there.
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];
            }

            // Because we support multiple hashing algorithms, we must define
            // hash object as a common (abstract) base class. We will specify the
            // actual hashing algorithm class later during object creation.
            using (HashAlgorithm hash = HashAlgorithmFactory.Create(hashAlgorithmName))
            {
                // Compute hash value of our plain text with appended salt.
                byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

                // Create array which will hold hash and original salt bytes.
                byte[] hashWithSaltBytes = new byte[hashBytes.Length +
                                                    saltBytes.Length];

                // Copy hash bytes into resulting array.
                for (int i = 0; i < hashBytes.Length; i++)
                    hashWithSaltBytes[i] = hashBytes[i];

                // Append salt bytes to the result.
                for (int i = 0; i < saltBytes.Length; i++)
                    hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

                // Convert result into a base64-encoded string.
                string hashValue = Convert.ToBase64String(hashWithSaltBytes);

                // Return the result.
                return hashValue;
            }
        }

        /// <summary>
        /// Compares a hash of the specified plain text value to a given hash
        /// value.
        /// </summary>
        /// <param name="plainText">Plain text to be verified against the specified hash.</param>
        /// <param name="hashValue">Base64-encoded hash value.</param>
        /// <param name="hashAlgorithmName">Hash algorithm name to be used.</param>
        /// <returns>If computed hash mathes the specified hash the function the return value is true; otherwise, the function returns false.</returns>
        [Obsolete("Use the VerifyHash() overload that takes an Algorithm parameter.")]
        public static bool VerifyHash(string plainText, string hashValue, string hashAlgorithmName)
        {
            var algorithm = GetHashAlgorithmName(hashAlgorithmName);
            return VerifyHash(plainText, hashValue, algorithm);
        }

        /// <summary>
        /// Compares a hash of the specified plain text value to a given hash
        /// value.
        /// </summary>
        /// <param name="plainText">Plain text to be verified against the specified hash.</param>
        /// <param name="hashValue">Base64-encoded hash value.</param>
        /// <param name="hashAlgorithmName">Hash algorithm name to be used.</param>
        /// <returns>If computed hash mathes the specified hash the function the return value is true; otherwise, the function returns false.</returns>
        public static bool VerifyHash(string plainText, string hashValue, Algorithm hashAlgorithmName = defaultHashAlgorithm)
        {
            // The stored value is rehashed with its own salt and the two Base64 strings are
            // compared. The algorithm must be the one used to create the hash.
            byte[] hashWithSaltBytes;

            // Null or malformed Base64 gives false; an unknown algorithm still throws below.
            try
            {
                // Convert base64-encoded hash value into a byte array.
                hashWithSaltBytes = Convert.FromBase64String(hashValue);
            }
            catch
            {
                return false;
            }

            // We must know size of hash (without salt).
            int hashSizeInBytes;

            // Size of hash is based on the specified algorithm.
            switch (hashAlgorithmName)
            {
                // These are the digest lengths: 160, 256, 384 and 512 bits. Every byte after them
                // is taken as salt, so any salt length verifies. A value exactly the digest length
                // means an empty salt.
                case Algorithm.Sha1:
                    hashSizeInBytes = 20;
                    break;

                case Algorithm.Sha256:
                    hashSizeInBytes = 32;
                    break;

                case Algorithm.Sha384:
                    hashSizeInBytes = 48;
                    break;

                case Algorithm.Sha512:
                    hashSizeInBytes = 64;
                    break;

                default:
                    throw new ArgumentException(String.Format("Invalid algorithm \"{0}\".", hashAlgorithmName), "hashAlgorithmName");
            }

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold the original salt bytes retrieved from hash.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length - hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            // Compute a new hash string.
            string expectedHashString =
                ComputeHash(plainText, hashAlgorithmName, saltBytes);

            // If the computed hash matches the specified hash,
            // the plain text value must be correct.
            return (hashValue == expectedHashString);
        }

        [Obsolete]
        private static Algorithm GetHashAlgorithmName(string hashAlgorithmName)
        {
            // Null becomes "" so the default case reports it as an invalid name instead of
            // throwing NullReferenceException.
            if (hashAlgorithmName == null) hashAlgorithmName = "";
            // Matched after uppercasing, so "sha256" is accepted but "SHA-256" is not.
            switch (hashAlgorithmName.ToUpperInvariant())
            {
                case "SHA1":
                    return Algorithm.Sha1;
                case "SHA256":
                    return Algorithm.Sha256;
                case "SHA384":
                    return Algorithm.Sha384;
                case "SHA512":
                    return Algorithm.Sha512;
                default:
                    throw new ArgumentException("Invalid algorithm \"" + hashAlgorithmName + "\".", nameof(hashAlgorithmName));
            }
        }
    }
}
