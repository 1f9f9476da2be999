/*
 * Reads an XML deployment configuration from a file or stream into typed settings, and compares
 * versions between a local and a server configuration. Each parsing constructor calls Initialize,
 * which loads the XML and then runs the section readers in a fixed order: appSettings,
 * userSettings, deploymentSettings, Shortcut, customizations. The appSettings and
 * deploymentSettings sections are required, and a missing required node ends parsing with a
 * ConfigurationErrorsException. Reading deployment settings may probe the default deployment
 * server over the web and fall back to an alternate one. The static VersionsAreTheSame overloads
 * build on each other, from whole configurations down to dot-separated version strings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;
using Ice.Lib.Deployment;
using Ice.Lib.Utilities;

namespace Ice.Lib
{
    public class Configuration
    {
        /// <summary>
        /// Element and attribute names looked up in the configuration XML; the XmlNode indexers and
        /// attribute lookups that use them match names case-sensitively.
        /// </summary>
        private const string AlternateCacheFolderTag = "AlternateCacheFolder";

        private const string AppServerUrlTag = "AppServerURL";

        private const string AppSettingsTag = "appSettings";

        private const string ClearClientDirTag = "clearClientDir";

        private const string ClearDNSTag = "clearDNS";

        private const string CustomizationsTag = "customizations";

        private const string CustomizationTag = "customization";

        private const string DeploymentPackageTag = "deploymentPackage";

        private const string DeploymentServerTag = "deploymentServer";

        private const string DeploymentSettingsTag = "deploymentSettings";

        private const string DeploymentTypeTag = "deploymentType";

        private const string DoDateComparisonTag = "doDateComparison";

        private const string GacFileListTag = "GacFileList";

        private const string GacIfLargerThanTag = "GacIfLargerThan";

        private const string NGenFileListTag = "NGenFileList";

        private const string NGenIfLargerThanTag = "NGenIfLargerThan";

        private const string NoGacFileListTag = "NoGacFileList";

        private const string NoNGenFileListTag = "NoNGenFileList";

        private const string OptimizeAssembliesTag = "optimizeAssemblies";

        private const string ProductIdTag = "ProductID";

        private const string ProductLogonImageTag = "ProductLogonImage";

        private const string SessionManagerUriTag = "SessionManagerUri";

        private const string ShortcutTag = "Shortcut";

        private const string UriTag = "uri";

        private const string AltUriTag = "alt_uri";

        private const string UserSettingsTag = "userSettings";

        private const string ValueTag = "value";

        private const string VersionTag = "Version";

        private const string TcpKeepAliveTag = "TcpKeepAlive";

        private string alternateCacheFolder = string.Empty;

        private string appServerUrl;

        private ClearDirOption clearClientDir = ClearDirOption.Never;

        /// <summary>
        /// Backs ClearDocAndSettings; it is named after the clearDNS element it is read from.
        /// </summary>
        private ClearDirOption clearDNS = ClearDirOption.Never;

        /// <summary>
        /// Stays null until ProcessCustomizations runs; the Customizations getter turns null into
        /// an empty array.
        /// </summary>
        private Customization[] customizations;

        private string deploymentServer;

        private string deploymentPackage;

        /// <summary>
        /// Stays XCopy only with the parameterless constructor, because parsing rejects a file
        /// whose deploymentType cannot be read.
        /// </summary>
        private DeployType deploymentType = DeployType.XCopy;

        /// <summary>
        /// Starts false, but parsing sets it to true when the setting is missing or not a boolean,
        /// so false survives unparsed only with the parameterless constructor.
        /// </summary>
        private bool doDateComparison = false;

        private string fileName;

        private string gacFileList;

        private int gacIfLargerThan;

        private string imagePath = string.Empty;

        private bool isShortcutFile;

        private string ngenFileList;

        private string noGacFileList;

        private string noNGenFileList;

        private int ngenIfLargerThan;

        private bool optimizeAssemblies = false;

        private string productId = string.Empty;

        private string sessionManagerUri;

        private string version;

        private string tcpKeepAlive;

        /// <summary>
        /// Reads no XML and leaves every field at its initializer, so Version, DeploymentPath and
        /// FileName stay null until set.
        /// </summary>
        public Configuration()
        {
        }

        /// <summary>
        /// The caller keeps ownership of the stream. fileName is stored before Initialize because
        /// the error messages built during parsing include it.
        /// </summary>
        public Configuration(Stream configurationStream, string fileName)
        {
            this.fileName = fileName;
            this.Initialize(configurationStream);
        }

        /// <summary>
        /// Stores the name first for the same reason as the stream constructor; a missing file
        /// throws from the FileStream constructor before any setting is read.
        /// </summary>
        public Configuration(string configurationFileName)
        {
            this.fileName = configurationFileName;

            // Opens the file read-only while letting other readers share it, and closes it as soon
            // as Initialize returns or throws.
            using (Stream configurationStream = new FileStream(configurationFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                this.Initialize(configurationStream);
            }
        }

        public ClearDirOption ClearClientDir
        {
            get
            {
                return this.clearClientDir;
            }

            set
            {
                this.clearClientDir = value;
            }
        }

        /// <summary>
        /// Backed by the clearDNS field, so it reflects the clearDNS element of deploymentSettings.
        /// </summary>
        public ClearDirOption ClearDocAndSettings
        {
            get
            {
                return this.clearDNS;
            }

            set
            {
                this.clearDNS = value;
            }
        }

        /// <summary>
        /// Never returns null: a null field, whether never parsed or set to null through the
        /// setter, is replaced by an empty array on the next read.
        /// </summary>
        public Customization[] Customizations
        {
            get
            {
                if (this.customizations == null)
                {
                    this.customizations = new Customization[0];
                }

                return this.customizations;
            }

            set
            {
                this.customizations = value;
            }
        }

        /// <summary>
        /// Set only for Zip deployments, where parsing requires it to be non-empty; for other
        /// deployment types it stays null.
        /// </summary>
        public string DeploymentPackage
        {
            get
            {
                return this.deploymentPackage;
            }

        }

        /// <summary>
        /// Holds the server chosen by PickWorkingDeploymentServer, which can be the alt_uri value
        /// rather than the uri attribute.
        /// </summary>
        public string DeploymentPath
        {
            get
            {
                return this.deploymentServer;
            }

            internal set
            {
                this.deploymentServer = value;
            }
        }

        /// <summary>
        /// Always a value parsed from the file after construction from XML; a file without a
        /// readable deploymentType never produces an instance.
        /// </summary>
        public DeployType DeploymentType
        {
            get
            {
                return this.deploymentType;
            }

            internal set
            {
                this.deploymentType = value;
            }
        }

        /// <summary>
        /// True when the file omits the setting or its value is not a boolean.
        /// </summary>
        public bool DoDateComparison
        {
            get
            {
                return this.doDateComparison;
            }
        }

        /// <summary>
        /// The name passed to the constructor, used only in the text of parse errors within this
        /// class.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }

            internal set
            {
                this.fileName = value;
            }
        }

        public string GacFileList
        {
            get
            {
                return this.gacFileList;
            }

            set
            {
                this.gacFileList = value;
            }
        }

        /// <summary>
        /// 0 when the element is missing or its value is not an invariant-culture integer, because
        /// TryGetInt32Setting zeroes its output before trying.
        /// </summary>
        public int GacIfLargerThan
        {
            get
            {
                return this.gacIfLargerThan;
            }

            set
            {
                this.gacIfLargerThan = value;
            }
        }

        /// <summary>
        /// Trimmed of surrounding whitespace when read; an empty string if ProductLogonImage is
        /// absent.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return this.imagePath;
            }
        }

        /// <summary>
        /// True when the root element has a direct Shortcut child; that child's content is not
        /// read.
        /// </summary>
        public bool IsShortcutFile
        {
            get
            {
                return this.isShortcutFile;
            }
        }

        public string NGenFileList
        {
            get
            {
                return this.ngenFileList;
            }

            set
            {
                this.ngenFileList = value;
            }
        }

        /// <summary>
        /// Like GacIfLargerThan, 0 when missing or unparsable.
        /// </summary>
        public int NGenIfLargerThan
        {
            get
            {
                return this.ngenIfLargerThan;
            }

            set
            {
                this.ngenIfLargerThan = value;
            }
        }

        public string NoGacFileList
        {
            get
            {
                return this.noGacFileList;
            }

            set
            {
                this.noGacFileList = value;
            }
        }

        public string NoNGenFileList
        {
            get
            {
                return this.noNGenFileList;
            }

            set
            {
                this.noNGenFileList = value;
            }
        }

        public bool OptimizeAssemblies
        {
            get
            {
                return this.optimizeAssemblies;
            }

            set
            {
                this.optimizeAssemblies = value;
            }
        }

        public string ProductId
        {
            get
            {
                return this.productId;
            }

            set
            {
                this.productId = value;
            }
        }

        /// <summary>
        /// Taken from appSettings and then possibly replaced from userSettings, since
        /// ProcessUserSettings runs after ProcessAppSettings; null if neither section supplies a
        /// value.
        /// </summary>
        public string SessionManagerUri
        {
            get
            {
                return this.sessionManagerUri;
            }
        }

        /// <summary>
        /// After parsing it is never null: a missing Version setting becomes an empty string.
        /// </summary>
        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Raw text of the TcpKeepAlive value attribute, not parsed here; null when the element or
        /// attribute is missing.
        /// </summary>
        public string TcpKeepAlive => this.tcpKeepAlive;

        public string AlternateCacheFolder
        {
            get
            {
                return this.alternateCacheFolder;
            }

            set
            {
                this.alternateCacheFolder = value;
            }
        }

        /// <summary>
        /// An empty string rather than null when AppServerURL is missing.
        /// </summary>
        public string AppServerUrl
        {
            get
            {
                return this.appServerUrl;
            }
        }

        /// <summary>
        /// Tells you if the versions on the local client are the same as the ones on web server.
        /// </summary>
        /// <param name="localConfiguration">The local client version.</param>
        /// <param name="serverConfiguration">The server version.</param>
        /// <returns>true if versions equal, false otherwise</returns>
        public static bool VersionsAreTheSame(Configuration localConfiguration, Configuration serverConfiguration)
        {
            if (localConfiguration == null)
            {
                throw new ArgumentNullException("localConfiguration");
            }

            if (serverConfiguration == null)
            {
                throw new ArgumentNullException("serverConfiguration");
            }

            // The main version is compared first, so a mismatch there returns false without
            // looking at customizations.
            if (!VersionsAreTheSame(localConfiguration.Version, serverConfiguration.Version))
            {
                return false;
            }

            // Only the server's customizations drive the loop: local customizations the server
            // does not list are ignored, and a server with no customizations leaves the result to
            // the main version alone.
            foreach (Customization serverCustomization in serverConfiguration.Customizations)
            {
                if (!Configuration.VersionsAreTheSame(serverCustomization, localConfiguration))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This method checks a customization against another configuration, the idea being to check if 
        /// @param customization matches a customization in the @param configuration object.  If no match
        /// is found in @param configuration, then false is returned.
        /// </summary>
        /// <param name="customization">The Customization we are looking for in the configuration</param>
        /// <param name="configuration">The configure file we will look through for a matching 
        /// customization</param>
        /// <returns>
        /// True if the version of the customization matches the version in another configure file's 
        /// customization, false otherwise
        /// </returns>
        public static bool VersionsAreTheSame(Customization customization, Configuration configuration)
        {
            if (customization == null)
            {
                throw new ArgumentNullException(CustomizationTag);
            }

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            foreach (Customization localCustomization in configuration.Customizations)
            {
                // Names match case-insensitively and the first match decides, so a later
                // customization with a duplicate name is never compared.
                if (string.Equals(customization.Name, localCustomization.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // A customization read from XML without a version attribute has a null
                    // Version, which reaches the string overload and raises ArgumentNullException.
                    return VersionsAreTheSame(customization.Version, localCustomization.Version);
                }
            }

            // No customization with that name exists in the configuration, which counts as a
            // mismatch.
            return false;
        }

        /// <summary>
        /// Compares the two versions according to the rules of Version 4.0.###.#### e.g. 4.0.0.3001
        /// </summary>
        /// <param name="version1">One frame of version</param>
        /// <param name="version2">The other frame of version</param>
        /// <returns>true if same version, false otherwise</returns>
        public static bool VersionsAreTheSame(string version1, string version2)
        {
            if (version1 == null)
            {
                throw new ArgumentNullException("version1");
            }

            if (version2 == null)
            {
                throw new ArgumentNullException("version2");
            }

            // Segments are compared pairwise: '4.0.0.3001' and '4.0.00.3001' both split into four
            // parts, and '0' and '00' both parse to 0, so the two versions are equal.
            var v1Parts = version1.Split('.');
            var v2Parts = version2.Split('.');

            if (v1Parts.Length != v2Parts.Length)
            {
                return false;
            }

            for (int i = 0; i < v1Parts.Length; i++)
            {
                // Both segments of a pair must be all digits to compare by value; if only one is,
                // the pair falls to the string comparison below.
                if (IsNumeric(v1Parts[i]) && IsNumeric(v2Parts[i]))
                {
                    if (int.Parse(v1Parts[i], CultureInfo.InvariantCulture) != int.Parse(v2Parts[i], CultureInfo.InvariantCulture))
                    {
                        return false;
                    }
                }
                else
                {
                    // Non-numeric segments compare ordinally and case-sensitively, so 'Beta' and
                    // 'beta' differ.
                    if (v1Parts[i] != v2Parts[i])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method checks if the string passed is numeric  
        /// </summary>
        /// <param name="value">The string to process.</param>
        /// <returns>True if the string is numeric, false otherwise</returns>
        private static bool IsNumeric(string value)
        {
            // Every character must pass char.IsDigit, so a sign, space or decimal point makes the
            // value non-numeric.
            foreach (char c in value)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// After this method is called, the entire configuration is populated.
        /// </summary>
        /// <param name="documentStream">An initialized document that was loaded from a configuration file or a
        /// remote request.</param>
        private void Initialize(Stream documentStream)
        {
            // Order matters: ProcessUserSettings must follow ProcessAppSettings for its
            // SessionManagerUri to take precedence, and any step may throw, which aborts the
            // constructor.
            XmlDocument configurationDocument = this.LoadConfigurationFile(documentStream);
            this.ProcessAppSettings(configurationDocument);
            this.ProcessUserSettings(configurationDocument);
            this.ProcessDeploymentSettings(configurationDocument);
            this.ProcessShortcut(configurationDocument);
            this.ProcessCustomizations(configurationDocument);
        }

        /// <summary>
        /// Loads the xml configuration file from a stream.
        /// </summary>
        /// <param name="documentStream">The stream to read from.</param>
        /// <returns>A configured XmlDocument</returns>
        /// <exception cref="ConfigurationErrorsException">Thrown if the file is corrupt.</exception>
        private XmlDocument LoadConfigurationFile(Stream documentStream)
        {
            XmlDocument configurationDocument = new XmlDocument();

            try
            {
                // XmlDocument.Load throws on malformed XML or a read failure; the catch below
                // rewraps any such exception with the file name, carrying over only its message.
                configurationDocument.Load(documentStream);
            }
            catch (Exception exception)
            {
                throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture, DeploymentResources.ConfigurationFileCorrupt, this.fileName, exception.Message));
            }

            return configurationDocument;
        }

        /// <summary>
        /// Processes the 'appSettings' tag of the configuration file, reading all the settings there.
        /// </summary>
        /// <param name="configurationDocument">An initialized XmlDocument conforming to the configuration file format.</param>
        private void ProcessAppSettings(XmlDocument configurationDocument)
        {
            // The DocumentElement indexer returns the first child element with exactly this name,
            // so the root element's own name is never checked and only the first appSettings child
            // is read.
            XmlElement appSettingsNode = configurationDocument.DocumentElement[AppSettingsTag];
            if (appSettingsNode == null)
            {
                // This call always throws, so the reads below never see a null appSettingsNode.
                this.ThrowConfigurationFileCorrupt(AppSettingsTag);
            }

            // TryGetStringSetting accepts a null node and returns false, so a missing AppServerURL
            // element and a missing value attribute both end in the empty-string branch.
            if (!XmlHelper.TryGetStringSetting(appSettingsNode[AppServerUrlTag], ValueTag, out this.appServerUrl))
            {
                this.appServerUrl = string.Empty; // just to emphasize
            }

            if (!XmlHelper.TryGetStringSetting(appSettingsNode[VersionTag], ValueTag, out this.version))
            {
                this.version = string.Empty; // just to emphasize
            }

            // Read only when the element exists; otherwise the field keeps its empty-string
            // initializer.
            XmlNode alternateCacheFolderNode = appSettingsNode[AlternateCacheFolderTag];
            if (alternateCacheFolderNode != null)
            {
                this.alternateCacheFolder = alternateCacheFolderNode.Attributes[ValueTag].InnerText;
            }

            XmlNode productLogonImageNode = appSettingsNode[ProductLogonImageTag];
            if (productLogonImageNode != null)
            {
                this.imagePath = productLogonImageNode.Attributes[ValueTag].InnerText.Trim();
            }

            XmlNode productIdNode = appSettingsNode[ProductIdTag];
            if (productIdNode != null)
            {
                // GetNamedItem returns null for a missing attribute instead of throwing, so a
                // ProductID element without a value attribute leaves productId as an empty string.
                XmlNode productValue = productIdNode.Attributes.GetNamedItem(ValueTag);
                if (productValue != null)
                {
                    this.productId = productValue.InnerText;
                }
                else
                {
                    this.clearDNS = ClearDirOption.Never;
                }
            }

            XmlNode sessionManagerUriNode = appSettingsNode[SessionManagerUriTag];
            if (sessionManagerUriNode != null)
            {
                XmlNode sessionManagerUriValue = sessionManagerUriNode.Attributes.GetNamedItem(ValueTag);
                if (sessionManagerUriValue != null)
                {
                    this.sessionManagerUri = sessionManagerUriValue.InnerText;
                }
            }

            // The return value is ignored: when TcpKeepAlive is missing, the field ends up null
            // because the helper nulls its output first.
            XmlHelper.TryGetStringSetting(appSettingsNode[TcpKeepAliveTag], ValueTag, out this.tcpKeepAlive);
        }

        private void ProcessCustomizations(XmlDocument configurationDocument)
        {
            List<Customization> customizationList = new List<Customization>();

            // The customizations section is optional; without it the result is an empty array, not
            // null.
            XmlNode customizationsNode = configurationDocument.DocumentElement[CustomizationsTag];
            if (customizationsNode != null)
            {
                foreach (XmlNode customizationNode in customizationsNode)
                {
                    // Only child elements named exactly 'customization' are taken, in document
                    // order; comments, text and other elements are skipped.
                    if (customizationNode.NodeType == XmlNodeType.Element && customizationNode.Name == CustomizationTag)
                    {
                        // XCopy is the fallback for a customization with no readable
                        // deploymentType attribute of its own, whatever the product's
                        // deploymentType is.
                        customizationList.Add(new Customization((XmlElement)customizationNode, DeployType.XCopy));
                    }
                }
            }

            this.customizations = customizationList.ToArray();
        }

        private void ProcessDeploymentSettings(XmlDocument configurationDocument)
        {
            // Required section; the corrupt-file exception below stops parsing when it is absent.
            XmlNode deploymentSettingsNode = configurationDocument.DocumentElement[DeploymentSettingsTag];
            if (deploymentSettingsNode == null)
            {
                this.ThrowConfigurationFileCorrupt(DeploymentSettingsTag);
            }

            DeployType type;
            // Enum.Parse is called with ignoreCase and also accepts numeric text, so 'zip', 'Zip'
            // and '2' all give Zip; any other value, or a missing element, rejects the file.
            if (XmlHelper.TryGetEnumSetting(deploymentSettingsNode[DeploymentTypeTag], ValueTag, out type))
            {
                this.deploymentType = type;
            }
            else
            {
                this.ThrowConfigurationFileCorrupt(DeploymentTypeTag);
            }

            // bool.TryParse accepts 'true' or 'false' in any case with surrounding whitespace;
            // anything else falls back to true.
            if (!XmlHelper.TryGetBooleanSetting(deploymentSettingsNode[DoDateComparisonTag], ValueTag, out this.doDateComparison))
            {
                this.doDateComparison = true; // defaults to true
            }

            // Zip deployments must name a non-empty package; this runs before the server is picked
            // because PickWorkingDeploymentServer probes for that package.
            if (this.deploymentType == DeployType.Zip)
            {
                XmlHelper.TryGetStringSetting(deploymentSettingsNode[DeploymentPackageTag], ValueTag, out this.deploymentPackage);
                if (string.IsNullOrEmpty(this.deploymentPackage))
                {
                    this.ThrowConfigurationFileCorrupt(DeploymentPackageTag);
                }
            }

            string defaultDeploymentServerUri = string.Empty;
            // The helper replaces the string.Empty initializer with null when the deploymentServer
            // element or its uri attribute is missing.
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[DeploymentServerTag], UriTag, out defaultDeploymentServerUri);

            string altDeploymentServerUri = string.Empty;
            // alt_uri is read from the same deploymentServer element as uri.
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[DeploymentServerTag], AltUriTag, out altDeploymentServerUri);

            // attempt to reach the default deployment server and fall back to the alt server otherwise
            this.deploymentServer = this.PickWorkingDeploymentServer(defaultDeploymentServerUri, altDeploymentServerUri);

            // Fails only when neither uri nor alt_uri yields a non-empty server.
            if (string.IsNullOrEmpty(this.deploymentServer))
            {
                this.ThrowConfigurationFileCorrupt(DeploymentServerTag);
            }

            if (!XmlHelper.TryGetBooleanSetting(deploymentSettingsNode[OptimizeAssembliesTag], ValueTag, out this.optimizeAssemblies))
            {
                this.optimizeAssemblies = false;
            }

            ClearDirOption clearDir;
            // The clearClientDir and clearDNS settings each fall back to Never on their own when
            // absent or unparsable; the local clearDir is reused for both reads.
            if (XmlHelper.TryGetEnumSetting(deploymentSettingsNode[ClearClientDirTag], ValueTag, out clearDir))
            {
                this.clearClientDir = clearDir;
            }
            else
            {
                this.clearClientDir = ClearDirOption.Never;
            }

            if (XmlHelper.TryGetEnumSetting(deploymentSettingsNode[ClearDNSTag], ValueTag, out clearDir))
            {
                this.clearDNS = clearDir;
            }
            else
            {
                this.clearDNS = ClearDirOption.Never;
            }

            // The optimization lists and size thresholds are optional: the lists stay null and the
            // two thresholds become 0 when absent or unparsable.
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[GacFileListTag], ValueTag, out this.gacFileList);
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[NoGacFileListTag], ValueTag, out this.noGacFileList);
            XmlHelper.TryGetInt32Setting(deploymentSettingsNode[GacIfLargerThanTag], ValueTag, out this.gacIfLargerThan);
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[NGenFileListTag], ValueTag, out this.ngenFileList);
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[NoNGenFileListTag], ValueTag, out this.noNGenFileList);
            XmlHelper.TryGetInt32Setting(deploymentSettingsNode[NGenIfLargerThanTag], ValueTag, out this.ngenIfLargerThan);
        }

        /// <summary>
        /// Attempts to determine which deployment server is running.
        /// </summary>
        /// <param name="defaultDeploymentServer">The default deployment server to be configured.</param>
        /// <param name="altDeploymentServer">The alternate deployment server to be configured.</param>
        /// <returns>The deployment server to use.</returns>
        private string PickWorkingDeploymentServer(string defaultDeploymentServer, string altDeploymentServer)
        {
            // A probe happens only when both servers are configured; with one missing, the other
            // is returned unchecked, even if it is null or empty as well.
            if (string.IsNullOrEmpty(altDeploymentServer))
            {
                return defaultDeploymentServer;
            }

            if (string.IsNullOrEmpty(defaultDeploymentServer))
            {
                return altDeploymentServer;
            }

            // Starts from the alternate, so any failure to confirm the default, including an
            // exception from Path.Combine, the Uri constructor or the probe, selects the
            // alternate.
            string deploymentServer = altDeploymentServer;

            try
            {
                // Probes for the package under the default server, so DeploymentPackage must
                // already be set; for non-Zip deployments it is null and the probe targets the
                // server path itself.
                string serverPath = Path.Combine(defaultDeploymentServer, this.DeploymentPackage ?? string.Empty);

                if (serverPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    serverPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
                    serverPath.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase) ||
                    serverPath.StartsWith("ftps://", StringComparison.OrdinalIgnoreCase))
                {
                    serverPath = serverPath.Replace("\\", "/"); // inconsistent slashes cause combined uris to fail...
                }

                // Only a positive answer from WebResourceExists selects the default server.
                if (WebStreamHelper.WebResourceExists(new Uri(serverPath)))
                {
                    deploymentServer = defaultDeploymentServer;
                }
            }
            catch
            {
            }

            return deploymentServer;
        }

        /// <summary>
        /// Processes the 'Shortcut' tag of the configuration file and sets the corresponding properties.
        /// </summary>
        /// <param name="configurationDocument">An initialized XmlDocument conforming to the configuration file format.</param>
        private void ProcessShortcut(XmlDocument configurationDocument)
        {
            // SelectSingleNode with a bare name is an XPath query for direct children named
            // Shortcut; the flag is only ever set here, never cleared.
            if (configurationDocument.DocumentElement.SelectSingleNode(ShortcutTag) != null)
            {
                this.isShortcutFile = true;
            }
        }

        /// <summary>
        /// Processes the 'userSettings' tag of the configuration file and sets the corresponding properties.
        /// </summary>
        /// <param name="configurationDocument">An initialized XmlDocument conforming to the configuration file format.</param>
        private void ProcessUserSettings(XmlDocument configurationDocument)
        {
            // Optional section. A SessionManagerUri element here without a value attribute keeps
            // whatever appSettings supplied.
            XmlNode userSettingsNode = configurationDocument.DocumentElement[UserSettingsTag];
            if (userSettingsNode == null)
            {
                return; // nothing to do if no user specific settings exist
            }

            XmlNode sessionManagerUriNode = userSettingsNode[SessionManagerUriTag];
            if (sessionManagerUriNode != null)
            {
                XmlNode sessionManagerUriValue = sessionManagerUriNode.Attributes.GetNamedItem(ValueTag);
                if (sessionManagerUriValue != null)
                {
                    this.sessionManagerUri = sessionManagerUriValue.InnerText;
                }
            }
        }

        /// <summary>
        /// Throws a ConfigurationErrorsException and includes a reference to the missing node.
        /// </summary>
        /// <param name="nodeName">The node that was missing.</param>
        private void ThrowConfigurationFileCorrupt(string nodeName)
        {
            // Always throws, and callers rely on that to stop parsing, even though the compiler
            // treats the call as one that returns.
            throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ConfigurationFileCorruptNodeMissing, this.fileName, nodeName));
        }

        /// <summary>
        /// Defines how to handle the directory when being cleared
        /// </summary>
        public enum ClearDirOption
        {
            /// <summary>
            /// The directory is cleared always
            /// </summary>
            Always,

            /// <summary>
            /// The directory is never cleared
            /// </summary>
            Never,

            /// <summary>
            /// The user is prompted if a delete should occur
            /// </summary>
            Prompt,

            Core
        }

        /// <summary>
        /// Defines the possible ways in which a configuration may be deployed
        /// </summary>
        public enum DeployType
        {
            /// <summary>
            /// The first member has the value 0, so it is default(DeployType); parsing yields it
            /// only when a file names it or its number.
            /// </summary>
            Unknown,
            XCopy,
            Zip,
            Auto
        }
    }
}
