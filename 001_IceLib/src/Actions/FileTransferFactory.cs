/*
 * Chooses the transfer strategy for one file. Configuration files come first, then files on the
 * minimal-install list, and every other file gets a normal transfer. Only the configuration
 * transfer is built without the UI callback, the optimize list and the post-deploy registration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ice.Lib.Deployment;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    public static class FileTransferFactory
    {
        public static FileTransferBase Create(Action<Action> invokeOnUIThread, TransferFileInformation transferInfo, Stream fromStream, IList<FileInfo> assembliesToOptimize, Action<FileTransferBase> registerPostDeployAction)
        {
            if (IsConfigurationFile(transferInfo))
            {
                return new ConfigurationFileTransfer(transferInfo, fromStream);
            }
            else if (MinimalInstallFiles.IsMinimalInstallFile(transferInfo.Name))
            {
                return new MinimalInstallFileTransfer(invokeOnUIThread, transferInfo, fromStream, assembliesToOptimize, registerPostDeployAction);
            }
            else
            {
                return new NormalFileTransfer(invokeOnUIThread, transferInfo, fromStream, assembliesToOptimize, registerPostDeployAction);
            }
        }

        /// <summary>
        /// Both checks ignore case and the path must match exactly. Example: path "Config" with
        /// name "site.SysConfig" gives true, while path "config\sub" with the same name gives
        /// false.
        /// </summary>
        internal static bool IsConfigurationFile(TransferFileInformation transferInfo)
        {
            return string.Equals(transferInfo.Path, "config", StringComparison.OrdinalIgnoreCase) && string.Equals(Path.GetExtension(transferInfo.Name), ".sysconfig", StringComparison.OrdinalIgnoreCase);
        }
    }
}
