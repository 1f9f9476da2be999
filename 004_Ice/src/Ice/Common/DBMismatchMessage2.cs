using System;

namespace Ice.Common
{
    /// <summary>
    /// Exception thrown when the DBVersion is different than the version in the AppServer
    /// 
    /// Remote implementations need to create a DBMismatchException and throw
    /// </summary>

    [Serializable]
    [ExceptionExcludeTrace]
    public class DBMismatchMessage2 : BrironixTemplateMessage<DBMismatchMessage, BrironixExceptionData>
    {
        /// <summary>
        /// Default constructor.
        /// 
        /// NOTE: Not a good practice to have default constructors for exceptions.
        /// WCF requires it so in a catch it will always pass a valid exception.
        /// </summary>
        public DBMismatchMessage2() : this(string.Empty)
        {
        }

        /// <summary>
        /// Creates new exception with specified message
        /// </summary>
        /// <param name="message"></param>
        public DBMismatchMessage2(string message)
            : this(message, null, null, false)
        {

        }

        /// <summary>
        /// Creates a new exception message
        /// </summary>
        /// <param name="message"></param>
        public DBMismatchMessage2(string message, string dbVersion, string serverVersion, bool securityManager)
        {
            // Data is replaced first, so the property setters below write into this message's own
            // bag rather than into the default instance built by the base constructor.
            Data = new BrironixExceptionData(message);

            // Null or empty versions are not stored, so the DBVersion getter then falls back to
            // the empty-string default.
            if (!string.IsNullOrEmpty(dbVersion))
            {
                DBVersion = dbVersion;
            }

            if (!string.IsNullOrEmpty(serverVersion))
            {
                ServerVersion = serverVersion;
            }

            // Always stored, as the text "True" or "False", so the property is present even when
            // false.
            SecurityManager = securityManager;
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

        /// <summary>
        /// Determines if this exception is for security manager
        /// </summary>
        public bool SecurityManager
        {
            // Convert.ToBoolean accepts the "True"/"False" text written by the setter; a missing
            // key reads as false.
            get { return Convert.ToBoolean(Data.GetProperty("SecurityManager", "false")); }
            set { Data.AddProperty("SecurityManager", value.ToString()); }
        }

        internal override void SetData(object data)
        {					
            // Only an exact BrironixExceptionData is taken; null or any other type, derived types
            // included, leaves the current Data untouched.
            if ((data != null) && (data.GetType() == typeof(BrironixExceptionData)))
            {					
                Data = (BrironixExceptionData)data;
            }
        }
    }

}
