using System;
using Brironix.ServiceModel.Resources;

namespace Ice.Common
{
    /// <summary>
    /// Exception thrown when the DBVersion is different than the version in the AppServer
    /// 
    /// Remote implementations need to create a DBMismatchException and throw
    /// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public class DBMismatchExceptionUser : BrironixTemplateException<DBMismatchMessageUser, ServerExceptionType, BrironixExceptionData>
    {
        /// <summary>
        /// Creates a new mismatch exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dbVersion"></param>
        /// <param name="serverVersion"></param>
        public DBMismatchExceptionUser(string message, string dbVersion, string serverVersion) : base(message)
        {
            // The message carries the versions into Data so that they travel in the fault's
            // DataList.
            DBMismatchMessageUser mismatchMessage = new DBMismatchMessageUser(message, dbVersion, serverVersion);
            Init(mismatchMessage);
        }

        /// <summary>
        /// Creates a new mismatch exception
        /// </summary>
        /// <param name="message"></param>
        public DBMismatchExceptionUser(string message) : base(message)
        {
            // Empty versions are skipped by the message constructor, so neither version key is
            // written.
            DBMismatchMessageUser mismatchMessage = new DBMismatchMessageUser(message, "", "");
            Init(mismatchMessage);
        }

        /// <summary>
        /// Takes the message text from the supplied message object, so the base exception text and
        /// the message list agree.
        /// </summary>
        internal DBMismatchExceptionUser(DBMismatchMessageUser mismatchMessage) : base(mismatchMessage.Message)
        {
            Init(mismatchMessage);
        }

        private void Init(DBMismatchMessageUser mismatchMessage)
        {
            // Public classification plus the DBMismatch kind let the client rebuild this exception
            // as a database mismatch rather than an unknown server error.
            Classification = ExceptionClassification.Public;

            ExceptionType = ServerExceptionType.DBMismatch;

            // Exactly one message per construction; StartCopyFromData clears the list before
            // refilling it from a fault.
            ExceptionMessageList.Add(mismatchMessage);
        }

        /// <summary>
        /// Gets the title for display
        /// </summary>
        public override string Title
        {
            // The title comes from the resource strings, so it follows the resource culture.
            get { return Brironix.ServiceModel.Resources.Strings.DBMismatchException; }
        }

    }

    /// <summary>
    /// Same shape as DBMismatchMessage2 but without the SecurityManager flag.
    /// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public class DBMismatchMessageUser : BrironixTemplateMessage<DBMismatchMessageUser, BrironixExceptionData>
    {
        /// <summary>
        /// Default constructor.
        /// 
        /// NOTE: Not a good practice to have default constructors for exceptions.
        /// WCF requires it so in a catch it will always pass a valid exception.
        /// </summary>
        public DBMismatchMessageUser() : this(string.Empty)
        {
        }

        /// <summary>
        /// Creates new exception with specified message
        /// </summary>
        /// <param name="message"></param>
        public DBMismatchMessageUser(string message)
            : this(message, null, null)
        {

        }

        /// <summary>
        /// Creates a new exception message
        /// </summary>
        /// <param name="message"></param>
        public DBMismatchMessageUser(string message, string dbVersion, string serverVersion)
        {
            Data = new BrironixExceptionData(message);

            // Null or empty versions are not stored, so the getters return the "" default.
            if (!string.IsNullOrEmpty(dbVersion))
            {
                DBVersion = dbVersion;
            }

            if (!string.IsNullOrEmpty(serverVersion))
            {
                ServerVersion = serverVersion;
            }

        }

        ///<summary>
        ///Get/set the DBVersion this is stored in Data.GetProperty class
        ///</summary>
        public string DBVersion
        {
            get { return Data.GetProperty("DBVersion", ""); }
            set { Data.AddProperty("DBVersion", value); }
        }

        ///<summary>
        ///Get/set the ServerVersion this is stored in Data.GetProperty class
        ///</summary>
        public string ServerVersion
        {
            get { return Data.GetProperty("ServerVersion", ""); }
            set { Data.AddProperty("ServerVersion", value); }
        }

        internal override void SetData(object data)
        {
            // Only an exact BrironixExceptionData replaces Data; anything else is ignored.
            if ((data != null) && (data.GetType() == typeof(BrironixExceptionData)))
            {
                Data = (BrironixExceptionData)data;
            }
        }

    }
}
