/*
 * Turns the *.sysconfig files in the client's Config folder into a list of BrironixEnvironment
 * objects. It then lets command-line arguments or an app-properties document pick one of them and
 * overlay fields on it. GetEnvironments feeds each file to GetConfigValues, which streams the XML
 * and keeps the value attribute of a fixed set of elements, and maps those keys onto an
 * environment. Both overlay methods find their match through GetEnvironmentByName and fall back to
 * the environment passed in. So the object they change is often the same instance held in the
 * list.
 */
using Brironix.DMT.Lib;
using Brironix.DMT.Lib.Helpers;
using Brironix.DMT.UI.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml;

namespace Brironix.DMT.UI
{
    internal static class ConfigurationHelper
    {
        /// <summary>
        /// Returns null when the path is empty or the file is absent; otherwise returns a
        /// dictionary keyed by element name that holds each element's value attribute. A key
        /// appears only when its element has a value attribute, and a repeated element overwrites
        /// the earlier value. If reading or parsing fails, the error is shown and the pairs
        /// gathered so far are returned, so a broken file can yield a partial or empty dictionary.
        /// </summary>
        public static Dictionary<string, string> GetConfigValues(string filepath)
        {
            if (string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
                return null;

            var configValues = new Dictionary<string, string>();
            // Tracks whether the reader is between the opening and closing userSettings tags,
            // because UserID and Password are taken only there.
            bool isUserSettings = false;

            try
            {
                using (XmlTextReader reader = new XmlTextReader(filepath))
                {
                    // With no resolver, the reader does not fetch external DTDs or entities that
                    // the file refers to.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            // Attributes are walked with MoveToNextAttribute, which leaves the
                            // reader on an attribute; the next Read then moves on to the following
                            // node.
                            case XmlNodeType.Element:
                                if (reader.Name == "userSettings")
                                {
                                    isUserSettings = true;
                                }

                                // AppServerURL, UserID, Password, SingleSignOn and Version match
                                // only in exact case, while the other names match ignoring case.
                                // Names are compared as written, prefix included, so a prefixed
                                // element does not match.
                                if (reader.Name == "AppServerURL")
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["AppServerURL"] = reader.Value;
                                        }
                                    }
                                }          
                                else if (reader.Name.Equals("EndpointBinding", StringComparison.OrdinalIgnoreCase))
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["EndpointBinding"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name.Equals("AzureADDirectoryID", StringComparison.OrdinalIgnoreCase) )
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["AzureADDirectoryID"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name.Equals("AzureADWebAppID", StringComparison.OrdinalIgnoreCase))
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["AzureADWebAppID"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name.Equals("AzureADNativeClientAppID", StringComparison.OrdinalIgnoreCase))
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["AzureADNativeClientAppID"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name.Equals("CryptographyRegime", StringComparison.OrdinalIgnoreCase))
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["CryptographyRegime"] = reader.Value;
                                        }
                                    }
                                }
                                else if (isUserSettings && reader.Name == "UserID")
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["UserID"] = reader.Value;
                                        }
                                    }
                                }
                                else if (isUserSettings && reader.Name == "Password")
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["Password"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name == "SingleSignOn")
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["SingleSignOn"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name == "Version")
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["Version"] = reader.Value;
                                        }
                                    }
                                }
                                else if (reader.Name.Equals("DMTDocumentationURL", StringComparison.OrdinalIgnoreCase))
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "value")
                                        {
                                            configValues["DMTDocumentationURL"] = reader.Value;
                                        }
                                    }
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Closing userSettings ends the section, so any later UserID or
                                // Password elements are skipped.
                                if (reader.Name == "userSettings")
                                {
                                    isUserSettings = false;
                                }
                                break;
                        }
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception, malformed XML included, is reported and swallowed, and the method
                // still returns what it collected.
                ShowReadError(filepath, ex);
            }

            return configValues;
        }

        /// <summary>
        /// Kept out of GetConfigValues so the WPF message box is loaded only when a file fails to
        /// read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowReadError(string filepath, Exception ex)
        {
            MessageBox.Show("Error: Failed to read config file\n " + filepath + "\n" + ex.Message, "Installation Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Builds one environment per *.sysconfig file in the Config subfolder of the client
        /// directory, in the order Directory.GetFiles returns them, which is not guaranteed to be
        /// sorted. Files with no recognised values are skipped. An environment is added to the
        /// result only when it has a non-empty AppServerURL.
        /// </summary>
        public static IList<BrironixEnvironment> GetEnvironments(DMTSession dmtSession)
        {
            var ret = new List<BrironixEnvironment>();
            string configDirectory = dmtSession.BrironixClientDirectory;
            // Adds a trailing backslash so that Config becomes a subfolder: C:\Client becomes
            // C:\Client\ and the search runs in C:\Client\Config.
            if (configDirectory[configDirectory.Length - 1] != '\\')
            {
                configDirectory = configDirectory + "\\";
            }

            foreach (string file in Directory.GetFiles(configDirectory + "Config", "*.sysconfig"))
            {
                Dictionary<string, string> configValues = GetConfigValues(file);
                // An empty dictionary means the file held none of the known elements or failed to
                // read, so no environment is built for it.
                if (configValues.Count > 0)
                {
                    // The name is the file name without its extension, so Prod.sysconfig becomes
                    // Prod. CryptographyRegime starts at None and is replaced only when the file
                    // sets it.
                    BrironixEnvironment environment = new BrironixEnvironment
                    {
                        EnvironmentName = System.IO.Path.GetFileNameWithoutExtension(file),
                        CryptographyRegime = CryptographyConstants.None
                    };

                    if (configValues.ContainsKey("AppServerURL"))
                        environment.AppServerUrl = configValues["AppServerURL"];
                    if (configValues.ContainsKey("EndpointBinding"))
                        environment.EndpointBinding = configValues["EndpointBinding"];
                    if (configValues.ContainsKey("CryptographyRegime"))
                        environment.CryptographyRegime = configValues["CryptographyRegime"];

                    // Assumes EndpointBinding is non-null, so a file without an EndpointBinding
                    // value throws here unless BrironixEnvironment gives it a default. The two
                    // Azure bindings take directory and app IDs. All other bindings take user
                    // name, password and single sign-on.
                    if (environment.EndpointBinding.Equals("HttpsBinaryAzureChannel", StringComparison.OrdinalIgnoreCase) ||
                        environment.EndpointBinding.Equals("HttpsOffloadBinaryAzureChannel", StringComparison.OrdinalIgnoreCase) )
                    {
                        if (configValues.ContainsKey("AzureADDirectoryID"))
                            environment.AzureADDirectoryID = configValues["AzureADDirectoryID"];
                        if (configValues.ContainsKey("AzureADWebAppID"))
                            environment.AzureADWebAppID = configValues["AzureADWebAppID"];
                        if (configValues.ContainsKey("AzureADNativeClientAppID"))
                            environment.AzureADNativeClientAppID = configValues["AzureADNativeClientAppID"];
                    }
                    else
                    {
                        if (configValues.ContainsKey("UserID"))
                            environment.UserName = configValues["UserID"];
                        if (configValues.ContainsKey("Password"))
                            environment.Password = configValues["Password"];

                        if (configValues.ContainsKey("SingleSignOn"))
                        {
                            bool _boolValue = false;
                            // TryParse accepts true or false in any letter case. Any other text,
                            // such as yes or 1, leaves Sso false.
                            if (Boolean.TryParse(configValues["SingleSignOn"], out _boolValue))
                                environment.Sso = _boolValue;
                            else
                                environment.Sso = false;
                        }
                    }
                    // An environment without a server URL is still built but is dropped here.
                    if (!string.IsNullOrEmpty(environment.AppServerUrl))
                    {
                        ret.Add(environment);
                    }

                    // Although this is set after Add, it still reaches the listed environment,
                    // because the list holds a reference to this same object.
                    if (configValues.ContainsKey("DMTDocumentationURL"))
                        environment.DMTDocumentationURL = configValues["DMTDocumentationURL"];
                }
            }
            return ret;
        }

        /// <summary>
        /// Picks the environment named by the config argument when one matches, otherwise keeps the
        /// passed-in environment. It then overlays single sign-on, user name, password and
        /// stack-trace logging from the arguments. On a match, the list's own object is changed and
        /// returned. The passed environment must be non-null unless the name is sure to match,
        /// since fields are written to the result.
        /// </summary>
        public static BrironixEnvironment GetFieldsFromCommandArguments(Arguments arguments, IList<BrironixEnvironment> environments, BrironixEnvironment environment)
        {
            if (!string.IsNullOrEmpty(arguments.ConfigValue))
            {
                var environmentName = arguments.ConfigValue;
                // Cuts the name at its first dot, so Prod.sysconfig gives Prod and
                // Prod.EU.sysconfig also gives Prod. A name without the suffix is used as given,
                // and matching is case-sensitive.
                if (environmentName.EndsWith(".sysconfig", StringComparison.OrdinalIgnoreCase))
                    environmentName = environmentName.Remove(environmentName.IndexOf("."));
                var env = GetEnvironmentByName(environments, environmentName);
                if (env != null)
                    environment = env;
            }

            //The config file does not produce an .sso.config file in our scenarios
            // so always set the bool to false if the commandLine switch was not specified and the existing config file did not have it.
            if (arguments.SingleSignOn)
               environment.Sso = arguments.SingleSignOn;  
            else if (arguments.Scripted && !arguments.SingleSignOn)
               environment.Sso = false;

            // An empty user name or password argument leaves the environment's existing value
            // unchanged.
            if (!string.IsNullOrEmpty(arguments.UserName))
                environment.UserName = arguments.UserName;

            if (!string.IsNullOrEmpty(arguments.PassWord))
                environment.Password = arguments.PassWord;

            // The value is passed through its text form, and bool.Parse accepts only true or
            // false, ignoring case; any other text throws.
            if (arguments.LogDetailedException.HasValue)
                environment.LogExceptionStackTrace = bool.Parse(arguments.LogDetailedException.ToString());

            return environment;
        }

        /// <summary>
        /// Works like the argument overlay but takes its values from the app-properties document.
        /// Sso and LogExceptionStackTrace are always overwritten, the user name only when it is
        /// non-empty, and the password is left alone.
        /// </summary>
        public static BrironixEnvironment GetFieldsFromAppPropertiesDocument(DMTAppPropertiesDocument properties, IList<BrironixEnvironment> environments, BrironixEnvironment environment)
        {
            var env = GetEnvironmentByName(environments, properties.BrironixEnvironment);
            if (env != null)
                environment = env;

            environment.Sso = properties.SingleSignOn;
            environment.LogExceptionStackTrace = properties.LogDetailedException;
            if(!string.IsNullOrEmpty(properties.Username))
                environment.UserName = properties.Username;
            return environment;
        }
        /// <summary>
        /// Matches names exactly and case-sensitively, returning the first hit. A null, empty or
        /// unmatched name gives null.
        /// </summary>
        public static BrironixEnvironment GetEnvironmentByName(IList<BrironixEnvironment> environments, string environmentName)
        {
            if (!string.IsNullOrEmpty(environmentName))
            {
                return environments.FirstOrDefault(x => x.EnvironmentName == environmentName);
            }
            return null;
        }
    }
}
