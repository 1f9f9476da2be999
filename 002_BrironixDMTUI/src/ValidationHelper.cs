namespace Brironix.DMT.UI
{
    /// <summary>
    /// Checks of values the user enters.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// The text file delimiters the DMT accepts: colon, semicolon, space, comma and equals.
        /// </summary>
        public static bool IsValidateDelimiter(char delimiter)
        {
            switch (delimiter)
            {
                case ':':
                case ';':
                case ' ':
                case ',':
                case '=':
                    return true;
                default:
                    return false;
            }
        }
    }
}
