using System;

namespace Brironix.Security.Cryptography
{
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// An encryption service helper that simplifies symmetric encryption and 
    /// decryption using AES encryption with static key data for common 
    /// conxnection string encryption.
    /// </summary>
    public class Encryptor
    {
        /// <summary>
        /// 32 bytes, an AES-256 key.
        /// </summary>
        private static readonly byte[] defaultKey = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// 16 bytes, the AES block size.
        /// </summary>
        private static readonly byte[] defaultIV = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>Initializes a new instance of the Encryptor class.</summary>
        public Encryptor()
        {
        }

        /// <summary>
        /// Encrypts the input using AES then converts 
        /// the cipher bytes into a Base64 string for storage.
        /// </summary>
        /// <returns>The Base 64 encoded encrypted input.</returns>
        /// <param name="data">The clear text to encrypt.</param>
        public static string EncryptToBase64String(string data)
        {
            // The key and IV are fixed, so the same text always encrypts to the same Base64
            // string. This output can only be read back by DecryptToString or by Decrypt with the
            // same key and IV.
            return Convert.ToBase64String(Encrypt(data, defaultKey, defaultIV));
        }

        /// <summary>
        /// Decrypts the input using AES then converts 
        /// the cipher bytes into a string.
        /// </summary>
        /// <returns>The decrypted base 64 encrypted string.</returns>
        /// <param name="base64Data">The encrypted input.</param>
        public static string DecryptToString(string base64Data)
        {
            // Invalid Base64 throws FormatException before any decryption happens.
            return Decrypt(Convert.FromBase64String(base64Data), defaultKey, defaultIV);
        }

        /// <summary>
        /// Encrypt a string into a byte array.
        /// </summary>
        /// <param name="plainText">String to be encrypted.</param>
        /// <param name="key">The secret key to use for AES encryption.</param>
        /// <param name="iv">The initialization vector to use for AES encryption.</param>
        /// <returns>The encrypted byte array.</returns>
        public static byte[] Encrypt(string plainText, byte[] key, byte[] iv)
        {
            // Empty text is rejected with ArgumentNullException too, so "" cannot be encrypted.
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            byte[] encrypted;
            using (SymmetricAlgorithm crypto = SymmetricAlgorithmFactory.Create(SymmetricCryptoAlgorithm.Aes))
            {
                // The key and IV must be valid AES sizes: a 16, 24 or 32 byte key and a 16 byte
                // IV. Otherwise the setter throws CryptographicException.
                crypto.Key = key;
                crypto.IV = iv;
                ICryptoTransform encryptor = crypto.CreateEncryptor(crypto.Key, crypto.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter writes UTF-8 with no BOM, which the StreamReader in Decrypt
                        // reads back.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // This must follow disposal of the writer. Disposing it closes the
                        // CryptoStream, which writes the final padded block. With the default CBC
                        // and PKCS7 padding, 5 bytes of text give 16 cipher bytes and 16 bytes
                        // give 32.
                        encrypted = msEncrypt.ToArray();
                    }
                }

                return encrypted;
            }
        }

        /// <summary>
        /// Decrypt the encrypted cipher bytes into a string.
        /// </summary>
        /// <param name="cipherBytes">Byte array with the encrypted data.</param>
        /// <param name="key">The secret key to use for AES encryption.</param>
        /// <param name="iv">The initialization vector to use for AES encryption.</param>
        /// <returns>The decrypted string.</returns>
        public static string Decrypt(byte[] cipherBytes, byte[] key, byte[] iv)
        {
            // An empty array cannot hold a padded block and is rejected up front.
            if (cipherBytes == null || cipherBytes.Length == 0)
            {
                throw new ArgumentNullException("cipherBytes");
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            string plaintext;
            using (SymmetricAlgorithm crypto = SymmetricAlgorithmFactory.Create(SymmetricCryptoAlgorithm.Aes))
            {
                crypto.Key = key;
                crypto.IV = iv;
                ICryptoTransform decryptor = crypto.CreateDecryptor(crypto.Key, crypto.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherBytes))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // A wrong key or IV, or truncated input, normally fails the padding
                            // check and throws CryptographicException here.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }

                return plaintext;
            }
        }
    }
}
