using System.Runtime.Serialization;
using Brironix.ServiceModel.Headers;

namespace Brironix.Hosting
{
    /// <summary>
    /// MessageHeader class that allows passing JWT to WCF services.
    /// </summary>
    [DataContract]
	public class AuthTokenHeader : ICallHeader
    {
		/// <summary>The logical name used to identify the header in a WCF soap message.</summary>
        public string Name
        {
            get
            {
                // Taken from AuthTokenHelper so that this header and any lookup using the helper's
                // constants use the same name and namespace.
                return AuthTokenHelper.HeaderName;
            }
        }

        /// <summary>The logical namespace used to identify the header in a WCF soap message.</summary>
        public string Namespace
        {
            get
            {
                // The namespace must match on both ends; Token is the header's only serialized
                // member.
                return AuthTokenHelper.HeaderNamespace;
            }
        }

        /// <summary>
        /// The text of the JWT login token.
        /// </summary>
        [DataMember(Order = 0)]
        public string Token { get; set; }
    }
}
