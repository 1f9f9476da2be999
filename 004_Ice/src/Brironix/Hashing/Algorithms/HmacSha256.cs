namespace Brironix.Hashing.Algorithms
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;

#pragma warning disable CA1707 // Identifiers should not contain underscores
    /// <summary>
    /// HMAC whose hash name is set by reflection so it can be built on systems that do not enforce
    /// FIPS.
    /// </summary>
    public sealed class HmacSha256 : HMAC
#pragma warning restore CA1707 // Identifiers should not contain underscores
    {
        // Should be used only when Fips policy is enforced and the advanced implementation is used.
        private const string fipsSafeAlgorithmName = "System.Security.Cryptography.SHA256CryptoServiceProvider";
        private const BindingFlags searchFlags = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly FieldInfo hashNameFieldInfo;
        private static readonly Action<HMAC, string> hashNamePropertySetter;

        static HmacSha256()
        {
            // Under FIPS the reflection fields stay null and Create always returns the framework
            // HMACSHA256.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                // Do not access the HMAC's internal details when FIPS is allowed.
                return;
            }

            // HMAC has a private set-accessor on the property `HashName` but sets the field `m_hashName`
            // under the hood. Using `PropertyInfo` to access the setter throws an exception:
            // "The MethodInfo object must be a runtime MethodInfo object.". Accessing the field is
            // an option when Fips is not enforced.
            hashNameFieldInfo = typeof(HMAC).GetField("m_hashName", searchFlags);
            hashNamePropertySetter = (instance, hashName) =>
            {
                // When the field is absent on the running framework, the setter does nothing.
                hashNameFieldInfo?.SetValue(instance, hashName);
            };
        }

        public static HMAC Create(byte[] key, bool forceBaseImplementation = false)
        {
            // forceBaseImplementation gives the framework class even when FIPS is off.
            if (forceBaseImplementation || CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                return new HMACSHA256(key);
            }
            else
            {
                var hmac = new HmacSha256();

                // HashName is set first and the private field afterwards, so the stored name ends
                // as "SHA256" while the property setter has already run.
                hmac.HashName = fipsSafeAlgorithmName;
                hashNamePropertySetter(hmac, "SHA256");
                hmac.HashSizeValue = 256;
                hmac.Key = key;

                return hmac;
            }
        }
    }
}
