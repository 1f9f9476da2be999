namespace Brironix.DMT.Lib.Helpers
{
    /// <summary>
    /// Values of the CryptographyRegime setting of a .sysconfig file, named as the core library's
    /// Brironix.Security.Cryptography.RegimeSetting values.
    /// </summary>
    public static class CryptographyConstants
    {
        public const string None = "None";

        public const string Fips = "Fips";
    }
}
