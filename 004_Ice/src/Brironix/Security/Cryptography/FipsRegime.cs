using System;
using System.Configuration;
using Brironix.ServiceModel.Resources;
using Ice.Common;

namespace Brironix.Security.Cryptography
{
    using System.Security.Cryptography;

    /// <summary>
    /// Convenience methods for determining whether the current runtime enviroment is operating under a defined
    /// cryptographic regime or compliance situation and behaving accordingly
    /// </summary>
    public static class Regime
    {
        /// <summary>
        /// True only for the exact text "FIPS 140-2", ignoring case. A missing setting compares as
        /// null and gives false.
        /// </summary>
        internal static Func<bool> IsFipsRegimeFromConfiguration { get; set; } = () => string.Equals(
            ConfigurationManager.AppSettings["CryptographyRegime"],
            "FIPS 140-2",
            StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// This must stay above RegimeSetting. Static initializers run in textual order, and
        /// GetRegime invokes both delegates. RegimeSetting is computed once, so reassigning a
        /// delegate later does not change it unless RegimeSetting is also set.
        /// </summary>
        internal static Func<bool> CryptoConfigAllowsOnlyFipsAlgorithms { get; set; } =
            () => System.Security.Cryptography.CryptoConfig.AllowOnlyFipsAlgorithms;

        /// <summary>
        /// Gets the currently-applicable regime setting
        /// </summary>
        public static RegimeSetting RegimeSetting { get; internal set; } = GetRegime();

        /// <summary>
        /// If the current environment supports a regime setting that matches <paramref name="regimeSetting"/>, throws
        /// an exceptoin
        /// </summary>
        /// <param name="regimeSetting"></param>
        public static void AssertNotEnabled(RegimeSetting regimeSetting)
        {
            // This throws when the given setting equals the current one. Passing
            // RegimeSetting.None therefore throws whenever no regime is active.
            if (regimeSetting == RegimeSetting)
            {
                throw new SecurityAccessException(Strings.RegimeEnabledException(TranslateRegimeSettingName(regimeSetting)));
            }
        }

        /// <summary>
        /// If the current environment supports a regime setting that matches <paramref name="regimeSetting"/>, throws
        /// an exceptoin
        /// </summary>
        /// <param name="regimeSetting"></param>
        public static void AssertNotEnabled(RegimeSetting regimeSetting, string featureName)
        {
            if (regimeSetting == RegimeSetting)
            {
                throw new SecurityAccessException(Strings.RegimeEnabledExceptionForFeature(TranslateRegimeSettingName(regimeSetting), featureName));
            }
        }

        internal static RegimeSetting GetRegime()
        {
            // Either source alone puts the process under FIPS.
            if (IsFipsRegimeFromConfiguration.Invoke() || CryptoConfigAllowsOnlyFipsAlgorithms.Invoke())
            {
                return RegimeSetting.Fips;
            }
            return RegimeSetting.None;
        }

        internal static string TranslateRegimeSettingName(RegimeSetting regimeSetting)
        {
            // Any value other than Fips is reported as "None".
            if (regimeSetting == RegimeSetting.Fips)
                return Strings.RegimeFips;
            else
                return Strings.RegimeNone;
        }
    }

    public class ScopedEncryptionProvider
    {
        /// <summary>
        /// CurrentUser means only the same Windows user can decrypt. Encrypt and Decrypt must also
        /// be given the same entropy.
        /// </summary>
        const DataProtectionScope defaultScope = DataProtectionScope.CurrentUser;

        public static byte[] Encrypt(string data, string entropy = null, DataProtectionScope scope = defaultScope)
        {
            // Text and entropy are encoded as UTF-16, and DecryptToString decodes with the same
            // encoding. Bytes protected with another encoding will not round-trip as text.
            var dataBytes = GetBytes(data);
            var entropyBytes = GetBytes(entropy);
            return Encrypt(dataBytes, entropyBytes, scope);
        }

        public static byte[] Encrypt(byte[] data, byte[] entropy = null, DataProtectionScope scope = defaultScope)
        {
            return System.Security.Cryptography.ProtectedData.Protect(data, entropy, scope);
        }

        public static string DecryptToString(byte[] encryptedBytes, string entropy = null, DataProtectionScope scope = defaultScope)
        {
            var entropyBytes = GetBytes(entropy);
            var decryptedBytes = Decrypt(encryptedBytes, entropyBytes, scope);
            return System.Text.Encoding.Unicode.GetString(decryptedBytes);
        }

        public static byte[] Decrypt(byte[] encryptedBytes, byte[] entropy = null, DataProtectionScope scope = defaultScope)
        {
            return System.Security.Cryptography.ProtectedData.Unprotect(encryptedBytes, entropy, scope);
        }

        static byte[] GetBytes(string data)
        {
            // Null is kept so that no entropy is passed, rather than an empty array.
            if (data == null)
                return null;
            else
                return System.Text.Encoding.Unicode.GetBytes(data);
        }

    }

    /// <summary>
    /// Factory class for consistently returning instances of classes derived
    /// from <see cref="SymmetricAlgorithm"/>.
    /// </summary>
    public class SymmetricAlgorithmFactory
    {
        /// <summary>
        /// Returns an instance of a specified symmetric algorithm.
        /// </summary>
        /// <param name="algorithm">Instance to return.</param>
        /// <returns>An instance of the specified symmetric algorithm.</returns>
        public static SymmetricAlgorithm Create(SymmetricCryptoAlgorithm algorithm)
        {
            // Any other enum value throws InvalidEnumArgumentException.
            switch (algorithm)
            {
                case SymmetricCryptoAlgorithm.Des:
                    return DES.Create();
                case SymmetricCryptoAlgorithm.TripleDes:
                    return TripleDES.Create();
                case SymmetricCryptoAlgorithm.Aes:
                    return Aes.Create();
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("algorithm", (int)algorithm, typeof(SymmetricCryptoAlgorithm));
            }
        }
    }
}
