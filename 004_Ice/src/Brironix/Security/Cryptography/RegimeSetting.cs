namespace Brironix.Security.Cryptography
{
    /// <summary>
    /// Specifies the cryptography type.
    /// </summary>
    public enum RegimeSetting 
    {
        /// <summary>
        /// No encryption.
        /// </summary>
        None,

        /// <summary>
        /// FIPS 140-1 encryption.
        /// </summary>
        Fips,
    }
}
