namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception used to inform client they do not have appropriate rights.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class SecurityAccessException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityAccessException"/> class.
        /// </summary>
        public SecurityAccessException()
        {
            // Public so the client sees the access-rights failure; every constructor sets it.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityAccessException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public SecurityAccessException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityAccessException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public SecurityAccessException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }
    }
}
