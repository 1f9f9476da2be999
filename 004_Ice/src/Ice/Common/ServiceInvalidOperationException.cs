namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception type for invalid operations rooted when an InvalidOperationException
    /// is caught on BrironixFaultFactory.GetDefaultFault.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class ServiceInvalidOperationException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceInvalidOperationException"/> class.
        /// </summary>
        public ServiceInvalidOperationException()
        {
            // Public classification so the client sees the invalid-operation message; each
            // constructor sets it.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceInvalidOperationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ServiceInvalidOperationException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceInvalidOperationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ServiceInvalidOperationException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }
    }
}
