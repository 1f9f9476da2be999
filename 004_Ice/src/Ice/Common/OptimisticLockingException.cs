namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception used to inform the client of a conflict between clients while attempting to update data.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class OptimisticLockingException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptimisticLockingException"/> class.
        /// </summary>
        public OptimisticLockingException()
        {
            // Public so the client can report the update conflict; all three constructors must set
            // it.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimisticLockingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public OptimisticLockingException(String message)
            : base(message)
        {
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimisticLockingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public OptimisticLockingException(String message, Exception innerException)
            : base(message, innerException)
        {
            this.Classification = ExceptionClassification.Public;
        }
    }
}
