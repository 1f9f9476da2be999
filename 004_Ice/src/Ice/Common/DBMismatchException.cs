/*
 * Exception for a mismatch between database and server versions. Each constructor builds or
 * receives a DBMismatchMessage that carries the database version, the server version and a
 * security-manager flag, and Init adds it as the one entry in ExceptionMessageList after marking
 * the exception Public with the DBMismatch type. CurrentSecurityManager reads the flag back from
 * that single entry.
 */
using System;
using Ice.Resources;

namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class DBMismatchException : BrironixTemplateException<DBMismatchMessage, ServerExceptionType, BrironixExceptionData>
    {

        public DBMismatchException(string message, string dbVersion, string serverVersion, bool securityManager)
            : base(message)
        {
            DBMismatchMessage exMsg = new DBMismatchMessage(message, dbVersion, serverVersion, securityManager);
            Init(exMsg);
        }

        public DBMismatchException(string message)
            : base(message)
        {
            // Empty versions are not stored by the message constructor, so DBVersion and
            // ServerVersion read back as "".
            DBMismatchMessage exMsg = new DBMismatchMessage(message, "", "", false);
            Init(exMsg);
        }

        internal DBMismatchException(DBMismatchMessage mismatchMessage)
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
                // The flag is read only when exactly one message is present; if more are added
                // later, false is returned.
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
