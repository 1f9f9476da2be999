namespace Ice.Common
{
    using System;

    /// <summary>
    /// Security exception for when restricted sql statements were detected.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class SqlSecurityException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlSecurityException"/> class.
        /// </summary>
        public SqlSecurityException()
        {
            // Restricted is one of the two types IsRestrictedException detects, so these errors
            // stay internal; every constructor sets it.
            this.Classification = ExceptionClassification.Restricted;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlSecurityException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public SqlSecurityException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Restricted;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlSecurityException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public SqlSecurityException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Restricted;
        }
    }
}
