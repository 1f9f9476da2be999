using System;
using System.Runtime.Serialization;
using Ice.Common;

namespace Ice
{
    /// <summary>
    /// Use this in Business Logic code to throw a business object exception with data table information.
    /// </summary>
    [Serializable, DataContract, ExceptionExcludeTrace]
    public class BLException : BusinessObjectException
    {
        #region Constructors

        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="businessObjectMessage">A message.

        /// <para><para>BusinessObjectMessage object that contains all the validation information.
        /// </para></returns>
        public BLException(BusinessObjectMessage businessObjectMessage) : base(businessObjectMessage)
        {
        }


        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="message">A message string.

        /// <para><para>Validation message to be used by the exception, use this when there is no data table information.
        /// </para></returns>
        public BLException(string message) : this(message, null, null, Guid.Empty, null)
        {
        }

        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="message">A message string.
        /// <param name="tableName">A tableName string.

        /// <para><para>Validation message to be used by the exception, use this when there is no data table information.

        /// <para><para>Name of the data table where the business object error has occurred.
        /// </para></returns>
        public BLException(string message, string tableName) : this(message, tableName, null, Guid.Empty, null)
        {
        }

        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="message">A message string.
        /// <param name="tableName">A tableName string.
        /// <param name="columnName">A columnName string.

        /// <para><para>Validation message to be used by the exception, use this when there is no data table information.

        /// <para><para>Name of the data table where the business object error has occurred.

        /// <para><para>Name of the data column where the business object error has occurred.
        /// </para></returns>
        public BLException(string message, string tableName, string columnName) : this(message, tableName, columnName, Guid.Empty, null)
        {
        }

        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="message">A message string.
        /// <param name="tableName">A tableName string.
        /// <param name="columnName">A columnName string.
        /// <param name="rowID">A rowID Guid.

        /// <para><para>Validation message to be used by the exception, use this when there is no data table information.

        /// <para><para>Name of the data table where the business object error has occurred.

        /// <para><para>Name of the data column where the business object error has occurred.

        /// <para><para>RowID where the business object error has occurred.
        /// </para></returns>
        public BLException(string message, string tableName, string columnName, System.Guid rowID) : this(message, tableName, columnName, rowID, null)
        {
        }

        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="message">A message string.
        /// <param name="tableName">A tableName string.
        /// <param name="columnName">A columnName string.
        /// <param name="rowID">A rowID Guid.
        /// <param name="innerException">A innerException Exception.

        /// <para><para>Validation message to be used by the exception, use this when there is no data table information.

        /// <para><para>Name of the data table where the business object error has occurred.

        /// <para><para>Name of the data column where the business object error has occurred.

        /// <para><para>RowID where the business object error has occurred.

        /// <para><para>Inner exception associated with the business object exception.
        /// </para></returns>
        public BLException(string message, string tableName, string columnName, System.Guid rowID, Exception innerException) : base(message, tableName, columnName, rowID, innerException)
        {
        }

        /// <summary>
        /// <para>Creates a new instance of BLException.

        /// <para><para>Use this in Business Logic code to throw a business object exception with data table information.

        /// <param name="message">A message string.
        /// <param name="innerException">A innerException Exception.

        /// <para><para>Validation message to be used by the exception, use this when there is no data table information.

        /// <para><para>Inner exception associated with the business object exception.
        /// </para></returns>
        public BLException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion

    }
}
