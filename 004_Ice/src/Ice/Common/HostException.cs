namespace Ice.Common
{
    using System;

    /// <summary>
    /// Pseudo message used to override exception classification to "Restricted" without mapping or losing exception 
    /// types in internal hosted server code.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class HostException : ExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HostException"/> class.
        /// </summary>
        public HostException()
        {
            // Every constructor forces Restricted so the type can mark server-internal failures
            // without remapping them to another type.
            Classification = ExceptionClassification.Restricted;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public HostException(String message)
            : base(message)
        {
            Classification = ExceptionClassification.Restricted;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public HostException(String message, System.Exception innerException)
            : base(message, innerException)
        {
            Classification = ExceptionClassification.Restricted;
        }
    }
}
