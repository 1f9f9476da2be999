namespace Ice.Lib
{
	using Deployment;
	using System;
	using System.Configuration;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO;
	using System.Xml;

	/// <summary>
	///     Provides a way to access the configuration file (<c>.exe.config</c>) located in the same
	///     directory as the currently executing assembly.
	/// </summary>
	public class Configuration
	{
		#region - Serialization Tags -

		private const string AppSettingsTag = "appSettings";
		private const string AppServerUrlTag = "AppServerURL";
		private const string AlternateCacheFolderTag = "AlternateCacheFolder";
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

		#endregion
		#region - enums -

		/// <summary>
		///     Enumerates the possible ways a client/server directory can be cleared.
		/// </summary>
		public enum ClearDirOption
		{
			/// <summary>
			///     The client/server directory will always be cleared.
			/// </summary>
			Always,
			/// <summary>
			///     The client/server directory will never be cleared.
			/// </summary>
			Never,
			/// <summary>
			///     The user will be prompted as to whether or not the client/server directory should be cleared.  
			/// </summary>
			/// <remarks>
			///     This option is only valid if the application is running with user interaction, otherwise it will 
			///     be treated the same as the <see cref="Never"/> option. <para/>
			/// </remarks>
			Prompt,
			/// <summary>
			///     The client/server directory will only be cleared if deployed
			///     to the CORE folder.
			/// </summary>
			Core,
		}

		/// <summary>
		///     Enumerates possible deployment types.
		/// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "System.Xml.XmlNode.Attributes() return type.")]
        public enum DeployType
		{
			/// <summary>
			///     Indicates an unknown deployment type.
			/// </summary>
			/// <remarks>
			///     Is an invalid return from TryGetEnumSetting&lt;DeployType&gt;().
			/// </remarks>
			Unknown,
			/// <summary>
			///     Individual binaries deployment. <para />
			/// </summary>
			XCopy,
			/// <summary>
			///     Zip deployment. <para />
			/// </summary>
			Zip,

			/// <summary>
			///		Auto Select.
			///	</summary>
			Auto
		}

		#endregion
		#region - members -

        private string _fileName;
		private string _appServerUrl;
        private Customization[] _customizations;
		private ClearDirOption _clearClientDir = ClearDirOption.Never;
		private ClearDirOption _clearDNS = ClearDirOption.Never;
		private DeployType _deploymentType = DeployType.XCopy;
		private string _deploymentServer;
		private string _deploymentPackage;
		private bool _doDateComparison;
		private string _gacFileList;
		private int _gacIfLargerThan;
		private string _imagePath = String.Empty;
		private bool _isShortcutFile;
		private string _ngenFileList;
		private string _noGacFileList;
		private string _noNGenFileList;
		private int _ngenIfLargerThan;
		private bool _optimizeAssemblies;
		private string _productId = String.Empty;
		private string _sessionManagerUri;
		private string _version;
		private string _alternateCacheFolder = String.Empty;
		private string _tcpKeepAlive;

		#endregion
		#region - constructors -

		/// <summary>
		///     Initializes a new instance of the <see cref="Configuration"/> class.
		/// </summary>
        public Configuration()
        {
        }

		/// <summary>
		///     Initializes a new instance of the <see cref="Configuration"/> class which uses the 
		///     provided <paramref name="configurationFileName"/> to initalize its structure.
		/// </summary>
		/// <param name="configurationFileName">A configuration file name.</param>
        public Configuration(string configurationFileName)
		{
            _fileName = configurationFileName;

            // The file is opened read-only and shared for reading, so other readers are not
            // blocked. It is closed once parsing finishes.
            using (Stream s = new FileStream(configurationFileName,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read))
            {
                Initialize(s);
			}
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="Configuration"/> class which uses the 
		///     provided stream to initalize its structure.
		/// </summary>
		/// <param name="configurationStream">Configuration file stream</param>
		/// <param name="fileName">File name</param>
		public Configuration(Stream configurationStream, string fileName)
		{
            _fileName = fileName;

            // The stream belongs to the caller and is not disposed here. The file name is set
            // first so any error message can include it.
            Initialize(configurationStream);
        }
		
		#endregion
		#region - properties -

		/// <summary>
		///     Gets or sets the alternate cache folder.
		/// </summary>
		/// <value>
		///     The alternate cache folder.
		/// </value>
		public string AlternateCacheFolder
		{
			get
			{
				return _alternateCacheFolder;
			}
			set
			{
				_alternateCacheFolder = value;
			}
		}

		/// <summary>
		///     Gets a string used to control the mode in which the keep alive feature
		///		of Brironix.ServiceModel is used.
		/// </summary>
		public string TcpKeepAlive
		{
			get
			{
				return _tcpKeepAlive;
			}
		}

		/// <summary>
		///     Gets the application server URL to use when connecting to the Brironix ERP server.
		/// </summary>
		/// <returns><see cref="string"/></returns>
		public string AppServerUrl
		{
			get
			{
				return _appServerUrl;
			}
		}

		/// <summary>
		///     Gets or sets an option indicating whether the client directory should be cleared prior to
		///     installing any application files.
		/// </summary>
		/// <remarks>
		///     Default setting is <see cref="ClearDirOption.Never"/>.
		/// </remarks>
		/// <returns><see cref="ClearDirOption"/></returns>
		public ClearDirOption ClearClientDir
		{
			get
			{
				return _clearClientDir;
			}
			set
			{
				_clearClientDir = value;
			}
		}

		/// <summary>
		///     Gets or sets an option indicating whether the Documents and Settings directory should be cleared prior to
		///     installing any application files.
		/// </summary>
		/// <remarks>
		///     Default setting is <see cref="ClearDirOption.Never"/>.
		/// </remarks>
		/// <returns><see cref="ClearDirOption"/></returns>
		public ClearDirOption ClearDocAndSettings
		{
			get
			{
				return _clearDNS;
			}
			set
			{
				_clearDNS = value;
			}
		}

        /// <summary>
        /// Gets or sets the customizations.
        /// </summary>
        /// <value>The customizations.</value>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Return types are used for XML data transfer")]
        public Customization[] Customizations
        {
            get
            {
                // The array is created lazily, so the getter never returns null, even after a null
                // value has been assigned.
                if (_customizations == null)
                {
                    _customizations = new Customization[0];
                }
                return _customizations;
            }
            set
            {
                _customizations = value;
            }
        }
		
		/// <summary>
		/// Gets the deployment package.
		/// </summary>
		/// <value>The deployment package.</value>
		/// <remarks>
		/// Specifies the file that is used to automatically deploy the client application, using the mechanism 
		/// specified in the <see cref="DeploymentType"/> element.
		/// </remarks>
		public string DeploymentPackage
		{
			get { return _deploymentPackage; }
		}

		/// <summary>
		/// Gets or sets the deployment path.
		/// </summary>
		/// <value>The deployment path.</value>
		/// <remarks>
		/// Specifies the path where the file specified in the <see cref="DeploymentPackage"/> element 
		/// is located.
		/// </remarks>
		public string DeploymentPath
		{
			get
			{
				return _deploymentServer;
			}
			internal set
			{
				_deploymentServer = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the deployment.
		/// </summary>
		/// <value>The type of the deployment.</value>
		/// <remarks>
		/// Specifies the mechanism for automatically deploying the client files. It must be one of the values 
		/// in the <see cref="DeployType"/>.
		/// </remarks>
		public DeployType DeploymentType
		{
			get
			{
				return _deploymentType;
			}
			internal set
			{
				_deploymentType = value;
			}
		}

		/// <summary>
		///     Gets an option indicating whether or not date comparison should be done
		///     between local and application server versions of the client files. 
		/// </summary>
		/// <returns><see cref="Boolean"/></returns>
		public bool DoDateComparison
		{
			get
			{
				return _doDateComparison;
			}
		}

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get
            {
                return _fileName;
            }
			
			internal set
			{
				_fileName = value;
			}
        }

		/// <summary>
		///		Gets or sets a comma delimited file containing list of files to be gaced. Not GAC'd if not 
		///		specified.
		///	</summary>
		public string GacFileList
		{
			get
			{
				return _gacFileList;
			}

			set
			{
				_gacFileList = value;
			}
		}

		/// <summary>
		///		Gets or sets a file size in bytes. Assemblies above this size are gaced. Zero or negative 
		///		values are ingored.
		///	</summary>
		public int GacIfLargerThan
		{
			get
			{
				return _gacIfLargerThan;
			}

			set
			{
				_gacIfLargerThan = value;
			}
		}

		/// <summary>
		///     Gets the path to the image which is displayed on the product's logon screen.
		/// </summary>
		/// <returns><see cref="String"/></returns>
		public string ImagePath
		{
			get
			{
				return _imagePath;
			}
		}

		/// <summary>
		///     Gets an option which indicates whether the configuration file is a shortcut file.
		/// </summary>
		public bool IsShortcutFile
		{
			get
			{
				return _isShortcutFile;
			}
		}

		/// <summary>
		///		Gets or sets a comma delimited file containing list of files to be N'gen. Not NGEN'd if not 
		///		specified.
		///	</summary>
		public string NGenFileList
		{
			get
			{
				return _ngenFileList;
			}

			set
			{
				_ngenFileList = value;
			}
		}

		/// <summary>
		///		Gets or sets a file size in bytes. Assemblies above this size are Ngen'd. Zero or negative values are ingored.
		///	</summary>
		public int NGenIfLargerThan
		{
			get
			{
				return _ngenIfLargerThan;
			}

			set
			{
				_ngenIfLargerThan = value;
			}
		}

		/// <summary>
		///		Gets comma delimited file containing list of files that are not to be gaced when other criteria 
		///		cause it to be GAC'd. For example, one of the criteria is file size over ~250k is GAC'd. 
		///		However <b>BiscLogic.Business.dll.ini</b> is also > 250k, from BPM point of view giving 
		///		entry in NoGacFileList is preferable to making the threshold = 300L.
		///	</summary>
		public string NoGacFileList
		{
			get
			{
				return _noGacFileList;
			}

			set
			{
				_noGacFileList = value;
			}
		}

		/// <summary>
		///		Gets a comma delimited file containing list of files that are not to be NGEN'd.
		///	</summary>
		public string NoNGenFileList
		{
			get
			{
				return _noNGenFileList;
			}

			set
			{
				_noNGenFileList = value;
			}
		}

		/// <summary>
		///     Gets an option indicating whether or not the application local assemblies should be Gaced,
		///		ngen'd, zero'd or left as supplied. By default the assemblies are not modified.
		/// </summary>
		public bool OptimizeAssemblies { get { return _optimizeAssemblies; } set { _optimizeAssemblies = value; } }

		/// <summary>
		///     Gets the product ID.
		/// </summary>
		public string ProductId
		{
			get
			{
				return _productId;
			}

			set
			{
				_productId = value;
			}
		}

		/// <summary>
		///     Gets the session management URI to use when connecting to the Brironix ERP Server.
		/// </summary>
		/// <returns><see cref="String"/></returns>
		public string SessionManagerUri
		{
			get
			{
				return _sessionManagerUri;
			}
		}

		/// <summary>
		///     Gets or sets the product version number.
		/// </summary>
		public string Version
		{
			get
			{
				return _version;
			}

			set
			{
				_version = value;
			}
		}

		#endregion
		#region - static methods -

		/// <summary>
		///     Compares two configuration objects for equality in product version. 
		/// </summary>
		/// <remarks>
		///     A simple equality comparison is not the proper choice here. For example, if 
		///     the current client's configuration file is version number "5.31.04.ItalyBaseNextPatch-20021217A", 
		///     wherease the application server configuration file is "5.31.722.BaseNextPatch-20060719A", then a 
		///     simple equality check would determine that there is a difference. This is not the correct behavior as 
		///     the version number of the key build has regressed. The code's behavior in this case should be to 
		///     determine that the client has the key file which is the basis for 
		///     "5.31.722.BaseNextPatch-20060719A" and then to simply pull down those build tags which are newer 
		///     than key file. Therefore, in this case equality should not be tested on the whole version strings, 
		///     rather only on the segment corresponding to the key build's version number; i.e. 31. 722. etc.
		/// </remarks>
		/// <param name="localConfiguration"><see cref="Configuration"/> specifying local client configuration</param>
		/// <param name="serverConfiguration"><see cref="Configuration"/> specifying the server configutation. </param>
		/// <returns><see cref="Boolean"/></returns>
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

            // The product version is compared first. After that, each add-on listed by the server
            // must also be present locally with the same version.
            if (!VersionsAreTheSame(localConfiguration.Version, serverConfiguration.Version))
            {
                return false;
            }

            // The loop walks only the server's list. A customization that exists only in the local
            // configuration never causes a mismatch.
            foreach(Customization c in serverConfiguration.Customizations)
            {
                if (!VersionsAreTheSame(c, localConfiguration))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two configuration objects for equality in product version.
        /// </summary>
        /// <remarks>
        ///     A simple equality comparison is not the proper choice here. For example, if 
        ///     the current client's configuration file is version number "5.31.04.ItalyBaseNextPatch-20021217A", 
        ///     whereas the application server configuration file is "5.31.722.BaseNextPatch-20060719A", 
        ///     then a simple equality check would determine that there is a 
        ///     difference. This is not the correct behavior as the version number of the key build has regressed. The 
        ///     code's behavior in this case should be to determine that the client has the key file which 
        ///     is the basis for "5.31.722.BaseNextPatch-20060719A" and then to simply pull down those build tags 
        ///     which are newer than key file. Therefore, in this case equality should not be tested on the whole 
        ///     version strings, rather only on the segment corresponding to the key build's version number; i.e. 31. 722. 
        ///     etc.
        /// </remarks>
        /// <param name="customization"><see cref="Customization"/> specifying local client configuration of a single Customization</param>
        /// <param name="configuration"><see cref="Configuration"/> specifying the server configutation. </param>
        /// <returns><see cref="Boolean"/></returns>
        public static bool VersionsAreTheSame(Customization customization, Configuration configuration)
        {
            if (customization == null)
            {
                // The parameter name is passed as the tag constant "customization", which matches
                // the parameter's actual name.
                throw new ArgumentNullException(CustomizationTag);
            }

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Names are matched ignoring case, and only the first local entry with that name is
            // used. When no local entry has the name, the versions count as different, so a new
            // add-on on the server forces an update.
            foreach (Customization c in configuration.Customizations)
            {
                if (String.Equals(customization.Name, c.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return VersionsAreTheSame(customization.Version, c.Version);
                }
            }
            return false;
        }

        /// <summary>
        ///     Determines whether or not the keyfile revision of two version numbers is the same.  
        /// </summary>
        /// <remarks>
        ///     A simple equality comparison is not the proper choice here. For example, if 
        ///     the current client's configuration file is version number "5.31.04.ItalyBaseNextPatch-20021217A", 
        ///     whereas the application server configuration file is "5.31.722.BaseNextPatch-20060719A", 
        ///     then a simple equality check would determine that there is a 
        ///     difference. This is not the correct behavior as the version number of the key build has regressed. The 
        ///     code's behavior in this case should be to determine that the client has the key file which 
        ///     is the basis for "5.31.722.BaseNextPatch-20060719A" and then to simply pull down those build tags 
        ///     which are newer than keyfile. Therefore, in this case equality should not be tested on the whole 
        ///     version strings, rather only on the segment corresponding to the key build's version number; i.e. 31. 722. 
        ///     etc.
        /// </remarks>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long", Justification = "Used instead of the 'int64' type to cast to maximize portability from/to other "
			+ "languages which don't natively support 64-bit integers."
		)]
        [SuppressMessage("Microsoft.Performance", "CA1808:AvoidCallsThatBoxValueTypes", Justification = "Use of long type is for portability to other languages (such as Ice.Lib.Internal)")]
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
			
			string[] v1Pieces = version1.Split(new char[] { '.' });
            // Each string is cut at every '.', so "5.31.722.BaseNextPatch-20060719A" gives four
            // pieces. Two versions with a different number of pieces are never treated as the
            // same.
            string[] v2Pieces = version2.Split(new char[] { '.' });

            if (v1Pieces.Length != v2Pieces.Length)
            {
                return false;
            }
			
            for (int i = 0; i < v1Pieces.Length; i++)
            {
                // Pieces that are all digits compare by value, so "04" and "4" match. Any other
                // piece, such as a build tag, must match exactly, including case.
                if (IsNumeric(v1Pieces[i]) &&
                    IsNumeric(v2Pieces[i]))
                {
                    // Char.IsDigit also accepts digits from other scripts, which int.Parse may not
                    // accept, and a very long run of digits would overflow Int32. In either case
                    // the parse throws instead of returning false.
                    if (int.Parse(v1Pieces[i], CultureInfo.InvariantCulture) != int.Parse(v2Pieces[i], CultureInfo.InvariantCulture))
                    {
                        return false;
                    }
                }
                else
                {
                    if (v1Pieces[i] != v2Pieces[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool IsNumeric(string value)
        {
            // An empty piece, as from "5..28", counts as non-numeric. It is compared as text, so
            // it only matches another empty piece.
            if (value.Length == 0)
            {
                return false;
            }

            foreach (char c in value)
            {
                // Not necessary for English and Spanish, but 
                // it is for other cultures such as Arabic.
                if (Char.IsDigit(c) == false)
                {
                    return false;
                }
            }
            return true;
        }

		#endregion
		#region - non-static methods -

		private void Initialize(Stream documentStream)
        {
            XmlDocument configurationDocument = LoadConfigurationFile(documentStream);

            // The order matters for SessionManagerUri. User settings are read after app settings,
            // so a value under userSettings replaces the one under appSettings. Deployment
            // settings then overwrite the clearDNS value that app settings may have set.
            ProcessAppSettings(configurationDocument);
            ProcessUserSettings(configurationDocument);
            ProcessDeploymentSettings(configurationDocument);
            ProcessShortcut(configurationDocument);
            ProcessCustomizations(configurationDocument);
        }

        private XmlDocument LoadConfigurationFile(Stream documentStream)
        {
            XmlDocument configurationDocument = new XmlDocument();
            try
            {
                configurationDocument.Load(documentStream);
            }
            catch (Exception ex)
            {
                // Any load failure, including malformed XML or a stream read error, is rethrown as
                // a ConfigurationErrorsException naming the file. The original exception survives
                // only as its message text.
                throw new ConfigurationErrorsException(String.Format(CultureInfo.CurrentCulture, Deployment.DeploymentResources.ConfigurationFileCorrupt, _fileName, ex.Message));
            }

            return configurationDocument;
        }

        private void ProcessAppSettings(XmlDocument configurationDocument)
        {
            // The appSettings element is required. Every setting inside it is optional and keeps
            // its field default when absent.
            XmlElement appSettingsNode = configurationDocument.DocumentElement[AppSettingsTag];

            if (appSettingsNode == null)
            {
                ThrowConfigurationFileCorrupt(AppSettingsTag);
            }

            if (!XmlHelper.TryGetStringSetting(appSettingsNode[AppServerUrlTag], ValueTag, out _appServerUrl))
            {
                _appServerUrl = String.Empty;
            }

            if (!XmlHelper.TryGetStringSetting(appSettingsNode[VersionTag], ValueTag, out _version))
            {
                _version = String.Empty;
            }

            XmlNode node = appSettingsNode[AlternateCacheFolderTag];
            if( node != null )
            {
                // Unlike the ProductID and SessionManagerUri lookups, this one assumes the element
                // has a value attribute. A missing attribute makes Attributes[ValueTag] null and
                // throws a NullReferenceException.
                _alternateCacheFolder = node.Attributes[ValueTag].InnerText;
            }

            node = appSettingsNode[ProductLogonImageTag];
            if (node != null)
            {
                // The same assumption about the value attribute holds here. The path is trimmed,
                // so surrounding whitespace in the file is ignored.
                _imagePath = node.Attributes[ValueTag].InnerText.Trim();
            }

            node = appSettingsNode[ProductIdTag];
            if (node != null)
            {
                XmlNode idAttribute = node.Attributes.GetNamedItem(ValueTag);
                if( idAttribute != null )
                {
                    _productId = idAttribute.InnerText;
                }
                else
                {
                    // A ProductID element without a value leaves the product id empty. Because
                    // deployment settings are processed later, this assignment is overwritten
                    // there.
                    _clearDNS = ClearDirOption.Never;
                }
            }

            node = appSettingsNode[SessionManagerUriTag];
            if (node != null)
            {
                XmlNode valueAttribute = node.Attributes.GetNamedItem(ValueTag);
                if (valueAttribute != null)
                {
                    _sessionManagerUri = valueAttribute.InnerText;
                }
            }

			// The return value is not checked, so TcpKeepAlive ends up with whatever XmlHelper
			// leaves in the out parameter when the setting is absent.
			XmlHelper.TryGetStringSetting(appSettingsNode[TcpKeepAliveTag], ValueTag, out _tcpKeepAlive);
		}

		private void ProcessCustomizations(XmlDocument configurationDocument)
		{
			System.Collections.Generic.List<Customization> customizationsAsList = new System.Collections.Generic.List<Customization>();

            XmlNode customizationsNode = configurationDocument.DocumentElement[CustomizationsTag];
			if (customizationsNode != null)
			{
                foreach (XmlNode customizationNode in customizationsNode)
                {
                    if (customizationNode.NodeType == XmlNodeType.Element && customizationNode.Name == CustomizationTag)
                    {
                        // Only direct child elements named exactly "customization" are read, and
                        // the name match is case-sensitive. Every add-on defaults to XCopy when
                        // its element has no deploymentType.
                        customizationsAsList.Add(new Customization((XmlElement)customizationNode, DeployType.XCopy));
                    }
                }

                
			}
            // The array is always replaced, and it is empty when the customizations element is
            // missing. Reloading therefore never keeps stale entries.
            _customizations = customizationsAsList.ToArray();
        }

		private void ProcessDeploymentSettings(XmlDocument configurationDocument)
        {
            XmlNode deploymentSettingsNode = configurationDocument.DocumentElement[DeploymentSettingsTag];

            if (deploymentSettingsNode == null)
            {
                ThrowConfigurationFileCorrupt(DeploymentSettingsTag);
            }

			DeployType deploymentType;
            // A deploymentType that is missing or cannot be parsed makes the file corrupt, rather
            // than falling back to the XCopy field default.
            if (XmlHelper.TryGetEnumSetting<DeployType>(deploymentSettingsNode[DeploymentTypeTag], ValueTag, out deploymentType))
            {
				_deploymentType = deploymentType;
            }
            else
            {
                ThrowConfigurationFileCorrupt(DeploymentTypeTag);
            }

            if (!XmlHelper.TryGetBooleanSetting(deploymentSettingsNode[DoDateComparisonTag], ValueTag, out _doDateComparison))
            {
                // Date comparison defaults to on when the setting is missing or unreadable. This
                // differs from the false default of the field.
                _doDateComparison = true;
            }

            // The package is read only for Zip deployments. It must be read before choosing a
            // server, because the reachability probe appends DeploymentPackage to the primary URI.
            if (_deploymentType == DeployType.Zip)
            {
                XmlHelper.TryGetStringSetting(deploymentSettingsNode[DeploymentPackageTag], ValueTag, out _deploymentPackage);
                if (String.IsNullOrEmpty(_deploymentPackage))
                {
                    ThrowConfigurationFileCorrupt(DeploymentPackageTag);
                }
            }

            string deploymentServerUri = String.Empty;
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[DeploymentServerTag], UriTag, out deploymentServerUri);

            string alternateDeploymentServerUri = String.Empty;
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[DeploymentServerTag], AltUriTag, out alternateDeploymentServerUri);

            // When both uri and alt_uri are set, this call may make a network request while the
            // constructor runs.
            _deploymentServer = this.PickWorkingDeploymentServer(deploymentServerUri, alternateDeploymentServerUri);

            // A missing uri and alt_uri, or both empty, make the file corrupt.
            if (String.IsNullOrEmpty(_deploymentServer))
            {
                ThrowConfigurationFileCorrupt(DeploymentServerTag);
            }

            if (!XmlHelper.TryGetBooleanSetting(deploymentSettingsNode[OptimizeAssembliesTag], ValueTag, out _optimizeAssemblies))
			{
                _optimizeAssemblies = false;
            }

			ClearDirOption clearDirOption;
			if (XmlHelper.TryGetEnumSetting<ClearDirOption>(deploymentSettingsNode[ClearClientDirTag], ValueTag, out clearDirOption))
			{
				_clearClientDir = clearDirOption;
			}
			else
            {
                _clearClientDir = ClearDirOption.Never;
            }

            if (XmlHelper.TryGetEnumSetting<ClearDirOption>(deploymentSettingsNode[ClearDNSTag], ValueTag, out clearDirOption))
            {
                _clearDNS = clearDirOption;
            }
            else
            {
                _clearDNS = ClearDirOption.Never;
            }

            // Gac arguments

            XmlHelper.TryGetStringSetting(deploymentSettingsNode[GacFileListTag], ValueTag, out _gacFileList);
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[NoGacFileListTag], ValueTag, out _noGacFileList);
            XmlHelper.TryGetInt32Setting(deploymentSettingsNode[GacIfLargerThanTag], ValueTag, out _gacIfLargerThan);

            // NGen arguments
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[NGenFileListTag], ValueTag, out _ngenFileList);
            XmlHelper.TryGetStringSetting(deploymentSettingsNode[NoNGenFileListTag], ValueTag, out _noNGenFileList);
            XmlHelper.TryGetInt32Setting(deploymentSettingsNode[NGenIfLargerThanTag], ValueTag, out _ngenIfLargerThan);
        }

        /// <summary>
        /// If only one server is configured, it is returned without being contacted. With both
        /// configured, the primary wins only when a request for its package succeeds; non-Zip
        /// types have no package, so the primary path itself is probed. Any exception, such as a
        /// malformed URI, falls back to the alternate.
        /// </summary>
        private string PickWorkingDeploymentServer(string defaultDeploymentServer, string altDeploymentServer)
        {
            if (String.IsNullOrEmpty(altDeploymentServer))
            {
                return defaultDeploymentServer;
            }

            if(String.IsNullOrEmpty(defaultDeploymentServer))
            {
                return altDeploymentServer;
            }

            string workingDeploymentServer = altDeploymentServer;

            try
            {
                string defaultUrl = Path.Combine(
                    defaultDeploymentServer,
                    DeploymentPackage ?? String.Empty);

                // fix the '/' characters for http, https, ftp and ftps
                if (defaultUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || 
                    defaultUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || 
                    defaultUrl.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase) || 
                    defaultUrl.StartsWith("ftps://", StringComparison.OrdinalIgnoreCase))
                {
                    defaultUrl = defaultUrl.Replace("\\", "/");
                }

                if (Ice.Lib.Utilities.WebStreamHelper.WebResourceExists(
                    new Uri(defaultUrl)))
                {
                    workingDeploymentServer = defaultDeploymentServer;
                }
            }
            catch
            {
                // just try the alt
            }


            return workingDeploymentServer;


        }

        private void ProcessShortcut(XmlDocument configurationDocument)
        {
            // SelectSingleNode treats the tag as an XPath relative to the root. Only a direct
            // child element named Shortcut marks a shortcut file, and its content is ignored.
            if (configurationDocument.DocumentElement.SelectSingleNode(ShortcutTag) != null)
            {
                _isShortcutFile = true;
            }
        }

        private void ProcessUserSettings(XmlDocument configurationDocument)
        {
            XmlNode userSettingsNode = configurationDocument.DocumentElement[UserSettingsTag];

            if (userSettingsNode == null)
            {
                // The userSettings section is optional, unlike appSettings and deploymentSettings.
                return;
            }

            XmlNode sessionManagerUriNode = userSettingsNode[SessionManagerUriTag];
            if (sessionManagerUriNode != null)
            {
                XmlNode valueAttribute = sessionManagerUriNode.Attributes.GetNamedItem(ValueTag);
                if (valueAttribute != null)
                {
                    _sessionManagerUri = valueAttribute.InnerText;
                }
            }
        }

        /// <summary>
        /// This method always throws. Callers rely on it not returning, so later code can assume
        /// the checked node exists.
        /// </summary>
        private void ThrowConfigurationFileCorrupt(string nodeName)
        {
            throw new ConfigurationErrorsException(
                String.Format(
                CultureInfo.CurrentCulture,
                Ice.Lib.Properties.Resources.ConfigurationFileCorruptNodeMissing,
                _fileName,
                nodeName));
        }

		#endregion
    }

	/// <summary>
	/// Customization class is used to track base version along with various customizations <para />
	/// 
	/// </summary>
	/// <example>
	/// 1. Brironix Base. 5.31.703.BaseNextPatch-20060315A..28<br />
	///<br />
	/// 2. TaxBuildTag 5.31.02.ItalyBaseIL_ICT2-20060317A..2<br />
	/// 3. BILBuildFix = 5.31.12.BaseILBuildFix_ICT2-20060720A..8<br />
	/// </example>
	public class Customization
    {
        private string _name;
        private string _version;
        private string _directoryName;
		private Configuration.DeployType _deployMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="Customization"/> class.
        /// </summary>
        public Customization()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Customization"/> class.
        /// </summary>
        /// <param name="customizationElement">The customization element.</param>
        /// <param name="defaultDeploymentType">The deployment type used when the element specifies none.</param>
        public Customization(XmlElement customizationElement, Configuration.DeployType defaultDeploymentType)
        {
            // Name, directoryName and version are read as attributes of the customization element
            // itself. Whatever XmlHelper returns for a missing attribute is stored as it is.
            XmlHelper.TryGetStringSetting(customizationElement, "name", out _name);

            XmlHelper.TryGetStringSetting(customizationElement, "directoryName", out _directoryName);

            XmlHelper.TryGetStringSetting(customizationElement, "version", out _version);

			Configuration.DeployType deployType;
			// A deploymentType that is missing or cannot be parsed falls back to the caller's
			// default instead of failing.
			if (XmlHelper.TryGetEnumSetting<Configuration.DeployType>( customizationElement, "deploymentType", out deployType ))
			{
				_deployMethod = deployType;
			}
			else
			{
				_deployMethod = defaultDeploymentType;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Customization"/> class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="version"></param>
		/// <param name="directory"></param>
		/// <param name="deployMethod"></param>
		public Customization(string name, string version, string directory, Configuration.DeployType deployMethod)
		{
			_deployMethod = deployMethod;
			_name = name;
			_version = version;
			_directoryName = directory;
		}

        /// <summary>
        /// Gets or sets the deploy method.
        /// </summary>
        /// <value>The deploy method.</value>
		public Configuration.DeployType DeployMethod
        {
            get { return _deployMethod; }
            set { _deployMethod = value; }
        }

        /// <summary>
        /// Gets or sets the name of the directory.
        /// </summary>
        /// <value>The name of the directory.</value>
        public string DirectoryName
        {
            get { return _directoryName; }
            set { _directoryName = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
