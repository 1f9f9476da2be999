/*
 * Decides which local files and folders are kept during deployment and cleanup. At the top level
 * the config and log directories are protected, and a fixed list of updater files is protected
 * only when running from the install directory. Entries deeper in the tree are never protected.
 * For the settings directory, top-level folders are kept when they are named "shared" or when
 * their dotted name matches the server version.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Ice.Lib.Deployment;

namespace Ice.Lib.Actions
{
    public class ProtectedFileDeterminer
    {
        /// <summary>
        /// Compared ignoring case against top-level directory names.
        /// </summary>
        private static readonly string[] protectedDirectories =
        {
            "config",
            "log"
        };

        /// <summary>
        /// Compared ignoring case, and only applied when isRunningInInstallDirectory is true.
        /// </summary>
        private static readonly string[] protectedFiles =
        {
            "autoupdate.exe",
            "autoupdate.exe.config",
            "autoupdate.pdb",
            "Ice.Lib.Deployment.dll",
            "Ice.Lib.Deployment.pdb",
            "icsharpcode.sharpziplib.dll"
        };

        private readonly bool isRunningInInstallDirectory;

        private readonly string serverVersion;

        public ProtectedFileDeterminer(string serverVersion, bool isRunningInInstallDirectory)
        {
            this.serverVersion = serverVersion;
            this.isRunningInInstallDirectory = isRunningInInstallDirectory;
        }

        public bool ShouldDeleteDirectoryWhenClearingClientDir(DirectoryInfo directoryInfo, int depth)
        {
            // Don't check top-level protected directories. Only relative file paths deeper in the hierarchy.
            return depth > 0 || !IsDirectoryProtected(directoryInfo.Name);
        }

        /// <summary>
        /// At the top level, minimal-install files are kept as well as protected ones.
        /// </summary>
        public bool ShouldDeleteFileWhenClearingClientDir(FileInfo fileInfo, int depth)
        {
            // Don't check top-level protected files. Only relative file paths deeper in the hierarchy.
            return depth > 0 || (!this.IsFileProtected(fileInfo.Name) && !MinimalInstallFiles.IsMinimalInstallFile(fileInfo.Name));
        }

        /// <summary>
        /// Nested folders are always deleted; only top-level folders are tested against "shared"
        /// and the server version.
        /// </summary>
        public bool ShouldDeleteDirectorWhenClearingSettingDirectory(DirectoryInfo directoryInfo, int depth)
        {
            if (depth == 0)
            {
                // Don't delete applications folders from previous version.
                if (string.Equals(directoryInfo.Name, "shared", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (!IsFolderDifferentVersion(directoryInfo.Name, this.serverVersion))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An entry with a non-blank path is always deployed; a top-level name is skipped only when
        /// it is protected.
        /// </summary>
        public bool ShouldDeployFile(string path, string name)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                return true;
            }
            return this.IsFileProtected(name) == false;
        }

        private static bool IsDirectoryProtected(string directoryName)
        {
            return protectedDirectories.Where(thisDirectoryName => string.Equals(directoryName, thisDirectoryName, StringComparison.OrdinalIgnoreCase)).Any();
        }

        public bool IsFileProtected(string fileName)
        {
            return this.isRunningInInstallDirectory && IsInFileProtectedList(fileName);
        }

        private static bool IsInFileProtectedList(string fileName)
        {
            return protectedFiles.Where(protectedFileName => string.Equals(protectedFileName, fileName, StringComparison.OrdinalIgnoreCase)).Any();
        }

        /// <summary>
        /// Compares part by part, numerically when both parts parse as integers and otherwise as
        /// text ignoring case. Example: server "10.2.300" against folder "10.02.300" gives false
        /// (same version), against "10.2" gives true (part counts differ), and against "10.2.BETA"
        /// versus "10.2.beta" gives false.
        /// </summary>
        private static bool IsFolderDifferentVersion(string folderName, string serverVersion)
        {
            string[] folderVersionParts = folderName.Split('.');
            string[] serverVersionParts = serverVersion.Split('.');

            // Not a version folder, we should delete it
            if (folderVersionParts.Length != serverVersionParts.Length)
            {
                return true;
            }

            for (int i = 0; i < folderVersionParts.Length; i++)
            {
                int folderPart, serverPart;

                if (int.TryParse(folderVersionParts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out folderPart) &&
                    int.TryParse(serverVersionParts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out serverPart))
                {
                    if (folderPart != serverPart)
                    {
                        return true;
                    }
                }
                else
                {
                   if (!string.Equals(folderVersionParts[i], serverVersionParts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
