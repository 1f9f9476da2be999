namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception Type for service parameter failures
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class ServiceArgumentException : ExceptionBase
    {
        /// <summary>
        /// Gets the name of the parameter that caused the exception.
        /// </summary>
        public String ParamName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentException"/> class.
        /// </summary>
        public ServiceArgumentException()
        {
            // Public so the argument error reaches the client; each constructor repeats this
            // because no chaining is used.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ServiceArgumentException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ServiceArgumentException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="paramName">Name of the param.</param>
        public ServiceArgumentException(String message, String paramName)
            : base(message)
        {
            // ParamName is read-only, so only the two paramName overloads can set it; the others
            // leave it null.
            this.ParamName = paramName;
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceArgumentException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="innerException">The inner exception.</param>
        public ServiceArgumentException(String message, String paramName, Exception innerException)
            : base(message, innerException)
        {
            // The inner exception is passed to the base, and the parameter name is kept here.
            this.ParamName = paramName;
            this.Classification = ExceptionClassification.Public;
        }
    }
}
