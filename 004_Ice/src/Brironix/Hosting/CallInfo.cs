using System;
using System.Runtime.Serialization;
using Brironix.ServiceModel;
using Brironix.ServiceModel.Headers;
using Ice.Shared.Wcf;

namespace Brironix.Hosting
{
    /// <summary>
    /// This header carries a correlation id so one call can be traced across services.
    /// </summary>
    [DataContract]
    public class CallInfo : ICallHeader
    {
        public static readonly string HeaderName = "CallInfo";
        public static readonly string HeaderNamespace = "urn:epic:headers:CallInfo";

        /// <summary>The logical name used to identify the header in a WCF soap message.</summary>
        public string Name
        {
            get
            {
                return CallInfo.HeaderName;
            }
        }

        /// <summary>The logical namespace used to identify the header in a WCF soap message.</summary>
        public string Namespace
        {
            get
            {
                return CallInfo.HeaderNamespace;
            }
        }

        [DataMember]
        public Guid CorrelationId { get; set; }

        /// <summary>
        /// This is internal and assignable, so the header source can be replaced without a WCF
        /// operation context.
        /// </summary>
        internal static Func<CallInfo> FromIncomingMessageHeaders =
            () => WcfHelper.GetHeader<CallInfo>(CallInfo.HeaderName, CallInfo.HeaderNamespace);

        public static Guid GetCurrentCorrelationId()
        {
            var header = FromIncomingMessageHeaders();
            // When there is no CallInfo header, the result is Guid.Empty rather than an exception.
            return header == null ? Guid.Empty : header.CorrelationId;
        }
    }
        
}
