/*
 * Resolves the application's base and bin directories and turns configured directory and file
 * strings into full paths. Under ASP.NET hosting both come from the AppDomain base directory;
 * otherwise both are the folder of the assembly defining Ice.IceRow. Relative entries resolve
 * against GetBaseDirectory. The assembly directory list from configuration is built once and
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace Brironix.ServiceModel.Utilities
{
    public class IceEnvironment
    {
        private static List<string> asmFileDirList = null;
        private static readonly object asmFileDirListLock = new object();

        /// <summary>
        /// When hosted, bin is appended to the base directory; otherwise the result is the same
        /// folder GetBaseDirectory returns, with no bin added.
        /// </summary>
        public virtual string GetBinDirectory()
        {
            var retPath = CommonFunctions.GetHostedBaseDirectory();
            if (string.IsNullOrEmpty(retPath))
            {
                Uri binUri = new Uri(Assembly.GetAssembly(typeof(Ice.IceRow)).CodeBase);
                retPath = Path.GetDirectoryName(binUri.LocalPath);
            }
            else
            {
                retPath = Path.Combine(retPath, "bin");
            }
            return retPath;
        }

        public virtual string GetBaseDirectory()
        {
            var retPath = CommonFunctions.GetHostedBaseDirectory();
            if (string.IsNullOrEmpty(retPath))
            {
                Uri binUri = new Uri(Assembly.GetAssembly(typeof(Ice.IceRow)).CodeBase);
                retPath = Path.GetDirectoryName(binUri.LocalPath);
            }
            return retPath;
        }

        /// <summary>
        /// Splits on semicolons and passes each entry through TryParseServerPath, dropping rejected
        /// entries. With verifyPath false, "C:\Data; Plugins" gives C:\Data plus Plugins under the
        /// base directory. Null or empty input gives an empty list.
        /// </summary>
        public virtual List<string> ParseServerPathList(string pathList, bool verifyPath, bool appendEndSlash)
        {
            List<string> retList = new List<string>();
            if (!string.IsNullOrEmpty(pathList))
            {
                string[] pathArray = pathList.Split(';');
                foreach (string path in pathArray)
                {
                    string retPath = "";
                    if (this.TryParseServerPath(path, verifyPath, appendEndSlash, out retPath))
                    {
                        retList.Add(retPath);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Returns false for empty input, for text with invalid path characters, or, when
        /// verifyPath is set, for a directory that does not exist. serverPath is empty whenever
        /// false is returned.
        /// </summary>
        public virtual bool TryParseServerPath(string path, bool verifyPath, bool appendEndSlash, out string serverPath)
        {
            serverPath = string.Empty;
            bool retSuccess = false;
            if (!string.IsNullOrEmpty(path))
            {
                string newPath = path.Trim();
                bool exists = Directory.Exists(newPath);
                if (!exists)
                {
                    //Invalid windows path characters are: < > " / | * and any control characters that are ASCII values 0 - 31 
                    if (newPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                    {
                        return false;
                    }

                    // We know it's not a file or directory, but check it's not an URI,
                    // because these have no physical path
                    if (!Uri.TryCreate(newPath, UriKind.Absolute, out _))
                    {
                        // Reached only for text that is not an absolute URI. A drive-rooted path
                        // such as C:\Missing parses as a file URI, so it is kept as given rather
                        // than joined to the base directory.
                        newPath = Path.Combine(GetBaseDirectory(), newPath);
                        exists = Directory.Exists(newPath);
                    }
                }
                if (!exists && verifyPath)
                {
                    return false;
                }

                retSuccess = true;
                // Adds a backslash unless the input already ends in one.
                if (appendEndSlash)
                {
                    if (!path.EndsWith("\\"))
                    {
                        newPath += "\\";
                    }
                }
                serverPath = newPath;
            }
            return retSuccess;
        }

        //This is probably not the best place for this, as it's more specific than "App" folder.
        [Obsolete("Use Brironix.Utility.SpecialPath.DeploymentServerDirectory instead.")]
        public virtual bool TryParseServerFile(string filePath, bool validateFile, out string serverFilePath)
        {
            serverFilePath = filePath;
            bool retSuccess = false;
            string newPath = "";
            if (Uri.TryCreate(filePath, UriKind.Absolute, out _))
            {
                newPath = new Uri(filePath).LocalPath;
                retSuccess = true;
            }
            //End URL handling.
            if (!retSuccess)
            {
                string fileDir = Path.GetDirectoryName(filePath);
                string fileName = Path.GetFileName(filePath);
                if (string.IsNullOrEmpty(fileDir))
                {
                    newPath = Path.Combine(GetBaseDirectory(), fileName);
                    retSuccess = true;
                }
                else
                {
                    retSuccess = this.TryParseServerPath(fileDir, true, false, out fileDir);
                    if (retSuccess)
                    {
                        newPath = Path.Combine(fileDir, fileName);
                    }
                }
            }

            if (retSuccess)
            {
                serverFilePath = newPath;
            }
            if (retSuccess & validateFile)
            {
                retSuccess = File.Exists(serverFilePath);
            }

            return retSuccess;
        }

        public virtual List<string> GetAssemblyFileDirectoryList()
        {
            // The lock makes concurrent first callers build the list only once. Every caller gets
            // the same List instance, so changes made through one caller are seen by all. A
            // missing AssemblyFileSystem setting caches an empty list, and entries are not checked
            // for existence.
            lock (asmFileDirListLock)
            {
                if (asmFileDirList != null)
                { return asmFileDirList; }
                String appSpecificControlPath = ConfigurationManager.AppSettings["AssemblyFileSystem"];
                asmFileDirList = ParseServerPathList(appSpecificControlPath, false, false);
                return asmFileDirList;
            }
        }
    }
}
