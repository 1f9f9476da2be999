/*
 * Exception that holds a list of business-object messages, each of which can point at a table, a
 * column and a row, and copies those messages onto a DataSet as row or column errors. Constructors
 * that take plain text go through Init, which marks the exception Public, sets the business-logic
 * exception type and, unless told not to, wraps the text in an Error message added to
 * ExceptionMessageList. Constructors that take a ready-made BusinessObjectMessage add it directly
 * and skip Init. SetErrors is called afterwards with the DataSet whose tables the messages name.
 */
using System;
using System.Data;
using System.Linq;
using Ice.Resources;
using Brironix.ServiceModel.Resources;

namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class BusinessObjectException : BrironixTemplateException<BusinessObjectMessage, ServerExceptionType, BrironixExceptionData>
    {
        public BusinessObjectException()
        {
            // Even the parameterless form records one Error message, with empty text and no table,
            // field or row.
            Init("", null, null, Guid.Empty);
        }

        public BusinessObjectException(string message)
            : base(message)
        {
            Init(message, null, null, Guid.Empty);
        }

        public BusinessObjectException(string message, Exception innerException)
            : base(message, innerException)
        {
            Init(message, null, null, Guid.Empty);
        }

        /// <summary>
        /// Allows the creator to decide if the message should be created.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="createMessage"></param>
        public BusinessObjectException(string message, bool createMessage)
            : base(message)
        {
            // With createMessage false, Init only sets classification and type, so
            // ExceptionMessageList gets no entry here and any messages must be added afterwards.
            Init(message, null, null, System.Guid.Empty, createMessage);
        }

        public BusinessObjectException(BusinessObjectMessage businessObjectMessage)
            : base(businessObjectMessage.Data.Message)
        {
            // Init is not called on this path, so this class sets neither Classification nor
            // ExceptionType here.
            this.ExceptionMessageList.Add(businessObjectMessage);
        }

        public BusinessObjectException(BusinessObjectMessage businessObjectMessage, Exception innerException)
            : base(businessObjectMessage.Data.Message, innerException)
        {
            this.ExceptionMessageList.Add(businessObjectMessage);
        }

        public BusinessObjectException(string message, string tableName, string columnName, Guid rowID, Exception innerException)
            : base(message, innerException)
        {
            // Table, column and row go into the message so that SetErrors can later find the
            // DataRow and column to mark.
            this.Init(message, tableName, columnName, rowID);
        }

        /// <summary>
        /// createMessage defaults to true, so the bool constructor is the only one shown that can
        /// suppress the message.
        /// </summary>
        void Init(string message, string tableName, string columnName, Guid rowID, bool createMessage=true)
        {
            this.Classification = ExceptionClassification.Public;
            this.ExceptionType = ServerExceptionType.BLException;
            if( createMessage )
            {
                BusinessObjectMessage busMsg = new BusinessObjectMessage(message, tableName, columnName, rowID,
                                                                         BusinessObjectMessageType.Error, null, null,
                                                                         null);
                ExceptionMessageList.Add(busMsg);
            }
        }
        
        /// <summary>
        /// The businessObjectException is mapped into the dataSet.
        /// The DataSet.Tables are mapped into the data in the businessObjectException.  
        /// The table name is used as the DataSet table name, the rowID as the primary key of the table and the field and message as the DataTable columns name and rowError string.
        /// </summary>
        /// <param name="ds"></param>
        public void SetErrors(DataSet ds)
        {
            // A null DataSet has nothing to mark, so the call does nothing.
            if (ds == null)
            {
                return;
            }

            var bomList = ExceptionMessageList;
            // Each message is handled on its own; a message whose table is empty or absent from ds
            // is skipped.
            for (int bomIndex = 0; bomIndex < bomList.Count; bomIndex++)
            {
                DataTable tbl = null;
                if (!string.IsNullOrEmpty(bomList[bomIndex].Table) && ds.Tables.Contains(bomList[bomIndex].Table))
                {
                    tbl = ds.Tables[bomList[bomIndex].Table];
                }
                if (tbl != null)
                {
                    // An empty or null Field means the whole row gets the error (RowError) instead
                    // of a single column.
                    string col = bomList[bomIndex].Field; // could be null.

                    //optimial for 1 record DataSets
                    if (1 == tbl.Rows.Count)
                    {
                        DataRow row = tbl.Rows[0];

                        if (!string.IsNullOrEmpty(col))
                        {
                            row.SetColumnError(col, bomList[bomIndex].Message);
                        }
                        else
                        {
                            row.RowError = bomList[bomIndex].Message;
                        }
                    }
                    else
                    {
                        // For zero or several rows, rows are matched on SysRowID equal to the
                        // message's RowId text, and CurrentRows leaves out deleted rows; a table
                        // with no rows gives an empty match and nothing is marked.
                        DataRow[] rows = tbl.Select("SysRowID = '" + bomList[bomIndex].RowId.ToString() + "'", null,
                                                    DataViewRowState.CurrentRows);

                        // If several current rows share the SysRowID, each gets the same error.
                        foreach (DataRow row in rows)
                        {
                            if (!string.IsNullOrEmpty(col))
                            {
                                row.SetColumnError(col, bomList[bomIndex].Message);
                            }
                            else
                            {
                                row.RowError = bomList[bomIndex].Message;
                            }
                        }
                    }
                }
            }
        }

        public override string Title
        {
            // Both Title and Header are looked up from resources by key on every read.
            get { return Strings.GetString("BusinessLogicError"); }
        }

        public override string Header
        {
            get { return Strings.GetString("BusinessLayerException");  }
        }

    }
}
