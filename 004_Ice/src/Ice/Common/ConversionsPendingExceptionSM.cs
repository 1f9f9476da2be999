/*
 * Conversion-pending exception that has no user state but carries an IsMultitenant flag. When no
 * explicit message was given, the flag chooses which of two resource texts Message returns. Each
 * constructor calls Init, which marks the exception Public, sets the ConversionPending type and
 * adds a server message holding the given text, or "" for the constructors without text. Header
 * reports a fixed title while the type is ConversionPending.
 */
using System;
using Brironix.ServiceModel.Resources;

namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class ConversionsPendingExceptionSM : BrironixTemplateException<BrironixServerMessage, ServerExceptionType, BrironixExceptionData>
    {
        /// <summary>
        /// Stays null for the parameterless and bool constructors, which lets Message fall through
        /// to the resource texts.
        /// </summary>
        private readonly string exceptionMessage;
        public ConversionsPendingExceptionSM()
            : base(Brironix.ServiceModel.Resources.Strings.GetString("ConversionsPending"))
        {
            Init("", null);
        }

        /// <summary>
        /// This constructor takes a boolean flag that indicates whether the login might be multitenant..
        /// </summary>
        /// <param name="isMultitenant"></param>
        public ConversionsPendingExceptionSM(bool isMultitenant)
            : base(Brironix.ServiceModel.Resources.Strings.GetString("ConversionsPending"))
        {
            // IsMultitenant is get-only, so a constructor is the only place it can be set; the
            // other constructors leave it false.
            IsMultitenant = isMultitenant;
            Init("", null);
        }

        public ConversionsPendingExceptionSM(string message) : base(message)
        {
            this.exceptionMessage = message;
            Init(message, null);
        }

        public ConversionsPendingExceptionSM(string message, Exception innerException)
            : base(message, innerException)
        {
            this.exceptionMessage = message;
            Init(message, innerException);
        }
        
        public override string Header
        {
            get
            {
                if (this.ExceptionType == ServerExceptionType.ConversionPending)
                {
                    return "Conversion Pending Exception";
                }
                else
                {
                    return base.Header;
                }
            }
        }

        /// <summary>
        /// This property reveals whether the login might be multitenant.
        /// </summary>
        public bool IsMultitenant { get; }

        public override string Message
        {
            get
            {
                if (!String.IsNullOrEmpty(exceptionMessage))
                {
                    return exceptionMessage;
                }
                // For example, new ConversionsPendingExceptionSM(true).Message gives the GSM
                // resource, the parameterless form gives the SM resource, and new
                // ConversionsPendingExceptionSM("x") gives "x" whatever the flag.
                if (!IsMultitenant)
                {
                    return Brironix.ServiceModel.Resources.Strings.ConversionPendingExceptionSM;
                }
                else
                {
                    return Brironix.ServiceModel.Resources.Strings.ConversionPendingExceptionGSM;
                }

            }
        }

        /// <summary>
        /// No constructor passes createMessage, so a server message is always added.
        /// </summary>
        private void Init(string message, Exception innerException, bool createMessage = true)
        {
            this.Classification = ExceptionClassification.Public;
            this.ExceptionType = ServerExceptionType.ConversionPending;

            if (createMessage)
            {
                BrironixServerMessage entMsg = new BrironixServerMessage(message, null, null, innerException);
                ExceptionMessageList.Add(entMsg);
            }
        }

    }
}
