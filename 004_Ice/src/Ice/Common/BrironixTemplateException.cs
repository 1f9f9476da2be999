using System;
using System.Linq;
using System.Collections.Generic;

namespace Ice.Common
{
	/// <summary>
	/// This is a template of an exception that can be thrown by any Brironix Exception
    /// that wants to have multiple messages
	/// </summary>
	[Serializable]
    [ExceptionExcludeTrace]
    public class BrironixTemplateException<TExceptionMessage, TExceptionType, TData> : 
        BrironixTemplateExceptionBase,
        IBrironixException
        where TExceptionMessage : BrironixTemplateMessage<TExceptionMessage, TData>, new()
        where TExceptionType : struct
        where TData : new()
	{
        /// <summary>
        /// Type of exception
        /// </summary>
        private TExceptionType m_ExceptionType;

        /// <summary>
        /// Readonly, so the list instance is never replaced; it is cleared and refilled instead.
        /// </summary>
        private readonly List<TExceptionMessage> m_ListMessages = new List<TExceptionMessage>();

        /// <summary>
        /// Used for Serialization and also used for Exception Caching
        /// </summary>
		public BrironixTemplateException() { }

        //Some constructor overrides

        public BrironixTemplateException(string message) : base(message) { }

		/// <summary>
		/// Creates new exception with specified message
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public BrironixTemplateException(string message, Exception innerException) : base(message, innerException){}


        #region Public Methods and properties

        /// <summary>
        /// Gets or sets the type of message this exception holds
        /// </summary>
        public TExceptionType ExceptionType
        {
            get { return m_ExceptionType; }
            set { m_ExceptionType = value; }
        }

        /// <summary>
        /// List of exception messages this exception holds.
        /// </summary>
	    public List<TExceptionMessage> ExceptionMessageList
	    {
            get { return m_ListMessages; }
	    }

        /// <summary>
        /// Gets a list of the data objects from the messages
        /// </summary>
        /// <returns></returns>
        public List<object> GetMessageDataList()
        {
            List<object> retList = new List<object>();

            foreach (TExceptionMessage m_Message in m_ListMessages)
            {
                retList.Add(m_Message.GetData());
            }

            return retList;
        }

        /// <summary>
        /// Gets the title of the Exception
        /// </summary>
		public virtual string Title
		{
			// Derived types override this to give a specific display title.
			get { return Brironix.ServiceModel.Resources.Strings.ServerSideError; }
		}

		public virtual string Header
		{
			get { return Brironix.ServiceModel.Resources.Strings.ServerSideException; }
		}

        /// <summary>
        /// Allows for customization of the BrironixException instance given the BrironixFaultDetail
        /// </summary>
        /// <param name="faultDetail"></param>
        public virtual void CopyFromData(BrironixFaultDetail faultDetail)
        {
        }

        /// <summary>
        /// Allows for customization of the BrironixFaultDetail
        /// </summary>
        /// <param name="faultDetail"></param>
        public virtual void CopyToData(ref BrironixFaultDetail faultDetail)
        {
        }

        /// <summary>
        /// This method gets all of the information about the exception as a string.
        /// 
        /// Used for presenting to the users.
        /// </summary>
        /// <returns>The detailed exception</returns>
        public override string GetFullText()
	    {
            //Add in the header info
            string m_DetailedException = Title + Environment.NewLine;
            m_DetailedException += Header + Environment.NewLine;
            m_DetailedException += GetType().Name + Environment.NewLine;

            // The exception's own Message appears only when no message objects exist, to avoid
            // duplicating their descriptions.
            if(ExceptionMessageList == null || ExceptionMessageList.Count < 1)
            {
                m_DetailedException += "Description: " + this.Message + Environment.NewLine + Environment.NewLine;
            }

            m_DetailedException += "\tCorrelation ID: " + CorrelationId + Environment.NewLine;

            if (ExceptionMessageList != null)
	        {
			    int messageCount = 0;
                foreach (TExceptionMessage m_ExceptionMessageItem in ExceptionMessageList)
                {
					messageCount++;

                    // Numbering and separating newlines apply only when there is more than one
                    // message; a single message is printed bare.
                    if(ExceptionMessageList.Count > 1)
                    {
                        m_DetailedException += "\tMessage No.:" + messageCount + Environment.NewLine;
                    }

                    m_DetailedException += m_ExceptionMessageItem.GetFullText();
					if((ExceptionMessageList.Count > 1) && !m_DetailedException.EndsWith(Environment.NewLine))
					{
						m_DetailedException += Environment.NewLine;
					}

                }
	        }


            return m_DetailedException;       
	    }

        public override string GetMessageText()
        {
            string retVal = string.Empty;
            
            if (ExceptionMessageList == null || ExceptionMessageList.Count < 1)
            {
                retVal = this.Message;                
            }
            else
            {
                foreach (TExceptionMessage m_ExceptionMessageItem in ExceptionMessageList)
                {
                    if (!string.IsNullOrEmpty(retVal))
                    {
                        retVal += Environment.NewLine;
                    }

                    if(!string.IsNullOrEmpty(m_ExceptionMessageItem.Message))
                    {
                        retVal += m_ExceptionMessageItem.Message;    
                    }
                    
                }

                // If every message text is empty, the result falls back to the exception's
                // Message.
                if(string.IsNullOrEmpty(retVal))
                {
                    retVal = this.Message;
                }
            }
            return retVal;
        }

        #endregion

        #region internal methods

        internal override void StartCopyFromData(BrironixFaultDetail faultDetail)
        {
            ExceptionMessageList.Clear();
            // The kind is read before the null check, so a null faultDetail still throws here; an
            // unresolvable kind also throws while unboxing.
            ExceptionType = faultDetail.GetExceptionKind<TExceptionType>();
 	    
            if(faultDetail != null)
            {
                CorrelationId = faultDetail.CorrelationId;

                if (faultDetail.DataList != null && faultDetail.DataList.Count > 0)
                {
                    foreach (BrironixExceptionData data in faultDetail.DataList)
                    {
                        TExceptionMessage newMessage = new TExceptionMessage();
                        newMessage.SetData(data);
                        ExceptionMessageList.Add(newMessage);
                    }

                    // The customization hook runs only when at least one data item was copied.
                    CopyFromData(faultDetail);
                }
            }
        }

        internal override void StartCopyToData(Exception ex, ref BrironixFaultDetail faultDetail, bool includeStackTrace)
        {
            // Clears the list, so this output replaces anything gathered earlier, such as the
            // trace added in the BrironixFaultDetail constructor.
            faultDetail.DataList.Clear();

            faultDetail.SetExceptionKind<TExceptionType>(ExceptionType);
            faultDetail.SetExceptionType(ex.GetType());

            //CorrelationId
            faultDetail.CorrelationId = CorrelationId;

  
            if (ExceptionMessageList != null)
            {
                List<object> listData = GetMessageDataList();

                // Only the first item's type is checked; the loop casts every item to
                // BrironixExceptionData.
                if (listData.Count > 0 && (listData[0] != null) && (listData[0].GetType() == typeof (BrironixExceptionData)))
                {
                    foreach (BrironixExceptionData data in listData)
                    {
                        ExceptionFunctions.CopyExceptionToDataList(faultDetail, data, includeStackTrace);
                    }
                }

                CopyToData(ref faultDetail);
            }

       }

        #endregion

    }
}
