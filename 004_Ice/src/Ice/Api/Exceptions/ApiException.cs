using System;
using System.Net;
using System.Runtime.Serialization;

namespace Ice.Api.Exceptions
{
    /// <summary>
    /// Custom exception type for the Rest services.  Derrived from Exception 
    /// Allows us to encode an https status code on an exception that bubbles up
    /// through the webservice level.
    /// </summary>
    [Serializable]
    class ApiException : Exception
    {
        protected ApiException(SerializationInfo serializationInfo, StreamingContext context) : base (serializationInfo, context)
        { }

        /// <summary>
        /// Constructor compiles the error string and then chains to the underlying Exception base class.
        /// 
        /// Also sets a flag to mark a few particular errors as cleinet visible
        /// </summary>
        public ApiException(HttpStatusCode code, string errorMessageFmt, params object[] args)
            : base(String.Format(errorMessageFmt, args))
        {
            this.HttpStatus = code;

            // Everything below 500 counts as client visible, including 1xx-3xx codes. For example,
            // 404 gives true, while 500 and 503 give false.
            this.VisibleOnClient = ((int)this.HttpStatus < (int)HttpStatusCode.InternalServerError);
        }

        /// <summary>
        /// The HTTP status code encoded on this instance.  HTTP 400 level errors are bad client requests
        /// HTTP 500 level errors are service errors
        /// </summary>
        public HttpStatusCode HttpStatus
        {
            // VisibleOnClient is set only in the formatting constructor, so assigning a new status
            // here does not recompute it.
            get; set;
        }

        /// <summary>
        /// Is this a client visible exception.  Set for status codes below HTTP 500.
        /// </summary>
        /// <value>Should the exception message be visible to the client application</value>
        public bool VisibleOnClient
        {
            // The internal setter lets code in this assembly override the value derived from the
            // status code.
            get; internal set;
        }
    }
}
