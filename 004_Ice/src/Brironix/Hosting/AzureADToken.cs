using System.Runtime.Serialization;
using Brironix.ServiceModel.Headers;
using Brironix.ServiceModel;

namespace Brironix.Hosting
{
	/// <summary>
	/// SOAP header class for passing Azure AD token to server.
	/// </summary>
	[DataContract]
	public class AzureADToken : ICallHeader
	{
		/// <summary>The logical name used to identify the header in a WCF soap message.</summary>
        public string Name
        {
            get
            {
                // Name and namespace are static so receivers can look up the header without an
                // instance.
                return AzureADToken.HeaderName;
            }
        }

        /// <summary>The logical namespace used to identify the header in a WCF soap message.</summary>
        public string Namespace
        {
            get
            {
                return AzureADToken.HeaderNamespace;
            }
        }

		public static readonly string HeaderName = "AzureADToken";
		/// <summary>
		/// The namespace ends in "AzureADTokenHeader" while the name is "AzureADToken". Both exact
		/// strings are needed to find the header.
		/// </summary>
		public static readonly string HeaderNamespace = "urn:epic:headers:AzureADTokenHeader";

		/// <summary>
		/// The Azure AD token text.
		/// </summary>
		[DataMember(Order = 0)]
		public string Token { get; set; }


	}
}
