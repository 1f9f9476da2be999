using System;
using System.Linq;
namespace Ice.Api.Client
{
    /// <summary>
    /// Provides URL building for application servers.
    /// </summary>
    internal static class AppServerUrlBuilder
    {
        private const string AppsFolder = "Apps";
        private const string HomeFolder = "Home";

        /// <summary>
        /// Makes a new URL based off of an already existing Brironix Appserver URL (Staging or Home page URL)
        /// with the first Brironix 10 App folder in the path (could be Home, etc.)
        /// </summary>
        /// <param name="appServerUrl"></param>
        /// <param name="homePageUrl">Raw url, can be either on the app context base (typically it will be a home page url)</param>
        /// <returns name="url">A new URL based off the one given with scheme, host, etc.</returns>
        public static string BuildUrl(string appServerUrl, string homePageUrl)
        {
            Uri uri = BuildUri(appServerUrl, homePageUrl);
            return uri?.ToString();
        }

        /// <summary>
        /// Makes a new URL based off of an already existing Brironix Appserver URL (Staging or Home page URL)
        /// with the first Brironix 10 App folder in the path (could be Home, etc.)
        /// </summary>
        /// <param name="appServerUrl"></param>
        /// <param name="homePageUrl">Raw url, can be either on the app context base (typically it will be a home page url)</param>
        /// <returns name="Uri">A new Uri with the homePageUrl</returns>
        public static Uri BuildUri(string appServerUrl, string homePageUrl)
        {
            Uri uri = BuildUriFromHomePageUrl(homePageUrl);
            return uri ?? BuildUriFromAppServerUrl(appServerUrl);
        }

        private static Uri BuildUriFromAppServerUrl(string appServerUrl)
        {
            if (string.IsNullOrWhiteSpace(appServerUrl))
            {
                return null;
            }

            // A trailing slash makes UriBuilder treat the last segment as a folder.
            UriBuilder builder = new UriBuilder(TerminateWithSlash(appServerUrl));

            // Non-HTTP schemes become https; port -1 drops the explicit port so the scheme default
            // is used.
            if (builder.Scheme != Uri.UriSchemeHttp && builder.Scheme != Uri.UriSchemeHttps)
            {
                builder.Scheme = Uri.UriSchemeHttps;
                builder.Port = -1;
            }

            return builder.Uri;
        }

        private static Uri BuildUriFromHomePageUrl(string homePageUrl)
        {
            if (string.IsNullOrWhiteSpace(homePageUrl))
            {
                return null;
            }

            UriBuilder builder = new UriBuilder(TerminateWithSlash(homePageUrl));
            int truncateAt = GetUriSegmentToTruncate(builder.Uri.Segments);

            // Without an Apps or Home folder, the home page URL is ignored and the app server URL
            // is used instead.
            if (truncateAt < 0)
            {
                return null;
            }

            // Keeps the segments before the matched folder; for the example above the path becomes
            // "/Server/".
            builder.Path = string.Concat(builder.Uri.Segments.Take(truncateAt));
            return builder.Uri;
        }

        /// <summary>
        /// Given a list of segments, checks for either an Apps folder root or a Home folder root.
        /// </summary>
        /// <remarks>Apps folder trumps Home folder.</remarks>
        /// <param name="segments"></param>
        /// <returns>A value greater than -1 if a folder exists, -1 otherwise.</returns>
        private static int GetUriSegmentToTruncate(string[] segments)
        {
            int appsIndex = -1;
            int homeIndex = -1;

            // Starts at index 2 so the root "/" and the first path segment can never match.
            for (int i = 2; i < segments.Length; i++)
            {
                string folder = segments[i];

                if (folder.EndsWith("/"))
                {
                    folder = folder.Substring(0, folder.Length - 1);
                }

                if (folder.Equals(AppsFolder, StringComparison.OrdinalIgnoreCase))
                {
                    // The last match wins, so the deepest Apps or Home folder is the one used.
                    appsIndex = i;
                }
                if (folder.Equals(HomeFolder, StringComparison.OrdinalIgnoreCase))
                {
                    homeIndex = i;
                }
            }

            // An Apps match takes precedence over a Home match at any position.
            return appsIndex < 0 ? homeIndex : appsIndex;
        }

        private static string TerminateWithSlash(string url)
        {
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
