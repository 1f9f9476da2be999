/*
 * Finds and opens the server configuration by trying candidate paths one at a time. A candidate
 * that is not found moves the search to the next one. The first candidate that opens, or that the
 * user cancels, ends the search and is reported with its path. Any other error propagates, and
 * only running out of candidates yields ServerConfigDoesNotExist.
 */
using System.Collections.Generic;
using System.IO;
using Ice.Lib.Utilities;

namespace Ice.Lib
{
    internal class ServerConfigurationStreamRetriever
    {
        private readonly string deploymentPath;
        private readonly string localConfigFileName;

        public ServerConfigurationStreamRetriever(string deploymentPath, string localConfigFileName)
        {
            this.deploymentPath = deploymentPath;
            this.localConfigFileName = localConfigFileName;
        }

        public enum RetrieveState
        {
            UserCanceled,
            ServerConfigDoesNotExist,
            RetrievedConfig
        }

        public RetrieveState GetServerConfigurationStream(out Stream configurationStream, out string actualFileName)
        {
            foreach (string possibleServerConfigFile in EnumeratePossibleServerConfigFiles())
            {
                var retrieveState = GetServerConfigurationStream(possibleServerConfigFile, out configurationStream);

                // UserCanceled stops the search at once. In that case actualFileName is set but
                // the stream is null.
                if (retrieveState != RetrieveState.ServerConfigDoesNotExist)
                {
                    actualFileName = possibleServerConfigFile;
                    return retrieveState;
                }
            }

            actualFileName = null;
            configurationStream = null;
            return RetrieveState.ServerConfigDoesNotExist;
        }

        /// <summary>
        /// For example, a local name of config\custom.sysconfig yields six paths: custom.sysconfig
        /// under Client\config, Client\Config and Client\CONFIG, then default.sysconfig in the same
        /// three folders. A local name that is already default.sysconfig yields only the first
        /// three. A blank local name yields only the three default paths. Because this is an
        /// iterator, each path is built only when the previous one was not found.
        /// </summary>
        public IEnumerable<string> EnumeratePossibleServerConfigFiles()
        {
            var configFolderNames = new[] {"config", "Config", "CONFIG"};

            string primaryConfigFile = null;
            if (!string.IsNullOrWhiteSpace(localConfigFileName))
            {
                foreach (var configFolderName in configFolderNames)
                {
                    // Copy the same name over, with intelligent capitalization
                    primaryConfigFile = Path.Combine(
                        deploymentPath,
                        "Client",
                        configFolderName,
                        Path.GetFileName(localConfigFileName));

                    yield return primaryConfigFile;
                }
            }

            // if we didn't find default.sysconfig directly, look for it.
            if (primaryConfigFile == null
                || !Path.GetFileName(primaryConfigFile).Equals(
                    "default.sysconfig", System.StringComparison.OrdinalIgnoreCase))
            {
                // Also look for default.sysconfig
                foreach (var configFolderName in configFolderNames)
                {
                    primaryConfigFile = Path.Combine(deploymentPath, "Client", configFolderName, "default.sysconfig");

                    yield return primaryConfigFile;
                }
            }
        }

        private RetrieveState GetServerConfigurationStream(string configurationFileName, out Stream configurationStream)
        {
            // new Uri needs an absolute path or URI, so a relative deploymentPath makes this throw
            // UriFormatException.
            var helper = StreamHelperFactory.Create(new System.Uri(configurationFileName));

            try
            {
                configurationStream = helper.OpenReadOnlyStream(10000, true);
            }
            catch (System.Exception ex)
            {
                if (helper.IsFileNotFoundException(ex))
                {
                    configurationStream = null;
                    return RetrieveState.ServerConfigDoesNotExist;
                }
                throw;
            }

            // A null stream returned without an exception is treated as a user cancellation.
            if (configurationStream == null)
            {
                return RetrieveState.UserCanceled;
            }

            return RetrieveState.RetrievedConfig;
        }
    }
}
