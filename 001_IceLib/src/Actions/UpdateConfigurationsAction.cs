using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Ice.Lib.Deployment;
using Ice.Lib.Properties;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    /// <summary>
    /// Brings each local configuration file up to date from its server copy: the server file
    /// replaces the local one, except for the local userSettings, which are kept. A deployment
    /// address given on the command line is written back afterwards.
    /// </summary>
    public class UpdateConfigurationsAction : ActionBase
    {
        private const string DeploymentServerTag = "deploymentServer";
        private const string DeploymentSettingsTag = "deploymentSettings";
        private const string UriTag = "uri";

        public override ProgressInformation Progress
        {
            get
            {
                return new ProgressInformation(
                    Resources.UpdatingConfigurations, 0, 100);
            }
        }

        /// <summary>
        /// Points every local configuration file at the given deployment server.
        /// </summary>
        /// <param name="deploymentUri">The new deployment server address.</param>
        public static void UpdateLocalDeploymentServerSettings(string deploymentUri)
        {
            foreach (FileInfo configurationFile in GetLocalConfigurationFiles())
            {
                XmlDocument configurationXml = new XmlDocument();
                configurationXml.Load(configurationFile.FullName);

                // A file without deployment settings is left as it is; reading it reports it as
                // corrupt.
                XmlElement deploymentSettings = configurationXml.DocumentElement[DeploymentSettingsTag];
                XmlElement deploymentServer = deploymentSettings == null ? null : deploymentSettings[DeploymentServerTag];
                if (deploymentServer == null)
                {
                    continue;
                }

                deploymentServer.SetAttribute(UriTag, deploymentUri);
                IOHelper.MakeWritable(configurationFile);
                configurationXml.Save(configurationFile.FullName);
            }
        }

        protected override void InnerRun()
        {
            try
            {
                foreach (ConfigurationUpdate update in RetrieveServerConfigurations())
                {
                    UpdateLocalConfiguration(update);
                }

                // The server copies carry the server's own address, so a switched address is
                // applied again.
                string deploymentUri = Program.Settings.CommandArguments.DeploymentUri;
                if (!string.IsNullOrEmpty(deploymentUri))
                {
                    UpdateLocalDeploymentServerSettings(deploymentUri);
                }
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
            }

            this.OnComplete(EventArgs.Empty);
        }

        private static IEnumerable<FileInfo> GetLocalConfigurationFiles()
        {
            DirectoryInfo configDirectory = new DirectoryInfo(PathBuilder.BuildLocalConfigPath(Program.WorkingPath));
            if (!configDirectory.Exists)
            {
                return new FileInfo[0];
            }

            return configDirectory.GetFiles("*.sysconfig");
        }

        /// <summary>
        /// Reads the server copy of every local configuration file into memory, found the way the
        /// server configuration itself is found; other files the server lacks under their own name
        /// are skipped rather than replaced by the server's default.sysconfig.
        /// </summary>
        private static IList<ConfigurationUpdate> RetrieveServerConfigurations()
        {
            string startedFileName = Path.GetFileName(Program.DetermineConfigurationFileName(Program.Settings.CommandArguments));
            List<ConfigurationUpdate> updates = new List<ConfigurationUpdate>();
            foreach (FileInfo configurationFile in GetLocalConfigurationFiles())
            {
                ServerConfigurationStreamRetriever retriever = new ServerConfigurationStreamRetriever(
                    Program.ServerConfiguration.DeploymentPath,
                    configurationFile.Name);

                Stream serverStream;
                string serverFileName;
                if (retriever.GetServerConfigurationStream(out serverStream, out serverFileName) != ServerConfigurationStreamRetriever.RetrieveState.RetrievedConfig
                    || !(Path.GetFileName(serverFileName).Equals(configurationFile.Name, StringComparison.OrdinalIgnoreCase) || configurationFile.Name.Equals(startedFileName, StringComparison.OrdinalIgnoreCase)))
                {
                    serverStream?.Dispose();
                    continue;
                }

                MemoryStream configuration = new MemoryStream();
                using (serverStream)
                {
                    serverStream.CopyTo(configuration);
                }

                configuration.Position = 0;
                TransferFileInformation transferInfo = new TransferFileInformation(
                    configurationFile.Name,
                    Program.ConfigFolder,
                    (int)configuration.Length,
                    DateTime.UtcNow);
                updates.Add(new ConfigurationUpdate(transferInfo, configuration));
            }

            return updates;
        }

        private static void UpdateLocalConfiguration(ConfigurationUpdate update)
        {
            string localFileName = update.TransferInfo.LocalFileName;

            XmlDocument localConfigurationXml = new XmlDocument();
            localConfigurationXml.Load(localFileName);

            XmlDocument updatedConfigurationXml;
            using (update.Configuration)
            {
                updatedConfigurationXml = ConfigurationUpdater.UpdateLocalConfigurationXml(
                    localConfigurationXml,
                    update.Configuration,
                    localFileName);
            }

            IOHelper.MakeWritable(localFileName);
            updatedConfigurationXml.Save(localFileName);
        }
    }
}
