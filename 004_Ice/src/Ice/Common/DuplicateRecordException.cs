using System;

namespace Ice.Common
{
	/// <summary>
    /// A DuplicateRecordException is generated when the framework prevents the saving of
    /// a duplicate record.
    /// 
    /// This is most typically used when a DataAdapter Update() method results in an
    /// error since duplicate columns are not allowed.
    /// 
    /// A client should catch this exception and tell the user that the specified value is not
    /// allowed.
	/// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public class DuplicateRecordException : BusinessObjectException
	{
		/// <summary>
		/// Creates a new DuplicateRecordException
		/// 
		/// Use when you want to throw this exception
		/// </summary>
		/// <param name="message"></param>        
        public DuplicateRecordException(string message) : base(message)
        {
            Init();
        }

        /// <summary>
        /// No column name and an empty Guid are passed to the business object base.
        /// </summary>
        public DuplicateRecordException(string message, string tableName, Exception innerException) : base(message, tableName, null, System.Guid.Empty, innerException)
        {
            Init();
        }


        public DuplicateRecordException(string message, string tableName) : base(message, tableName, null, System.Guid.Empty, null)
        {
            Init();
        }

		/// <summary>
		/// Creates a new DuplicateRecordException
		/// 
		/// Used when you really only want the BusinessObjectMessage
		/// </summary>
		/// <param name="businessObjectMessage"></param>
		/// <param name="innerException"></param>
        public DuplicateRecordException(BusinessObjectMessage businessObjectMessage, Exception innerException) : base(businessObjectMessage, innerException)
        {
            Init();
        }

        /// <summary>
        /// The column name lets the client name which value was rejected.
        /// </summary>
        public DuplicateRecordException(string message, string tableName, string columnName) : base(message, tableName, columnName, System.Guid.Empty, null)
        {
            Init();
        }
       	        
		/// <summary>
        /// Sets the exception type.
		/// </summary>

        private void Init()
        {		
            // Every constructor ends here, so each one reports the DuplicateRecord kind whatever
            // it was given.
            ExceptionType = ServerExceptionType.DuplicateRecord;
        }

        /// <summary>
        /// Gets the title for display
        /// </summary>
		public override string Title { get { return "Duplicate Row Error";} }

	}
}
