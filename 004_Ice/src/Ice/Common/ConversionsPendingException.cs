/*
 * Exception raised while conversions are pending, tagged with whether the user is the security
 * manager. The UserState constructor builds its base message from the resource key
 * "ConversionsPending" plus the enum name, for example "ConversionsPendingSecurityManager". The
 * string constructors recover the state by comparing their text with that same resource text. Each
 * constructor ends in Init, which marks the exception Public, sets the ConversionPending type and
 * adds a server message to ExceptionMessageList.
 */
using System;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Resources;
using Ice.Resources;

namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class ConversionsPendingException : BrironixTemplateException<BrironixServerMessage, ServerExceptionType, BrironixExceptionData>
    {
        public enum UserState
        {
            SecurityManager,
            NotSecurityManager
        }
        /// <summary>
        /// Set only by the string constructors; the UserState constructor leaves it null, so
        /// Message falls back to the fixed resource text.
        /// </summary>
        private readonly string exceptionMessage;

        UserState _state;
        public ConversionsPendingException(UserState userState)
            : base(Brironix.ServiceModel.Resources.Strings.GetString("ConversionsPending" + userState.ToString()))
        {
            // Init gets "" here, so the added server message has empty text even though the base
            // message is the resource string.
            Init(userState, "", null);
        }

        public ConversionsPendingException(string message)
            : base(message)
        {
            this.exceptionMessage = message;
            Init(GetState(message), message, null);
        }

        public ConversionsPendingException(string message, Exception innerException)
            : base(message, innerException)
        {
            this.exceptionMessage = message;
            Init(GetState(message), message, innerException);
        }
        
        public override string Header
        {
            get
            {
                // Init sets ConversionPending on every constructor path, so this branch applies
                // unless ExceptionType is changed later.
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

        public override string Message
        {
            get
            {
                if (!String.IsNullOrEmpty(exceptionMessage))
                {
                    return exceptionMessage;
                }
                else
                {
                    return Brironix.ServiceModel.Resources.Strings.ConversionPendingExceptionMsg;
                }

            }
        }

        public ConversionsPendingException.UserState CurrentUserState
        {
            get { return _state; }
        }

        /// <summary>
        /// createMessage defaults to true and no constructor here passes false, so each instance
        /// gets one server message.
        /// </summary>
        private void Init(UserState userState, string message, Exception innerException, bool createMessage = true)
        {
            this.Classification = ExceptionClassification.Public;
            _state = userState;
            this.ExceptionType = ServerExceptionType.ConversionPending;

            if (createMessage)
            {
                BrironixServerMessage entMsg = new BrironixServerMessage(message, null, null, innerException);
                ExceptionMessageList.Add(entMsg);
            }
        }

        private UserState GetState(string message)
        {
            // The match is the exact resource text, ignoring case; any other text, including a
            // custom message, gives NotSecurityManager.
            if (message.Equals(Brironix.ServiceModel.Resources.Strings.GetString("ConversionsPending" + UserState.SecurityManager.ToString()), StringComparison.OrdinalIgnoreCase))
            {
                return UserState.SecurityManager;
            }
            else
            {
                return UserState.NotSecurityManager;
            }
        }

    }
}
