using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Brironix.Security.Cryptography
{
    /// <summary>
    /// <see cref="RSACryptoServiceProvider"/> based class for Asymmetric encryption and decryption.
    /// </summary>
    public class AsymmetricProvider : IDisposable
    {
        /// <summary>
        /// Contains <see cref="RSACryptoServiceProvider"/> implementation of the current AsymmetricProvider.
        /// </summary>
        private readonly RSACryptoServiceProvider provider;

        /// <summary>
        /// Creates a <see cref="RSACryptoServiceProvider"/> with the default key size.
        /// </summary>
        public AsymmetricProvider()
        {
            // This instance's own key pair is created here. Only SignData uses it; Encrypt and
            // Decrypt take just its KeySize.
            this.provider = new RSACryptoServiceProvider();
        }

        /// <summary>
        /// Creates a <see cref="RSACryptoServiceProvider"/> with the specified key size.
        /// </summary>
        /// <param name="dwKeySize">Key size to be used.</param>
        public AsymmetricProvider(int dwKeySize)
        {
            this.provider = new RSACryptoServiceProvider(dwKeySize);
        }

        /// <summary>
        /// Gets the AsymmetricAlgorithm.
        /// </summary>
        public AsymmetricAlgorithm Algorithm
        {
            // This is the live provider. It is disposed along with this object, so don't use it
            // after Dispose. Its public key is what verifies signatures from SignData.
            get
            {
                return this.provider;
            }
        }

        /// <summary>
        /// Encrypts supplied data.
        /// Creates a <see cref="RSACryptoServiceProvider"/>, imports the supplied public key and encrypts data.
        /// </summary>
        /// <param name="plainText">The data to be encrypted.</param>
        /// <param name="publicKey">The public key to be used for encrypting, in XML format.</param>
        /// <returns>The encrypted data, converted to a Base64-encoded string.</returns>
        public string EncryptToBase64String(string plainText, string publicKey)
        {
            return Convert.ToBase64String(this.Encrypt(plainText, publicKey));
        }

        /// <summary>
        /// Encrypt supplied data.
        /// </summary>
        /// <param name="plainText">The data to be encrypted.</param>
        /// <param name="publicKey">The public key to be used for encrypting, in XML format.</param>
        /// <returns>The encrypted data.</returns>
        public byte[] Encrypt(string plainText, string publicKey)
        {
            // Create a new <see cref="RSACryptoServiceProvider"/> based on the existing <see cref="RSACryptoServiceProvider"/> settings.
            using (RSACryptoServiceProvider asyncProvider = new RSACryptoServiceProvider(this.provider.KeySize))
            {
                // Import public key stored as XML.
                asyncProvider.FromXmlString(publicKey);

                // Convert the plaintext data into bytes.
                byte[] plainBytes = Encoding.Unicode.GetBytes(plainText);

                // true selects OAEP padding, which Decrypt must match. The text is UTF-16, so each
                // char takes 2 bytes. OAEP here hashes with SHA-1, which limits a 2048-bit key to
                // 256 - 42 = 214 bytes, or 107 chars. Longer text makes Encrypt throw.
                return asyncProvider.Encrypt(plainBytes, true);
            }
        }

        /// <summary>
        /// Decrypt supplied data.
        /// </summary>
        /// <param name="cipherText">The data to be decrypted.</param>
        /// <param name="privateKey">The private key to be used for decrypting, in XML format.</param>
        /// <returns>The decrypted data.</returns>
        public string Decrypt(string cipherText, string privateKey)
        {
            // Convert the cipherText from a Base64-encoded string to bytes.
            var cipherBytes = Convert.FromBase64String(cipherText);

            // Input that is not valid Base64 makes FromBase64String throw a FormatException before
            // any key is imported.
            return this.Decrypt(cipherBytes, privateKey);
        }

        /// <summary>
        /// Decrypt supplied data.
        /// </summary>
        /// <param name="cipherBytes">The data to be decrypted.</param>
        /// <param name="privateKey">The private key to be used for decrypting, in XML format.</param>
        /// <returns>The decrypted data.</returns>
        public string Decrypt(byte[] cipherBytes, string privateKey)
        {
            // Create a new <see cref="RSACryptoServiceProvider"/> based on the existing <see cref="RSACryptoServiceProvider"/> settings.
            using (RSACryptoServiceProvider asyncProvider = new RSACryptoServiceProvider(this.provider.KeySize))
            {
                // Import private key stored as XML.
                asyncProvider.FromXmlString(privateKey);

                // Decrypt the data.
                byte[] plainBytes = asyncProvider.Decrypt(cipherBytes, true);

                // Convert the decrypted data from bytes to the plain text.
                return Encoding.Unicode.GetString(plainBytes);
            }
        }

        /// <summary>
        /// Sign data with the specified hash algorithm.
        /// </summary>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="hashAlgorithm">The hash algorithm to use</param>
        /// <returns>Digital signature for the <paramref name="dataToSign"/>.</returns>
        public byte[] SignData(byte[] dataToSign, Hashing.Algorithm hashAlgorithm = Hashing.Algorithm.Sha256)
        {
            // Signs with the key generated in the constructor, not one imported in Encrypt or
            // Decrypt.
            return SignData(this.provider, dataToSign, hashAlgorithm);
        }

        /// <summary>
        /// Sign data with <see cref="X509Certificate2"/> information using the specified hash algorithm.
        /// </summary>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="certificateInfo">The certificate information to use for signing.</param>
        /// <param name="hashAlgorithm">The hash algorithm to use</param>
        /// <returns>Digital signature for the <paramref name="dataToSign"/>.</returns>
        public static byte[] SignDataWithCertificate(
            byte[] dataToSign,
            X509Certificate2 certificateInfo,
            Hashing.Algorithm hashAlgorithm = Hashing.Algorithm.Sha256)
        {
            if (dataToSign == null)
            {
                throw new ArgumentNullException("dataToSign");
            }

            if (certificateInfo == null)
            {
                throw new ArgumentNullException("certificateInfo");
            }

            // The certificate's private key must be an RSACryptoServiceProvider. For any other key
            // type, or if there is none, the cast yields null and the signing call in SignData
            // throws.
            return SignData(certificateInfo.PrivateKey as RSACryptoServiceProvider, dataToSign, hashAlgorithm);
        }

        private static byte[] SignData(RSACryptoServiceProvider provider, byte[] dataToSign, Hashing.Algorithm hashAlgorithm)
        {
            // The hash object is disposed when signing returns, so each call creates its own.
            using (var hasher = Hashing.HashAlgorithmFactory.Create(hashAlgorithm))
            {
                return provider.SignData(dataToSign, hasher);
            }
        }

        /// <summary>
        /// Disposes of the AsymmetricProvider.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the AsymmetricProvider.
        /// Disposes of the <see cref="RSACryptoServiceProvider"/>.
        /// </summary>
        /// <param name="disposing">Indicating whether to dispose of managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of the RSACryptoServiceProvider.
                this.provider.Dispose();
            }
        }
    }
}
