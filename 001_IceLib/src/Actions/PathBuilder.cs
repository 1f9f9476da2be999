/*
 * Builds the folder paths that client files are deployed from and the local config path.
 * Customizations live under Custom\Client\<DirectoryName>, and the plain application lives under
 * Client.
 */
using System.IO;

namespace Ice.Lib.Actions
{
    public static class PathBuilder
    {
        /// <summary>
        /// Example: deploymentPath "D" with DirectoryName "X" gives D\Custom\Client\X, and a null
        /// customization gives D\Client.
        /// </summary>
        public static string BuildClientPath(string deploymentPath, Customization customization)
        {
            if (customization != null)
            {
                return Path.Combine(deploymentPath, "Custom", "Client", customization.DirectoryName);
            }
            else
            {
                return Path.Combine(deploymentPath, "Client");
            }
        }

        public static string BuildLocalConfigPath(string workingPath)
        {
            return Path.Combine(workingPath, "config");
        }

        public static string GetCustomizationDeploymentFolder(string deploymentPath, Customization customization)
        {
            // DirectoryName is used as is when it exists as a directory, whether absolute or
            // relative to the current directory; otherwise the standard client path is built.
            if (customization != null && !string.IsNullOrEmpty(customization.DirectoryName) && Directory.Exists(customization.DirectoryName))
            {
                return customization.DirectoryName;
            }

            return BuildClientPath(deploymentPath, customization);
        }
    }
}
