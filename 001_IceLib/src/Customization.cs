using System;

namespace Ice.Lib
{
    /// <summary>
    /// Describes one customization entry. Parsed entries may have null Name, Version or
    /// DirectoryName when the attribute is missing, so version comparison on such an entry throws
    /// ArgumentNullException.
    /// </summary>
    public class Customization
    {
        private const string TypeTag = "deploymentType";
        private Configuration.DeployType _deployMethod;
        private string _directoryName;
        private string _name;
        private string _version;

        public Customization() { }

        public Customization(System.Xml.XmlElement customizationElement, Configuration.DeployType defaultDeploymentType)
        {
            // These settings are attributes on the customization element itself, not child nodes.
            Lib.XmlHelper.TryGetStringSetting(customizationElement, "name", out _name);
            Lib.XmlHelper.TryGetStringSetting(customizationElement, "directoryName", out _directoryName);
            Lib.XmlHelper.TryGetStringSetting(customizationElement, "version", out _version);

            Configuration.DeployType type;
            // deploymentType is matched case-insensitively. When it is missing or unrecognised,
            // the default passed by the caller is used.
            if (Lib.XmlHelper.TryGetEnumSetting(customizationElement, TypeTag, out type))
            {
                _deployMethod = type;
            }
            else
            {
                _deployMethod = defaultDeploymentType;
            }
        }

        /// <summary>
        /// Initializes an instance of a Customization object.
        /// </summary>
        /// <param name="name">The name of the customization.  Currently this is an arbitrary value - typically
        /// the name of the client the customization is being distributed for.</param>
        /// <param name="version">The version used to determine whether the customization will be applied.</param>
        /// <param name="directory">The directory which contains this customization.. The path this supplies is relative to
        /// the \custom directory of the client install directory.  eg 1) client_100, 2) ClientCustom.</param>
        /// <param name="deployMethod">The method of deployment to use, ie xcopy or zip.  This allows us to 
        /// deploy a customization using a technique different than the one used for the product.  Should
        /// you want a customization to not be deployed, you should create a configuration file without
        /// a customization line.</param>
        public Customization(string name, string version, string directory, Configuration.DeployType deployMethod)
        {
            this._deployMethod = deployMethod;
            this._name = name;
            this._version = version;
            this._directoryName = directory;
        }

        public Configuration.DeployType DeployMethod
        {
            get
            {
                return _deployMethod;
            }

            set
            {
                _deployMethod = value;
            }
        }

        public string DirectoryName
        {
            get
            {
                return _directoryName;
            }

            set
            {
                _directoryName = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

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
    }
}
