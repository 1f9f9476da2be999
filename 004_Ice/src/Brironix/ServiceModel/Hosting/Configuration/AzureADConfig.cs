namespace Brironix.ServiceModel.Hosting.Configuration
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Azure AD configuration.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AzureADConfig
    {
        /// <summary>
        /// Gets or sets the Azure Directory ID.
        /// </summary>
        [DataMember]
        public string DirectoryID { get; set; }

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
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }
    }
}
