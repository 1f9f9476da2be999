namespace Brironix.Security.Cryptography
{
    /// <summary>
    /// Specifies the type of encryption to use.
    /// </summary>
    public enum SymmetricCryptoAlgorithm
    {
        /// <summary>
        /// Data Encryption Standard.
        /// </summary>
        Des,

        /// <summary>
        /// Triple = 3 X Data Encryption Standard.
        /// </summary>
        TripleDes,

        /// <summary>
        /// Advanced Encryption Standard
        /// </summary>
        Aes,
    }
}
