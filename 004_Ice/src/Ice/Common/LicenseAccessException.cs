namespace Ice.Common
{
    using System;

    /// <summary>
    /// This exception is used to notify the client of an attempt to use a 
    /// functionality that is not included in the current license.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class LicenseAccessException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseAccessException"/> class.
        /// </summary>
        public LicenseAccessException()
        {
            // Public so the client can show the license message; each constructor sets it because
            // the base does not, as shown here.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseAccessException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public LicenseAccessException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseAccessException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public LicenseAccessException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }
    }
}
