using System.IO;

namespace Ice.Lib {
    public class AutoUpdateCommandArguments {
        public AutoUpdateCommandArguments(string[] args, string fullCommandLine) {
            if (args == null) {
                throw new System.ArgumentNullException(nameof(args));
            }

            bool foundRunOnSuccess = false;

            foreach (var th in args) {
                // Split on every '=' keeps only the part before the second '=', so values that
                // contain '=' are cut short. RunOnSuccess is handled separately because of this.
                string[] arg = th.Split('=');
                if (string.Equals("Optimize", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    Optimize = true;
                } else if (string.Equals("Unoptimize", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    Unoptimize = true;
                } else if (string.Equals("InstallPath", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    if (arg.Length > 1) {
                        InstallPath = arg[1];
                    }
                } else if (string.Equals("DeployUri", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    if (arg.Length > 1) {
                        DeploymentUri = arg[1];
                    }
                } else if (string.Equals("NewClientFolder", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    if (arg.Length > 1) {
                        NewClientFolder = arg[1];
                    }
                } else if (string.Equals("LaunchType", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    if (arg.Length > 1) {
                        LaunchType = arg[1];
                    }
                } else if (string.Equals("LogFileName", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    if (arg.Length > 1) {
                        LogFileName = arg[1];
                    }
                } else if (string.Equals("Update", arg[0], System.StringComparison.OrdinalIgnoreCase)) {
                    ForceUpdate = true;
                } else if (arg[0] == "RunOnSuccess") { // need to preserve case
                    foundRunOnSuccess = true;
                    break;
                } else if (string.Equals(Path.GetExtension(th), ".sysconfig", System.StringComparison.OrdinalIgnoreCase)) {
                    // Any argument ending in .sysconfig is treated as the configuration file. It
                    // is lowercased, and a bare file name is placed under the relative "config"
                    // folder.
                    ConfigurationFileName = th.ToLowerInvariant(); // to keep it uniform

                    // support this for compatibility with configuration files that might not specify a path
                    if (Path.GetDirectoryName(ConfigurationFileName).Length == 0) {
                        ConfigurationFileName = Path.Combine("config", ConfigurationFileName); // Configuration files are always in the configuration directory
                    }
                }
            }

            if (foundRunOnSuccess) {
                int pos = fullCommandLine.IndexOf("RunOnSuccess=", System.StringComparison.OrdinalIgnoreCase);
                // 13 is the length of "RunOnSuccess=". The search ignores case while the token
                // match above does not. If fullCommandLine lacks "RunOnSuccess=", pos is -1 and
                // the substring starts at index 12.
                RunOnSuccess = fullCommandLine.Substring(pos + 13); // get the rest of the input after the '='
            }
        }

        public string ConfigurationFileName { get; }

        public string DeploymentUri { get; }

        public bool ForceUpdate { get; }

        /// <summary>
        /// Gets a value indicating where AutoUpdate was installed.  
        /// AutoUpdate can be run outside of its installation directory.  This path is not directory relative.
        /// </summary> 
        public string InstallPath { get; }

        /// <summary>
        /// True when no InstallPath argument was given or its value is blank.
        /// </summary>
        public bool IsRunningInInstallDirectory {
            get {
                return string.IsNullOrWhiteSpace(InstallPath);
            }
        }

        /// <summary>
        /// Indicates how the client should be launched.
        /// </summary> 
        public string LaunchType { get; }

        /// <summary>
        /// Allows for a log file to be specified.
        /// </summary> 
        public string LogFileName { get; }

        public string NewClientFolder { get; }

        public bool Optimize { get; }

        public string RunOnSuccess { get; }

        public bool Unoptimize { get; }
    }
}
