namespace Ice.Common
{
    using System;

    /// <summary>
    /// Exception used to inform client of unsuccessful record location.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class RecordNotFoundException : BusinessObjectException
    {
        /// <summary>
        /// Used whenever no message is passed, including the table and field overload.
        /// </summary>
        private const String defaultMessage = "Record Not Found.";

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordNotFoundException"/> class.
        /// </summary>
        public RecordNotFoundException()
            : base(defaultMessage)
        {
            // Each constructor must call Init so that ExceptionType is always RecordNotFound,
            // whatever overload the server used.
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RecordNotFoundException(String message)
            : base(message)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordNotFoundException"/> class.
        /// </summary>
        /// <param name="businessObjectMessage">The business object message.</param>
        /// <param name="innerException">The inner exception.</param>
        public RecordNotFoundException(BusinessObjectMessage businessObjectMessage, Exception innerException)
            : base(businessObjectMessage, innerException)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordNotFoundException"/> class.
        /// </summary>
        /// <param name="table">Table Name</param>
        /// <param name="field">Field Name</param>
        public RecordNotFoundException(String table, String field)
            : base(defaultMessage, table, field, Guid.Empty, null)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordNotFoundException"/> class.
        /// </summary>
        /// <param name="table">Table Name</param>
        /// <param name="field">Field Name</param>
        public RecordNotFoundException(String message, String table, String field)
            : base(message, table, field, Guid.Empty, null)
        {
            Init();
        }

        /// <summary>
        /// Only the exception type is set here; classification is left to the business-object base.
        /// </summary>
        private void Init()
        {
            this.ExceptionType = ServerExceptionType.RecordNotFound;
        }

        /// <summary>
        /// The exception title
        /// </summary>
        public override String Title { get { return "Record Not Found Error"; } }
    }
}
