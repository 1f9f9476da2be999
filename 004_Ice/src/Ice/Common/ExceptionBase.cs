using System;
using System.Security.Permissions;
using System.Text;

namespace Ice.Common
{
    /// <summary>
    /// This class contains all of the common functionality of any exception of this kind
    /// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public abstract class ExceptionBase : BrironixTemplateExceptionBase
    {
        private BrironixExceptionData data = new BrironixExceptionData();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionBase"/> class.
        /// </summary>
        public ExceptionBase()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionBase"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ExceptionBase(string message) : base(message)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionBase"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ExceptionBase(string message, Exception innerException) : base(message, innerException)
        {
            Init();
        }

        /// <summary>
        /// Init method for constructors
        /// </summary>
        private void Init()
        {
            // Trace info is captured at construction, so Program, Method and the position fields
            // describe where the exception was created.
            data = ExceptionFunctions.GetTraceInfo(null);
        }

		public override string GetFullText()
		{
            StringBuilder m_Sb = new StringBuilder();

            m_Sb.AppendLine(Brironix.ServiceModel.Resources.Strings.ServerSideError);
            m_Sb.AppendLine(Brironix.ServiceModel.Resources.Strings.ServerSideException);
            m_Sb.AppendLine(GetType().Name);

            ExceptionFunctions.AddItemToText(m_Sb, "Description", Message);
            ExceptionFunctions.AddItemToText(m_Sb, "Correlation ID", CorrelationId.ToString());
            ExceptionFunctions.AddItemToText(m_Sb, "Program", data.Program);
            ExceptionFunctions.AddItemToText(m_Sb, "Method", data.Method);
            // Unlike the template message, zero positions are printed here too.
            ExceptionFunctions.AddItemToText(m_Sb, "Line Number", data.LineNumber.ToString());
            ExceptionFunctions.AddItemToText(m_Sb, "Column Number", data.ColumnNumber.ToString());
            ExceptionFunctions.AddItemToText(m_Sb, "Server Trace Stack", data.TraceStack);

			m_Sb.AppendLine();

            return m_Sb.ToString();
		}

        public override string GetMessageText()
        {
            return Message;
        }

        internal override void StartCopyFromData(BrironixFaultDetail faultDetail)
        {
            CorrelationId = faultDetail.CorrelationId;

            // Only the first data item is kept; a null DataList throws here.
            if (faultDetail.DataList.Count > 0)
            {
                data = faultDetail.DataList[0];
            }
        }

        internal override void StartCopyToData(Exception ex, ref BrironixFaultDetail faultDetail, bool includeStackTrace)
        {
            // Sends this single data object with no kind or type set here.
            ExceptionFunctions.CopyExceptionToDataList(faultDetail, data, includeStackTrace);
        }

        #region Object Properties

        /// <summary>
        /// Program information if trace was turned on
        /// At this time it is always on
        /// </summary>
        public string Program
        {
            get
            {
                return data.Program;
            }
        }

        /// <summary>
        /// Method information if trace was turned on
        /// </summary>
        public string Method
        {
            get
            {
                return data.Method;
            }
        }

        /// <summary>
        /// 
        /// Line number information if trace was turned on
        /// 
        /// </summary>
        public int LineNumber
        {
            get
            {
                return data.LineNumber;
            }
        }

        /// <summary>
        /// Column number information if trace was turned on
        /// </summary>
        public int ColumnNumber
        {
            get
            {
                return data.ColumnNumber;
            }
        }

        /// <summary>
        ///StackTrace from the AppServer if trace was turned on
        /// </summary>
        public string ServerStackTrace
        {
            get
            {
                return data.TraceStack;
            }
        }

        #endregion Object Properties

    }
}
