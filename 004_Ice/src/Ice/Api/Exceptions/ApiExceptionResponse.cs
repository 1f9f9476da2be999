/*
 * Turns a server-side exception into a serializable error body, and wraps a failed HTTP response
 * in an exception. Create tries three classifiers in order (REST types, business-object types,
 * service types), and each returns null when the exception is not one of its types; anything left
 * becomes a hidden 500 response. The constructor each classifier picks fixes the HTTP status and
 * whether the message may be shown to the client. For framework exceptions it also sets the
 * correlation id and the error details. UnknownRestException builds its message from a parsed
 * error body, the raw content or the reason phrase.
 */
using Ice;
using Ice.Api.Exceptions;
using Ice.Common;
using Ice.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ice.Api.Exceptions
{
    /// <summary>
    /// Class containing information returned to the client in the error response.
    /// </summary>
    [Serializable, DataContract]
    public class ApiExceptionResponse
    {
        /// <summary>
        /// Initializes a new instance of the ApiExceptionResponse class.
        /// </summary>
        public ApiExceptionResponse()
        {
            // These defaults apply when an instance is created without an exception: HTTP 500,
            // hidden from the client.
            this.HttpStatus = HttpStatusCode.InternalServerError;
            this.VisibleOnClient = false;
        }

        /// <summary>
        /// Internal constructor to allow outer constructors to initialize
        /// different properties per-case
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exceptionType"></param>
        /// <param name="stackTrace"></param>
        internal ApiExceptionResponse(string message, Type exceptionType, string stackTrace)
        {
            // This constructor does not chain to the parameterless one, so HttpStatus keeps its
            // zero default and VisibleOnClient stays false unless the calling constructor sets
            // them; every exception-based constructor here does set them.
            this.ErrorMessage = message;
            this.ErrorType = exceptionType?.FullName;
        }

        internal ApiExceptionResponse(ApiException apiException)
            : this(apiException.Message, apiException.GetType(), apiException.StackTrace)
        {
            // Status and visibility are taken from the ApiException itself rather than from a type
            // mapping, so the code that throws it controls both.
            this.HttpStatus = apiException.HttpStatus;
            this.VisibleOnClient = apiException.VisibleOnClient;
        }

        /// <summary>
        /// Used for business-object exceptions with no more specific mapping. It forwards 400 Bad
        /// Request to the overload below, which overload resolution picks for a
        /// BusinessObjectException argument.
        /// </summary>
        internal ApiExceptionResponse(BusinessObjectException exception)
            : this(exception, HttpStatusCode.BadRequest)
        {
        }

        internal ApiExceptionResponse(BusinessObjectException exception, HttpStatusCode statusCode)
            : this(exception.GetMessageText(), exception.GetType(), "")
        {
            this.HttpStatus = statusCode;
            // Only the Public classification exposes the message; Restricted yields false.
            this.VisibleOnClient = exception.Classification == ExceptionClassification.Public;

            // Binds to the BusinessObjectException overload, which sets the correlation id and
            // builds one ErrorDetail per business-object message.
            SetProperties(exception);

            // Keeps only the immediate inner exception's message; this is null when there is no
            // inner exception.
            this.InnerExceptionMessage = exception.InnerException?.Message;
        }

        internal ApiExceptionResponse(BrironixTemplateExceptionBase exception, HttpStatusCode statusCode)
            : this(exception.Message, exception.GetType(), exception.StackTrace)
        {
            this.HttpStatus = statusCode;
            this.VisibleOnClient = exception.Classification == ExceptionClassification.Public;

            // Binds to the BrironixTemplateExceptionBase overload, so only the correlation id is
            // copied and ErrorDetails stays null.
            SetProperties(exception);

            this.InnerExceptionMessage = exception.InnerException?.Message;
        }

        internal ApiExceptionResponse(ExceptionBase exception, HttpStatusCode statusCode)
            : this(exception.Message, exception.GetType(), exception.StackTrace)
        {
            this.HttpStatus = statusCode;
            this.VisibleOnClient = exception.Classification == ExceptionClassification.Public;

            // Binds to the ExceptionBase overload, which sets the correlation id plus a single
            // ErrorDetail built from the exception's own message and location.
            SetProperties(exception);

            this.InnerExceptionMessage = exception.InnerException?.Message;
        }

        /// <summary>
        /// Initializes a new instance of the ApiExceptionResponse class.
        /// </summary>
        /// <param name="exception">Exception that occurred.</param>
        /// <param name="templateMessageDataList">A list of messages that can be templated</param>
        /// <param name="code">HttpStatusCode to respond with.</param>
        /// <param name="visibleOnClient">True if the client can see the reason phrase, false otherwise.</param>
        public ApiExceptionResponse(Exception exception, List<object> templateMessageDataList, HttpStatusCode code, bool visibleOnClient)
            : this(exception.Message, exception.GetType(), exception.StackTrace)
        {
            this.HttpStatus = code;
            this.VisibleOnClient = visibleOnClient;

            // The exception's template message data goes out as ErrorDetailsEx, and ErrorDetails
            // is left unset.
            this.ErrorDetailsEx = templateMessageDataList;

            this.InnerExceptionMessage = exception.InnerException?.Message;
        }

        /// <summary>
        /// Initializes a new instance of the ApiExceptionResponse class.
        /// </summary>
        /// <param name="exception">Exception that occurred.</param>
        /// <param name="code">HttpStatusCode to respond with.</param>
        /// <param name="visibleOnClient">True if the client can see the reason phrase, false otherwise.</param>
        internal ApiExceptionResponse(Exception exception, HttpStatusCode code, bool visibleOnClient)
            : this(exception.Message, exception.GetType(), exception.StackTrace)
        {
            this.HttpStatus = code;
            this.VisibleOnClient = visibleOnClient;

            this.InnerExceptionMessage = exception.InnerException?.Message;
        }

        /// <summary>
        /// Gets or sets the ReasonPhrase.
        /// </summary>
        /// <remarks>This can also be set to a public exception message if VisibleOnClient is true.</remarks>
        [DataMember]
        public string ReasonPhrase { get; set; } = "REST API Exception";

        /// <summary>
        /// Gets or sets the HTTP status code.
        /// </summary>
        [DataMember]
        public HttpStatusCode HttpStatus { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the full name of the error type.
        /// </summary>
        [DataMember]
        public string ErrorType { get; set; }

        /// <summary>
        /// List of Details found within each error
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<ErrorDetail> ErrorDetails { get; set; }

        /// <summary>
        /// Gets or sets a list of ErrorDetailEx objects
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<object> ErrorDetailsEx { get; set; }

        /// <summary>
        /// True if this message is intended for the client, false otherwise.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        internal bool VisibleOnClient { get; set; }

        /// <summary>
        /// Gets or sets the CorrelationId from server logging
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid? CorrelationId { get; set; }

        /// <summary>
        /// Omitted from the serialized output when there is no inner exception.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string InnerExceptionMessage { get; set; }

        /// <summary>
        /// Order matters here. BusinessObjectException and ExceptionBase are both cast to
        /// BrironixTemplateExceptionBase below, so they would also satisfy the catch-all template
        /// branch of GetServiceExceptionResponse. Checking business-object types first keeps their
        /// 404/409/400 mapping. Example: a RecordNotFoundException returns 404 from the second
        /// classifier and never reaches the third.
        /// </summary>
        public static ApiExceptionResponse Create(Exception exception)
        {
            ApiExceptionResponse response = GetRestApiExceptionResponse(exception);

            if (response != null)
            {
                return response;
            }

            response = GetBusinessObjectExceptionResponse(exception);

            if (response != null)
            {
                return response;
            }

            response = GetServiceExceptionResponse(exception);

            if (response != null)
            {
                return response;
            }

            // Any exception no classifier matches, such as an ArgumentException, becomes 500 with
            // VisibleOnClient false.
            return new ApiExceptionResponse(exception, HttpStatusCode.InternalServerError, false);
        }

        /// <summary>
        /// Base step shared by the other SetProperties overloads; it copies only the correlation
        /// id.
        /// </summary>
        private void SetProperties(BrironixTemplateExceptionBase exception)
        {
            this.CorrelationId = exception.CorrelationId;
        }

        private void SetProperties(BusinessObjectException exception)
        {
            // The cast selects the base overload; without it the call would bind to this same
            // method and recurse.
            SetProperties((BrironixTemplateExceptionBase)exception);

            // Capacity is sized to the message count, so an empty message list yields an empty
            // list rather than null.
            this.ErrorDetails = new List<ErrorDetail>(exception.ExceptionMessageList.Count);

            foreach (BusinessObjectMessage boMessage in exception.ExceptionMessageList)
            {
                var detail = new ErrorDetail()
                {
                    Message = boMessage.Message,
                    Program = boMessage.Program,
                    Method = boMessage.Method,
                    Table = boMessage.Table,
                    Field = boMessage.Field,
                    Type = boMessage.Type.ToString()
                };

                // Non-positive line and column numbers and an empty RowId leave the nullable
                // fields null, and EmitDefaultValue=false then drops them from the output.
                // Example: LineNumber 0 is omitted, while 12 is emitted.
                if (boMessage.LineNumber > 0)
                {
                    detail.LineNumber = boMessage.LineNumber;
                }

                if (boMessage.ColumnNumber > 0)
                {
                    detail.ColumnNumber = boMessage.ColumnNumber;
                }

                if (boMessage.RowId != Guid.Empty)
                {
                    detail.RowID = boMessage.RowId;
                }

                ErrorDetails.Add(detail);
            }
        }

        private void SetProperties(ExceptionBase exception)
        {
            SetProperties((BrironixTemplateExceptionBase)exception);

            // Always holds exactly one detail, describing the exception itself; Table, Field and
            // Type are not available on this exception type.
            this.ErrorDetails = new List<ErrorDetail>(1);

            var detail = new ErrorDetail()
            {
                Message = exception.Message,
                Program = exception.Program,
                Method = exception.Method
            };

            if (exception.LineNumber > 0)
            {
                detail.LineNumber = exception.LineNumber;
            }

            if (exception.ColumnNumber > 0)
            {
                detail.ColumnNumber = exception.ColumnNumber;
            }

            ErrorDetails.Add(detail);
        }

        /// <summary>
        /// Uses exact type comparison, so a subclass of UnauthorizedAccessException or ApiException
        /// does not match here and falls through to the later classifiers.
        /// </summary>
        private static ApiExceptionResponse GetRestApiExceptionResponse(Exception exception)
        {
            Type exceptionType = exception.GetType();

            if (exceptionType == typeof(UnauthorizedAccessException))
            {
                return new ApiExceptionResponse(exception, HttpStatusCode.Forbidden, true);
            }
            else if (exceptionType == typeof(ApiException))
            {
                return new ApiExceptionResponse((ApiException)exception);
            }
            else if (exceptionType.Name == "ODataException")
            {
                return new ApiExceptionResponse(exception, HttpStatusCode.BadRequest, true);
            }

            return null;
        }

        private static ApiExceptionResponse GetBusinessObjectExceptionResponse(Exception exception)
        {
            Type exceptionType = exception.GetType();

            // These two exact-type checks must come before the IsAssignableFrom check, which would
            // otherwise map them to 400. Example: DuplicateRecordException gives 409 Conflict,
            // while a plain BusinessObjectException gives 400.
            if (exceptionType == typeof(RecordNotFoundException))
            {
                return new ApiExceptionResponse((BusinessObjectException)exception, HttpStatusCode.NotFound);
            }
            else if (exceptionType == typeof(DuplicateRecordException))
            {
                return new ApiExceptionResponse((BusinessObjectException)exception, HttpStatusCode.Conflict);
            }
            else if (typeof(BusinessObjectException).IsAssignableFrom(exceptionType))
            {
                return new ApiExceptionResponse((BusinessObjectException)exception);
            }

            return null;
        }

        private static ApiExceptionResponse GetServiceExceptionResponse(Exception exception)
        {
            Type exceptionType = exception.GetType();

            if (exceptionType == typeof(InvalidSessionException))
            {
                // The cast to BrironixTemplateExceptionBase selects that constructor overload, so
                // the responses in these branches carry a correlation id but no ErrorDetails.
                return new ApiExceptionResponse((BrironixTemplateExceptionBase)exception, HttpStatusCode.Gone);
            }
            else if (exceptionType == typeof(ConversionsPendingException) || exceptionType == typeof(ConversionsPendingExceptionSM))
            {
                return new ApiExceptionResponse((BrironixTemplateExceptionBase)exception, HttpStatusCode.ServiceUnavailable);
            }
            else if (exceptionType == typeof(DBMismatchException))
            {
                return new ApiExceptionResponse((BrironixTemplateExceptionBase)exception, HttpStatusCode.ServiceUnavailable);
            }
            else if (typeof(SecurityAccessException).IsAssignableFrom(exceptionType))
            {
                return new ApiExceptionResponse((BrironixTemplateExceptionBase)exception, HttpStatusCode.Forbidden);
            }
            else if (typeof(ExceptionBase).IsAssignableFrom(exceptionType))
            {
                return new ApiExceptionResponse((ExceptionBase)exception, HttpStatusCode.BadRequest);
            }
            else if (typeof(BrironixTemplateExceptionBase).IsAssignableFrom(exceptionType))
            {
                // Template exceptions that also implement IBrironixException try to send their
                // message data list with status 500. If GetMessageDataList or the constructor
                // throws, the error is swallowed and control reaches the 400 response below, which
                // has no such list.
                if (exception is IBrironixException brironixException)
                {
                    try
                    {
                        var publicMessages = brironixException.GetMessageDataList();
                        return new ApiExceptionResponse(
                            exception,
                            publicMessages,
                            HttpStatusCode.InternalServerError,
                            ((BrironixTemplateExceptionBase)exception).Classification == ExceptionClassification.Public
                        );
                    }
                    catch { }
                }

                var restrictedException = (BrironixTemplateExceptionBase)exception;
                return new ApiExceptionResponse(restrictedException, HttpStatusCode.BadRequest);
            }

            return null;
        }

        /// <summary>
        /// Reports whether givenType implements, is, or derives from a constructed form of the open
        /// generic genericType. It checks interfaces first, then the type itself, then each base
        /// type recursively until BaseType is null. Example: List&lt;int&gt; with
        /// typeof(IEnumerable&lt;&gt;) is true via its interfaces. A closed argument such as
        /// IEnumerable&lt;int&gt; never matches, because GetGenericTypeDefinition returns open
        /// definitions.
        /// </summary>
        public static bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            foreach (var it in givenType.GetInterfaces())
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                {
                    return true;
                }
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
            {
                return true;
            }

            Type baseType = givenType.BaseType;
            return baseType != null && IsAssignableToGenericType(baseType, genericType);
        }

        /// <summary>
        /// Flat, serializable view of a single message; every member is optional in the output.
        /// </summary>
        [Serializable, DataContract]
        public class ErrorDetail
        {
            [DataMember(EmitDefaultValue = false)]
            public string Message { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string Type { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string Table { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string Field { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string Program { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string Method { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public int? ColumnNumber { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public int? LineNumber { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public Guid? RowID { get; set; }
        }
    }

    /// <summary>
    /// Carries the raw response, its body text and any parsed error body, so callers can inspect
    /// the failure beyond the message text.
    /// </summary>
    class UnknownRestException
        : Exception
    {
        public UnknownRestException(HttpResponseMessage responseMessage, string content, ApiExceptionResponse apiExceptionResponse)
            : base(BuildErrorMessage(responseMessage, apiExceptionResponse, content))
        {
            ResponseMessage = responseMessage;
            Content = content;

            ApiExceptionResponse = apiExceptionResponse;
        }

        public ApiExceptionResponse ApiExceptionResponse { get; }
        public string Content { get; }

        public HttpResponseMessage ResponseMessage { get; }
        /// <summary>
        /// Static because it runs inside the base constructor call, before any instance state
        /// exists. The message is the parsed ErrorMessage if present, otherwise up to 1024
        /// characters of the body, otherwise the response ReasonPhrase, passed through a resource
        /// formatter. Example: a 5000-character body with no parsed error yields its first 1024
        /// characters.
        /// </summary>
        private static string BuildErrorMessage(HttpResponseMessage responseMessage, ApiExceptionResponse apiExceptionResponse, string content)
        {
            if (apiExceptionResponse?.ErrorMessage != null)
            {
                return apiExceptionResponse.ErrorMessage;
            }

            var errorContent = content == null
                ? string.Empty
                : content.Length > 1024
                    ? content.Substring(0, 1024)
                    : content;
            // Covers both null and empty content; ReasonPhrase may itself be null, and a null
            // response message also yields null here.
            if (string.IsNullOrEmpty(errorContent))
            {
                errorContent = responseMessage?.ReasonPhrase;
            }

            return Brironix.ServiceModel.Resources.Strings.UnknownRestExceptionMessage(errorContent);
        }
    }
}
