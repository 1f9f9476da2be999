namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception used to inform the client that its access token was rejected (expired or invalid), so it should get a new token and call again.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class InvalidTokenException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidTokenException"/> class.
        /// </summary>
        public InvalidTokenException()
        {
            // Public so the client sees the token failure; every constructor sets it.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidTokenException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InvalidTokenException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidTokenException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public InvalidTokenException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }
    }
}
