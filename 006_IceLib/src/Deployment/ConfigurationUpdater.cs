using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Ice.Lib.Deployment
{
    public static class ConfigurationUpdater
    {
        /// <summary>
        /// Handles an exception that was thrown when trying to read a configuration file.
        /// </summary>
        /// <param name="isLocal">true if the file is user settings, false if it's the server version</param>
        /// <param name="fileName">If the running config file, pass the entire file name. Otherwise, pass the file name without the directory.</param>
        /// <param name="exception">The exception that was thrown while trying to read the configuration file.</param>
        public static void HandleCorruptConfigurationFile(bool isLocal, string fileName, Exception exception)
        {
            //If we're not using the user version, just use the filename instead of the whole path for readability.
            if (!isLocal)
            {
                fileName = Path.GetFileName(fileName);
            }

            //Consider the following logic:
            //1: If it is the running configuration file, immediately error.
            //2: Otherwise, only build the message.

            //Find the correct messages to use
            string messageToUse;
            // Only the running configuration file aborts with ConfigurationErrorsException; for
            // any other file the method returns normally without raising anything.
            if (ConfigurationUpdater.IsRunningConfigurationFile(fileName))
            {
                if (isLocal)
                {
                    messageToUse = DeploymentResources.LocalConfigFileCorruptMustFix;
                }
                else
                {
                    messageToUse = DeploymentResources.ServerConfigFileCorruptMustFix;
                }

                messageToUse = String.Format(CultureInfo.CurrentCulture, messageToUse, fileName, exception.Message);

                throw new ConfigurationErrorsException(messageToUse);
            }

            if (isLocal)
            {
                messageToUse = DeploymentResources.ConfigurationFileCorrupt;
            }
            else
            {
                messageToUse = DeploymentResources.ServerConfigFileCorrupt;
            }

            messageToUse = String.Format(CultureInfo.CurrentCulture, messageToUse, fileName, exception.Message);

        }

        /// <summary>
        /// Returns true if the given filename is the running configuration file.
        /// </summary>
        /// <param name="fileName">File to check</param>
        /// <returns>True if the running config file</returns>
        public static bool IsRunningConfigurationFile(string fileName)
        {
            // With this left null, String.Equals can only be true for a null file name, so the
            // throwing branch above is reached only then.
            string runningConfigFileName = null;
            return String.Equals(Path.GetFileName(fileName), runningConfigFileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Updates the local configuration XML with changes from the given stream.
        /// </summary>
        /// <param name="localConfiguration"></param>
        /// <param name="configurationStream"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static XmlDocument UpdateLocalConfigurationXml(XmlDocument localConfiguration, Stream configurationStream, string fileName)
        {
            var serverConfigurationXml = new XmlDocument();
            // A null resolver stops the server document from fetching external DTDs or entities
            // while loading.
            serverConfigurationXml.XmlResolver = null;
            try
            {
                serverConfigurationXml.Load(configurationStream);
            }
            catch (XmlException e)
            {
                // A server file that is not well-formed XML leaves the local document unchanged,
                // and it is returned as is.
                HandleCorruptConfigurationFile(false, fileName, e);
                return localConfiguration;
            }

            // Since the appSettings section has ALREADY been merged, we want to use the working version
            // so we don't obliterate the local settings that are supposed to be deployed locally.
            var newConfiguration = serverConfigurationXml;

            XmlElement userSettings = localConfiguration.DocumentElement["userSettings"];

            // Only want to do this if there's valid data between the tags.
            if (userSettings != null && userSettings.ChildNodes.Count > 0)
            {
                // ImportNode with deep copy is needed because a node cannot be inserted into a
                // different XmlDocument directly.
                XmlNode importedUserSettingElement = newConfiguration.ImportNode(userSettings, true);
                XmlElement userSettingsInDestination = newConfiguration.DocumentElement["userSettings"];
                if (userSettingsInDestination == null)
                {
                    newConfiguration.DocumentElement.AppendChild(importedUserSettingElement);
                }
                else
                {
                    newConfiguration.DocumentElement.ReplaceChild(importedUserSettingElement, userSettingsInDestination);
                }
            }

            ClearLaunchType(newConfiguration);

            return newConfiguration;
        }

        internal static void ClearLaunchType(XmlDocument newSysconfig)
        {
            // Only the first LaunchType found under any userSettings element is changed.
            XmlNode node = newSysconfig.SelectSingleNode("//userSettings/LaunchType");
            if (node != null &&
                node.Attributes.GetNamedItem("value") != null &&
                node.Attributes.GetNamedItem("options") != null)
            {
                // Example: value "Shell" with options "Shell|MainMenu" becomes value "" with
                // options "Shell|MainMenu|KineticHome".
                if (node.Attributes["value"].Value.Equals("Shell", StringComparison.OrdinalIgnoreCase) &&
                    node.Attributes["options"].Value.Equals("Shell|MainMenu", StringComparison.OrdinalIgnoreCase))
                {
                    node.Attributes["value"].Value = "";
                    node.Attributes["options"].Value = "Shell|MainMenu|KineticHome";
                }
                // These checks run after the one above, on the already updated values, and each
                // one applies on its own.
                if (node.Attributes["options"].Value.Equals("Shell|MainMenu|ActiveHome", StringComparison.OrdinalIgnoreCase))
                {
                    node.Attributes["options"].Value = "Shell|MainMenu|KineticHome";
                }
                if (node.Attributes["value"].Value.Equals("ActiveHome", StringComparison.OrdinalIgnoreCase))
                {
                    node.Attributes["value"].Value = "KineticHome";
                }
            }
        }
    }
}
