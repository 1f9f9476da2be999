/*
 * Plain settings holder for one named environment: server address, sign-in details, single sign-on
 * flag, endpoint binding, Azure AD identifiers, stack trace logging switch, cryptography choice
 * and documentation address.
 */
namespace Brironix.DMT.UI.Utilities
{
    public class BrironixEnvironment
    {
        public string EnvironmentName { get; set; }

        public string AppServerUrl { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool Sso { get; set; }

        public string EndpointBinding { get; set; }

        public string AzureADDirectoryID { get; set; }

        public string AzureADWebAppID { get; set; }

        public string AzureADNativeClientAppID { get; set; }

        public bool LogExceptionStackTrace { get; set; }

        public string CryptographyRegime { get; set; }

        public string DMTDocumentationURL { get; set; }
    }
}
