using System;
using System.Runtime.Serialization;
using Brironix.ServiceModel.Headers;

namespace Brironix.Hosting
{
    /// <summary>
    /// SOAP header class for passing caller state to server. 
    /// </summary>
    [DataContract]
    public class CallerInfo : ICallHeader
    {
		/// <summary>The logical name used to identify the header in a WCF soap message.</summary>
        public string Name
        {
            get
            {
                // A fixed literal; sender and receiver must use the same name and namespace.
                return "CallerInfo";
            }
        }

        /// <summary>The logical namespace used to identify the header in a WCF soap message.</summary>
        public string Namespace
        {
            get
            {
                return "urn:epic:headers:CallerInfo";
            }
        }

        /// <summary>
        /// These defaults apply only when the object is built locally. DataContractSerializer does
        /// not call constructors, so a deserialized header keeps the values that were sent.
        /// </summary>
        public CallerInfo()
        {
            this.MachineName = "Unknown";
            this.LoginId = "Unknown";
            this.ProcessId = "Unknown";
            this.IpAddress = "Unknown";
            // Empty means the client supplied no activity id.
            this.ClientActivityId = Guid.Empty;
            // A new id for each locally built instance, so two CallerInfo objects never share a
            // ServerActivityId.
            this.ServerActivityId = Guid.NewGuid();
        }

        /// <summary>
        /// The machine name of the caller.
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// The login id of the current user.
        /// </summary>
        [DataMember]
        public string LoginId  { get; set; }

        /// <summary>
        /// The current process id.
        /// </summary>
        [DataMember]
        public string ProcessId { get; set; }

        /// <summary>
        /// The IP address from the current caller.
        /// </summary>
        [DataMember]
        public string IpAddress { get; set; }

        /// <summary>
        /// Activity id of the client process.
        /// </summary>
        [DataMember]
        public Guid ClientActivityId { get; set; }

        /// <summary>
        /// Id used by Erp for troubleshooting / traceability across machine boundaries.
        /// </summary>
        [DataMember]
        public Guid ServerActivityId { get; set; }
    }
}
