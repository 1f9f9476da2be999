/*
 * Maps an Algorithm value to a new .NET hash instance, which the caller owns and should dispose.
 * Only HmacSha256 uses the key; the one-argument overload passes an empty key, and any value not
 * listed throws InvalidEnumArgumentException.
 */
namespace Brironix.Hashing
{
    using System;
    using System.ComponentModel;
    using System.Security.Cryptography;

    public static class HashAlgorithmFactory
    {
        public static HashAlgorithm Create(Algorithm algorithm)
        {
            return Create(algorithm, Array.Empty<byte>());
        }

        public static HashAlgorithm Create(Algorithm algorithm, byte[] key)
        {
            switch (algorithm)
            {
                case Algorithm.Sha1:
                    return SHA1.Create();
                case Algorithm.Sha256:
                    return SHA256.Create();
                case Algorithm.Sha384:
                    return SHA384.Create();
                case Algorithm.Sha512:
                    return SHA512.Create();
                case Algorithm.HmacSha256:
                    return new HMACSHA256(key);
                default:
                    throw new InvalidEnumArgumentException();
            }
        }
    }
}
