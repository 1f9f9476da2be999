/*
 * Fetches an XML configuration document from an application server and maps named sections of it
 * onto config objects. Each public method builds the URL, gets the text through
 * GetConfigurationDocument, then passes it to the string overload. That overload finds the section
 * with GetSection and reads its fields with GetXmlNodeText. The shared HttpClient's Accept headers
 * are switched to application/xml for the request and restored afterwards. A missing or unparsable
 * section yields null, while a non-success status makes GetConfigAsync throw HttpRequestException.
 */
namespace Brironix.ServiceModel.Hosting.Configuration
{
    using Ice.Diagnostics;
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Xml;
    using Brironix.Utilities;

    /// <summary>
    /// Loads the .configuration configurations from a MT/Azure AD server.
    /// </summary>
    public static class Loader
    {
        /// <summary>
        /// Trailing slashes are trimmed first, so a base of 'srv/' or 'srv' both give
        /// 'srv/api/.configuration?TenantID=' followed by the tenant ID exactly as passed.
        /// </summary>
        internal static string GetConfigurationUrlForTenant(string asUrl, string tenantID)
        {
            return asUrl.TrimEnd('/') + "/api/.configuration?TenantID=" + tenantID;
        }

        internal static string GetConfigurationUrl(string asUrl)
        {
            return asUrl.TrimEnd('/') + "/api/.configuration";
        }

        /// <summary>
        /// Gets the Azure AD configuration.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="appServerUrl">The app server URL.</param>
        /// <param name="tenantID">The tenant ID.</param>
        /// <returns>Returns the Azure AD configutation object if the configuration is found; otherwise null.</returns>
        public static AzureADConfig GetAzureADConfig(HttpClient httpClient, string appServerUrl, string tenantID)
        {
            string xmlString = GetConfigurationDocument(httpClient, GetConfigurationUrlForTenant(appServerUrl, tenantID));
            return GetAzureADConfig(xmlString);
        }

        /// <summary>
        /// Gets the identity provider config.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="appServerUrl">The application server URL.</param>
        /// <returns>Returns the IdentityProvider configutation object if the configuration is found; otherwise null.</returns>
        public static IdentityProviderConfig GetIdentityProviderConfig(HttpClient httpClient, string appServerUrl)
        {
            string xmlString = GetConfigurationDocument(httpClient, GetConfigurationUrl(appServerUrl));
            return GetIdentityProviderConfig(xmlString);
        }

        internal static AzureADConfig GetAzureADConfig(string xmlString)
        {
            // Null here means the text did not parse or its root has no direct AzureADSettings
            // child.
            XmlElement node = GetSection(xmlString, "AzureADSettings");
            if (node == null)
            {
                return null;
            }

            // Each field comes from the first matching descendant, and an absent element gives an
            // empty string rather than null.
            var config = new AzureADConfig()
            {
                DirectoryID = GetXmlNodeText(node, "DirectoryID"),
                WebAppID = GetXmlNodeText(node, "WebAppID"),
                NativeClientAppID = GetXmlNodeText(node, "NativeClientAppID"),
                Description = GetXmlNodeText(node, "Description"),
            };

            return config;
        }

        internal static IdentityProviderConfig GetIdentityProviderConfig(string xmlString)
        {
            XmlElement node = GetSection(xmlString, "IdentityProvider");
            if (node == null)
            {
                return null;
            }
            var enabled = GetXmlNodeText(node, "Enabled");
            var config = new IdentityProviderConfig();
            // Only a case-insensitive "true" enables the provider, so "True" counts, but "1",
            // other text or a missing element (read as "") gives false.
            config.Enabled = string.Equals("true", enabled, StringComparison.OrdinalIgnoreCase);
            config.Endpoint = GetXmlNodeText(node, "Endpoint");
            config.NativeClientAppID = GetXmlNodeText(node, "NativeClientAppID");
            config.WebAppID = GetXmlNodeText(node, "WebAppID");
            config.ApiScope = GetXmlNodeText(node, "ApiScope");

            return config;
        }

        /// <summary>
        /// Returns the first direct child of the root element with that name, so a section nested
        /// deeper is not found and yields null.
        /// </summary>
        internal static XmlElement GetSection(string xmlString, string sectionName)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(xmlString);
                return xmldoc.DocumentElement?[sectionName];
            }
            catch (Exception e)
            {
                // Malformed or empty input is logged together with the raw text and reported as a
                // missing section instead of being thrown.
                DataTracer.WriteException(new Exception("Unable to get configuration from: " + xmlString, e));
                return null;
            }
        }

        /// <summary>
        /// Unlike GetSection, this searches all descendants of the section, not only its direct
        /// children, and takes the first match in document order.
        /// </summary>
        internal static string GetXmlNodeText(XmlElement node, string nodeName)
        {
            var nodes = node.GetElementsByTagName(nodeName);
            if (nodes == null || nodes.Count == 0)
            {
                return "";
            }

            return nodes[0].InnerText;
        }

        /// <summary>
        /// Switches the client's Accept headers to application/xml for one request; ToList
        /// snapshots the current values first, because Clear would otherwise empty the only copy.
        /// </summary>
        private static string GetConfigurationDocument(HttpClient httpClient, string configurationUrl)
        {
            var original = httpClient.DefaultRequestHeaders.Accept.ToList();
            try
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));

                return AsyncHelper.RunSync<string>(() => GetConfigAsync(httpClient, configurationUrl));
            }
            finally
            {
                // Runs even when the request throws, putting the snapshot back so later users of
                // the shared client keep their own Accept headers.
                httpClient.DefaultRequestHeaders.Accept.Clear();
                foreach (var m in original)
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(m);
                }
            }
        }

        private static async Task<string> GetConfigAsync(HttpClient httpClient, string configurationUrl)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, configurationUrl))
            {
                var response = await httpClient.SendAsync(request).ConfigureAwait(false);

                // The body is read before the status is checked, so the text of an error response
                // becomes the exception message below.
                string content = "";
                if (response.Content != null)
                {
                    content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }

                if (response.IsSuccessStatusCode)
                {
                    return content;
                }
                else
                {
                    throw new HttpRequestException(content);
                }
            }
        }
    }
}
