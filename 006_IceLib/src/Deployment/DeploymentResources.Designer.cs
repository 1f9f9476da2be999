namespace Ice.Lib.Deployment
{
    using System.ComponentModel;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DeploymentResources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DeploymentResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ice.Lib.Deployment.DeploymentResources", typeof(DeploymentResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The manifest is already in update mode..
        /// </summary>
        public static string AlreadyInUpdateMode
        {
            get
            {
                return ResourceManager.GetString("AlreadyInUpdateMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deploying {0}....
        /// </summary>
        public static string AutoDeployingFile
        {
            get
            {
                return ResourceManager.GetString("AutoDeployingFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration file {0} is corrupt: {1}.
        /// </summary>
        public static string ConfigurationFileCorrupt
        {
            get
            {
                return ResourceManager.GetString("ConfigurationFileCorrupt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The deployed assembly {0} is missing from the client folder..
        /// </summary>
        public static string DeployedAssemblyMissing
        {
            get
            {
                return ResourceManager.GetString("DeployedAssemblyMissing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration file {0} is corrupt and must be fixed before the client can start: {1}.
        /// </summary>
        public static string LocalConfigFileCorruptMustFix
        {
            get
            {
                return ResourceManager.GetString("LocalConfigFileCorruptMustFix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A manifest read from a stream cannot be written to..
        /// </summary>
        public static string ManifestFromStreamCannotBeWrittenTo
        {
            get
            {
                return ResourceManager.GetString("ManifestFromStreamCannotBeWrittenTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The manifest is not in update mode..
        /// </summary>
        public static string NotInUpdateMode
        {
            get
            {
                return ResourceManager.GetString("NotInUpdateMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The server configuration file {0} is corrupt: {1}.
        /// </summary>
        public static string ServerConfigFileCorrupt
        {
            get
            {
                return ResourceManager.GetString("ServerConfigFileCorrupt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The server configuration file {0} is corrupt and must be fixed before the client can start: {1}.
        /// </summary>
        public static string ServerConfigFileCorruptMustFix
        {
            get
            {
                return ResourceManager.GetString("ServerConfigFileCorruptMustFix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The URI scheme is not supported..
        /// </summary>
        public static string UsupportedUriScheme
        {
            get
            {
                return ResourceManager.GetString("UsupportedUriScheme", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Waiting for the auto-deploy manifest file....
        /// </summary>
        public static string WaitingForManifestFile
        {
            get
            {
                return ResourceManager.GetString("WaitingForManifestFile", resourceCulture);
            }
        }
    }
}
