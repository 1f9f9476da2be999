using System;
using System.Collections.Generic;

namespace Ice.Common
{
    /// <summary>
    /// Holds the exception information we're sending back and forth across the wire
    /// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public class BrironixExceptionData
    {

        private string m_Program; //name of the program 
        private string m_Method; //name of the method if in a method
        private string m_Message; //exception message
        private string m_TraceStack;  //app server StackTrace
        private int m_LineNumber;
        private int m_ColumnNumber;
        private Dictionary<string, string> m_Properties;
        private Dictionary<string, string> m_UserProperties;
        private List<string> m_MessageDetails;

        /// <summary>
        /// Default constructor
        /// </summary>
        public BrironixExceptionData()
        {
        }

        /// <summary>
        /// Only Message is set; the trace fields stay null or zero until filled in by the caller.
        /// </summary>
        public BrironixExceptionData(string message)
        {
            this.Message = message;
        }

        #region Public Properties

        /// <summary>
        /// Program information if trace was turned on
        /// </summary>
        public string Program
        {
            get { return m_Program; }
            set { m_Program = value; }
        }

        /// <summary>
        /// Method information if trace was turned on
        /// </summary>
        public string Method
        {
            get { return m_Method; }
            set { m_Method = value; }
        }

        /// <summary>
        /// Line number information if trace was turned on
        /// </summary>
        public int LineNumber
        {
            get { return m_LineNumber; }
            set { m_LineNumber = value; }
        }

        /// <summary>
        /// Column number information if trace was turned on
        /// </summary>
        public int ColumnNumber
        {
            get { return m_ColumnNumber; }
            set { m_ColumnNumber = value; }
        }

        /// <summary>
        /// Exception text sent from the server
        /// </summary>
        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        /// <summary>
        /// Stacktrace from the AppServer if trace was turned on
        /// </summary>
        public string TraceStack
        {
            get { return m_TraceStack; }
            set { m_TraceStack = value; }
        }

        /// <summary>
        /// Convenience method to grab the Inner exception information
        /// </summary>
        public string InnerExceptionMessage
        {
            // Filled from the "InnerExceptionMessage" property key; it reads "" when no inner
            // exception was recorded.
            get { return GetProperty("InnerExceptionMessage", ""); }
        }

        /// <summary>
        /// Dictionary of custom properties the developer provides
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get
            {
                // Created lazily, so Properties never returns null even after deserialization
                // leaves the field null or after null was assigned.
                if (m_Properties == null)
                {
                    m_Properties = new Dictionary<string, string>();
                }
                return m_Properties;
            }
            set { m_Properties = value; }
        }

        /// <summary>
        /// Dictionary of user-defined properties for presentation across clients
        /// </summary>
        public Dictionary<string, string> UserProperties
        {
            get
            {
                if (m_UserProperties == null)
                {
                    m_UserProperties = new Dictionary<string, string>();
                }
                return m_UserProperties;
            }
            set { m_UserProperties = value; }
        }

        /// <summary>
        /// List of message details about this message. (For example, messages of this error, resolutions of this error, etc.)
        /// </summary>
        public List<string> MessageDetails
        {
            get
            {
                if (m_MessageDetails == null)
                {
                    m_MessageDetails = new List<string>();
                }
                return m_MessageDetails;
            }
            set { m_MessageDetails = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds name value pairs of custom properties to exception
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddProperty(string key, string value)
        {
            // Overwrites an existing key instead of throwing, which Dictionary.Add would do on a
            // duplicate.
            if (Properties.ContainsKey(key))
            {
                Properties[key] = value;
            }
            else
            {
                Properties.Add(key, value);
            }
        }

        /// <summary>
        /// Returns a custom property from the collection
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetProperty(string key, string defaultValue)
        {
            string value;
            // A missing key yields defaultValue, which may be null; a stored null value is
            // returned as null.
            if (!Properties.TryGetValue(key, out value))
            {
                value = defaultValue;
            }
            return value;
        }
        /// <summary>
        /// Shallow copy: the Properties, UserProperties and MessageDetails collections stay shared
        /// with the original.
        /// </summary>
        public BrironixExceptionData Copy()
        {
            return (BrironixExceptionData)this.MemberwiseClone();
        }
        #endregion
    }
}
