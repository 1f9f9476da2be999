using System;
using Ice.Resources;
using Ice.Common;

namespace Ice.Common
{
    /// <summary>
    /// This exception is thrown when the Session.DB version does not match the Server DB version. 
    /// This would be true for both Multi-Tenant and Dedicated instanced customers. 
    /// </summary>
    [Serializable, ExceptionExcludeTrace]
    public class DBMismatchException2 : BrironixTemplateException<DBMismatchMessage, ServerExceptionType, BrironixExceptionData>
    {

        public DBMismatchException2(string message, string dbVersion, string serverVersion, bool securityManager)
            : base(message)
        {
            DBMismatchMessage exMsg = new DBMismatchMessage(message, dbVersion, serverVersion, securityManager);
            Init(exMsg);
        }

        public DBMismatchException2(string message)
            : base(message)
        {
            DBMismatchMessage exMsg = new DBMismatchMessage(message, "", "", false);
            Init(exMsg);
        }

        internal DBMismatchException2(DBMismatchMessage mismatchMessage)
            : base(mismatchMessage.Message)
        {
            Init(mismatchMessage);
        }

        void Init(DBMismatchMessage mismatchMessage)
        {
            this.Classification = ExceptionClassification.Public;
            this.ExceptionType = ServerExceptionType.DBMismatch;
            ExceptionMessageList.Add(mismatchMessage);
        }

        /// <summary>
        /// This flag is set if the logged in user was the security manager.
        /// </summary>
        public bool CurrentSecurityManager
        {
            get
            {
                // Reports false unless there is exactly one non-null message.
                if (ExceptionMessageList == null || 
                    (ExceptionMessageList.Count != 1) ||
                    (ExceptionMessageList[0] == null))
                {
                    return false;
                }
                else
                {
                    return ExceptionMessageList[0].SecurityManager;
                }
            }
        }

        public override string Title => Brironix.ServiceModel.Resources.Strings.DBMismatchException;
    }
}
