using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ice.Common
{
	/// <summary>
	/// This is a template of a message that can be thrown by any Brironix MessageException
    /// It is used in the ExceptionMessages list that exist in the BrironixTemplateException
	/// </summary>
	[Serializable]
    [ExceptionExcludeTrace]
    public class BrironixTemplateMessage<TExceptionMessage, TData> 
        where TExceptionMessage : new()
        where TData : new()
    {

        /// <summary>
        /// This is the generic data of the type you choose you want to store.
        /// EXAMPLE:  You Create a BrironixTemplateException<BrironixMessage, BrironixException> 
        /// data would simply an BrironixException with some constructor data;
        /// 
        /// Note: The BrironixException does not have to be the message, for example the BrironixServerMessage has 
        /// an BrironixExceptionData passed into it.
        /// </summary>
        private TData m_Data;

		public BrironixTemplateMessage()
		{
            // TData needs a parameterless constructor, so Data is never null before a subclass
            // replaces it.
            m_Data = new TData();
		}

		#region Public Methods

		/// <summary>
		/// Gets or sets the Exception Data
		/// </summary>
		public TData Data
		{
            get { return m_Data; }
            set { m_Data = value; }
		}

		/// <summary>
		/// Gets the exception message.
		/// </summary>
		public virtual string Message
		{
			get { return ""; }
		}

		/// <summary>
		/// Gets Full description of the error message
		/// </summary>
		/// <returns></returns>
		public virtual string GetFullText()
		{
			return "";
		}

        /// <summary>
        /// Gets a flag that specifies that this exception could potentially have details (i.e. errors, resolutions, etc.) Default is false.
        /// When this is overridden to true, the default implementation of GetDetails will return non-empty sequence. In the
        /// derived classes, you can use HasDetails property for better performance of the details extraction.
        /// </summary>
        protected virtual bool HasDetails
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a sequence of additional messages (errors, resolutions, etc.)
        /// </summary>
        protected virtual IEnumerable<string> GetDetails()
        {
            return Enumerable.Empty<string>();
        }

		#endregion

		#region Internal Methods

        internal virtual object GetData()
        {
            return m_Data;
        }

        /// <summary>
        /// Used to set the BrironixException data of the message
        /// </summary>
        /// <param name="data"></param>
        internal virtual void SetData(object data)
        {            
        }

        #endregion
    }

    /// <summary>
    /// Uses the Generic class above for convenience, only provides the default constructor
    /// with BrironixExceptionData as the data type, so the programmer needn't
    /// continually write the template class
    /// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public class BrironixTemplateMessage<TExceptionMessage> : BrironixTemplateMessage<TExceptionMessage, BrironixExceptionData> where TExceptionMessage : new()
    {
        public BrironixTemplateMessage()
        {            
        }

        #region Public Methods and Properties

        public override string GetFullText()
        {
            string retVal = base.GetFullText();

            if (!string.IsNullOrEmpty(retVal))
            {
                retVal += Environment.NewLine;
            }

            //Use a StringBuilder so to avoid the concatenation trap
            StringBuilder m_TextBuilder = new StringBuilder(retVal);

           
            //Add the description of the exception
            ExceptionFunctions.AddItemToText(m_TextBuilder, "Description", Data.Message);

            //Now loop through any message details and put them in the details section
            if(Data.MessageDetails.Count() > 0)
            {
                // The details start on a new line, one detail per line.
                ExceptionFunctions.AddItemToText(m_TextBuilder, "Details", Environment.NewLine + string.Join(Environment.NewLine, Data.MessageDetails.ToArray()));
            }

            //No need to add the inner exception message if the exception message is the same
            if(!string.IsNullOrEmpty(Data.InnerExceptionMessage) && !string.Equals(Data.Message, Data.InnerExceptionMessage))
            {
                ExceptionFunctions.AddItemToText(m_TextBuilder, "Inner Exception", Data.InnerExceptionMessage);
            }

            ExceptionFunctions.AddItemToText(m_TextBuilder, "Program", Data.Program);

            ExceptionFunctions.AddItemToText(m_TextBuilder, "Method", Data.Method);

            // Zero or negative positions are treated as unknown and left out.
            if (Data.LineNumber > 0)
            {
                ExceptionFunctions.AddItemToText(m_TextBuilder, "Line Number", Data.LineNumber.ToString());
            }
            if (Data.ColumnNumber > 0)
            {
                ExceptionFunctions.AddItemToText(m_TextBuilder, "Column Number", Data.ColumnNumber.ToString());
            }
            
            // Lookups default to null, which AddItemToText receives for any key that was never
            // set.
            ExceptionFunctions.AddItemToText(m_TextBuilder, "Original Exception Type", Data.GetProperty("OriginalExceptionType", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "SQL Procedure", Data.GetProperty("SQLProcedure", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "SQL Line Number", Data.GetProperty("SQLLineNumber", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "SQL Error Number", Data.GetProperty("SQLNumber", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "Framework Method", Data.GetProperty("FWMethod", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "Framework Line Number", Data.GetProperty("FWLineNumber", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "Framework Column Number", Data.GetProperty("FWColumnNumber", null));
            ExceptionFunctions.AddItemToText(m_TextBuilder, "Framework Source", Data.GetProperty("FWSource", null));

            if (!string.IsNullOrEmpty(Data.TraceStack))
            {
                ExceptionFunctions.AddItemToText(m_TextBuilder, "Server Trace Stack", Data.TraceStack + Environment.NewLine);
            }

            return m_TextBuilder.ToString();
        }

        /// <summary>
        /// Gets the exception message.
        /// </summary>
        public override string Message
        {
            get
            {
                return Data.Message;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// This is used for consistant initialization of Exception Messages.
        /// -This data programmer should really only be handling exceptions already thrown
        /// not calling this.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="program"></param>
        /// <param name="method"></param>
        /// <param name="ex"></param>
        protected void init(string message, string program, string method, Exception ex, bool collectTrace = true)
        {
            // With collectTrace off, the existing Data is kept and only the fields below are
            // overwritten.
            if (collectTrace)
            {
                //Default Stack, Column, Line Number, and Method                    
                Data = ExceptionFunctions.GetTraceInfo(ex);
            }

            //The passed in message overrides whatever comes from the exception or get trace
            Data.Message = message;

            //If the method or program were passed in let it override whatever comes from the get trace
            if (!string.IsNullOrEmpty(program))
            {
                Data.Program = program;
            }

            if (!string.IsNullOrEmpty(method))
            {
                Data.Method = method;
            }

            if (ex != null)
            {
                if (ex.InnerException != null)
                {
                    string stackError = string.Empty;
                    string errorMessage = string.Empty;

                    Exception m_localEx = ex.InnerException;
                    // Walks the whole inner chain. For example, A wrapping B wrapping C gives "B"
                    // + newline + "C" as the message.
                    do
                    {
                        if (errorMessage.Length > 0)
                        {
                            errorMessage += Environment.NewLine;
                        }

                        //use to add the inner message
                        errorMessage += m_localEx.Message;

                        //Get the particular exception's information
                        BrironixExceptionData brironixExceptionData = ExceptionFunctions.GetTraceInfo(m_localEx);

                        stackError += Environment.NewLine;
                        stackError += m_localEx.Message + Environment.NewLine + ":";
                        stackError += brironixExceptionData.TraceStack;

                        m_localEx = m_localEx.InnerException;
                    } while (m_localEx != null);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // Properties.Add throws if the key already exists, for example when
                        // collectTrace is false and Data already holds it.
                        Data.Properties.Add("InnerExceptionMessage", errorMessage);
                    }

                    if (!string.IsNullOrEmpty(stackError))
                    {
                        // The inner traces are appended after the outer trace under an "Inner
                        // Trace:" marker.
                        Data.TraceStack = Data.TraceStack + Environment.NewLine + "Inner Trace:" + stackError;
                    }
                }

                if (ex is System.Data.SqlClient.SqlException)
                {
                    System.Data.SqlClient.SqlException m_SQLException = ex as System.Data.SqlClient.SqlException;

                    // Procedure, line number and error number from SQL Server are kept as strings
                    // for display.
                    Data.Properties.Add("SQLProcedure", m_SQLException.Procedure);
                    Data.Properties.Add("SQLLineNumber", m_SQLException.LineNumber.ToString());
                    Data.Properties.Add("SQLNumber", m_SQLException.Number.ToString());
                }

                // The original type name is recorded only for foreign exceptions; types from this
                // family carry their own kind.
                if (!(ex is BrironixTemplateExceptionBase))
                {
                    //Gets the type of unknown exception
                    Data.Properties.Add("OriginalExceptionType", ex.GetType().Name);
                }
            }
        }

		internal override void SetData(object data)
		{
			if ((data != null) && (data.GetType() == typeof(BrironixExceptionData)))
			{
				Data = ((BrironixExceptionData)data);
			}
		}
        #endregion
    }
}
