using System;

namespace Ice.Common
{
    /// <summary>
    /// This is the exception that is thrown when a server side exception occurs
    /// </summary>
    [Serializable]
    [ExceptionExcludeTrace]
    public class BrironixServerException : BrironixTemplateException<BrironixServerMessage, ServerExceptionType, BrironixExceptionData>
    {
        /// <summary>
        /// Used for serialization and Exception caching
        /// </summary>
        public BrironixServerException()
        {
            // The parameterless path still adds one message, with an empty text and no inner
            // exception.
            Init("", null, true);
        }

        /// <summary>
        /// Constructs a new exception with the specified error message
        /// </summary>
        /// <param name="message">Error message</param>
        public BrironixServerException(string message) : base(message)
        {
            Init(message, null);
        }

        /// <summary>
        /// Constructs a new exception with the specified error message and inner exception
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner exception</param>
        public BrironixServerException(string message, Exception innerException) : base(message, innerException)
        {
            Init(message, innerException);
        }

        private void Init(string message, Exception innerException, bool createMessage = true)
        {
            // Every constructor reports the ServerException kind.
            ExceptionType = ServerExceptionType.ServerException;

            if (createMessage)
            {
                // The message captures trace info and the inner exception chain at construction
                // time.
                BrironixServerMessage serverMessage = new BrironixServerMessage(message, null, null, innerException);
                ExceptionMessageList.Add(serverMessage);
            }
        }
    }
}
