namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception Type for service parameter failures due to a null being passed
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class ServiceArgumentNullException : ExceptionBase
    {
        /// <summary>
        /// Gets the name of the parameter that caused the exception.
        /// </summary>
        public String ParamName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentNullException"/> class.
        /// </summary>
        public ServiceArgumentNullException()
        {
            // Public so the null-argument error reaches the client; every overload sets it
            // separately.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentNullException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ServiceArgumentNullException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentNullException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ServiceArgumentNullException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentNullException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="paramName">Name of the param.</param>
        public ServiceArgumentNullException(String message, String paramName)
            : base(message)
        {
            // ParamName has only a getter, so this and the overload below are the only places it
            // gets a value; otherwise it stays null.
            this.ParamName = paramName;
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentNullException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="innerException">The inner exception.</param>
        public ServiceArgumentNullException(String message, String paramName, Exception innerException)
            : base(message, innerException)
        {
            // Same as the two-argument overload, with the inner exception also kept by the base.
            this.ParamName = paramName;
            this.Classification = ExceptionClassification.Public;
        }
    }
}
