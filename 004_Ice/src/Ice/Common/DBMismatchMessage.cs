using System;

namespace Ice.Common
{
    /// <summary>
    /// This exception message class is used when the Session DB is not the same 
    /// as the current version of the DatabaseSvc.DB that it is providing services for.
    /// </summary>
    [Serializable, ExceptionExcludeTrace]
    public class DBMismatchMessage : BrironixTemplateMessage<DBMismatchMessage, BrironixExceptionData>
    {

        /// <summary>
        /// Message holding database and server versions plus the security-manager flag as string
        /// properties.
        /// </summary>
        public DBMismatchMessage()
            : this(String.Empty)
        {
        }

        public DBMismatchMessage(string message)
            : this(message, null, null, false)
        {
        }

        public DBMismatchMessage(string message, string dbVersion, string serverVersion, bool securityManager)
        {
            Data = new BrironixExceptionData(message);

            // Null or empty versions are not stored, so the getters return "".
            if (!string.IsNullOrEmpty(dbVersion))
                DBVersion = dbVersion;

            if (!string.IsNullOrEmpty(serverVersion))
                ServerVersion = serverVersion;
            SecurityManager = securityManager;
        }

        public string DBVersion
        {
            get { return Data.GetProperty("DBVersion", ""); }
            set { Data.AddProperty("DBVersion", value); }
        }

        public string ServerVersion
        {
            get { return Data.GetProperty("ServerVersion", ""); }
            set { Data.AddProperty("ServerVersion", value); }
        }

        public bool SecurityManager
        {
            // Stored as the text of bool.ToString(), so "True" or "False" parses back.
            get { return Convert.ToBoolean(Data.GetProperty("SecurityManager", "false")); }
            set { Data.AddProperty("SecurityManager", value.ToString()); }
        }

        internal override void SetData(object data)
        {
            // Only an exact BrironixExceptionData is accepted. Subclasses and other types are
            // ignored and the current Data is kept.
            if (data != null && data.GetType() == typeof(BrironixExceptionData))
            {
                this.Data = (BrironixExceptionData)data;
            }
        }

    }
}
