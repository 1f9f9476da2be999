namespace Brironix.ServiceModel.Hosting.Configuration
{
    using System.Runtime.Serialization;

    /// <summary>
    /// IdentityProvider configuration.
    /// </summary>
    [DataContract(Namespace = "")]
    public class IdentityProviderConfig
    {
        /// <summary>
        /// Gets or sets the Enabled value.
        /// </summary>
        [DataMember]
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the endpoint URL.
        /// </summary>
        [DataMember]
        public string Endpoint { get; set; }

        /// <summary>
        /// Gets or sets the Azure AD Web Application ID.
        /// </summary>
        [DataMember]
        public string WebAppID { get; set; }

        /// <summary>
        /// Gets or sets the Azure AD Native Client Application ID.
        /// </summary>
        [DataMember]
        public string NativeClientAppID { get; set; }

        /// <summary>
        /// Gets or sets the API Scope.
        /// </summary>
        [DataMember]
        public string ApiScope { get; set; }
    }
}
