/*
 * Business-object exception for failed data validation. Each constructor forwards to the matching
 * BusinessObjectException constructor, so a message naming the given table, column and row is
 * recorded for SetErrors. The table and column forms pass a null inner exception and Guid.Empty
 * for a missing row, and every constructor sets the classification to Public again after the base
 * runs.
 */
using System;

namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class DataValidationException : BusinessObjectException
    {
        public DataValidationException()
        {
            Classification = ExceptionClassification.Public;
        }

        public DataValidationException(String message)
            : base(message)
        {
            Classification = ExceptionClassification.Public;
        }

        public DataValidationException(String message, Exception innerException)
            : base(message, innerException)
        {
            Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// A Guid.Empty row means SetErrors can only mark a one-row table or rows whose SysRowID
        /// equals the empty Guid.
        /// </summary>
        public DataValidationException(String message, String tableName)
            : base(message, tableName, null, System.Guid.Empty, null)
        {
            Classification = ExceptionClassification.Public;
        }

        public DataValidationException(String message, String tableName, String columnName)
            : base(message, tableName, columnName, System.Guid.Empty, null)
        {
            Classification = ExceptionClassification.Public;
        }

        public DataValidationException(String message, String tableName, String columnName, System.Guid rowID)
            : base(message, tableName, columnName, rowID, null)
        {
            Classification = ExceptionClassification.Public;
        }

        public DataValidationException(String message, String tableName, String columnName, System.Guid rowID, Exception innerException)
            : base(message, tableName, columnName, rowID, innerException)
        {
            Classification = ExceptionClassification.Public;
        }
    }
}
