using System;
using System.Runtime.Serialization;
using Brironix.ServiceModel.Headers;
using Brironix.ServiceModel;

namespace Brironix.Hosting
{
	/// <summary>
	/// SOAP header class for passing Api Key to server.
	/// </summary>
	[DataContract]
	public class ApiKey : ICallHeader
	{
		/// <summary>The logical name used to identify the header in a WCF soap message.</summary>
        public string Name
        {
            get
            {
                // The header is found by this name together with Namespace. Both strings must
                // match exactly on sender and receiver, or the header is not found.
                return "ApiKey";
            }
        }

        /// <summary>The logical namespace used to identify the header in a WCF soap message.</summary>
        public string Namespace
        {
            get
            {
                // Name and Namespace have no [DataMember], so they only identify the header and
                // are not serialized inside it. DataContractSerializer does not run constructors,
                // so the initializers below ("UNKNOWN", String.Empty, false) apply only to
                // instances built locally. A received header that omits a member leaves it null.
                return "urn:epic:headers:ApiKey";
            }
        }
		

		/// <summary>
		/// Key for authenticating a call to an appserver service.
		/// </summary>
		[DataMember]
		public string Key { get; set; } = String.Empty;

        /// <summary>
        /// ApiKey ID. (Used for Logging) 
        /// </summary>
        [DataMember]
		public string ApiKeyID { get; set; } = String.Empty;

        /// <summary>
        /// The URL the call came from. If a browser call it is the document being browsed.
        /// </summary>
        [DataMember]
		public string URLCall { get; set; } = String.Empty;

        /// <summary>
        /// The service being called (Used for logging)
        /// </summary>
        [DataMember]
		public string Service { get; set; } = "UNKNOWN";

        /// <summary>
        /// The method being called (Used for logging) 
        /// </summary>
        [DataMember]
        public string MethodName { get; set; } = "UNKNOWN";

        /// <summary>
        /// The parameter QueryID, use by BPMData services to Transfer QueryID value.
        /// </summary>
        [DataMember]
        public string QueryID { get; set; } = String.Empty;

		/// <summary>
		/// The SystemKey is currently only shows if the call is Management Studio.
		/// </summary>
        [DataMember]
        public bool SystemKey { get; set; } = false;
    }
}
