using System;
using System.IO;

namespace Ice.Lib.Framework
{
    /// <summary>
    /// Maps a kind of client file (for example "CustomAssembly") to the local folder that holds
    /// such files.
    /// </summary>
    public class FileExtensionMapProvider
    {
        private static FileExtensionMapProvider current = new FileExtensionMapProvider();

        public static FileExtensionMapProvider Current
        {
            get { return current; }
        }

        /// <summary>
        /// Returns the folder for the file kind: under the user's local application data when
        /// perUser is true, else under the machine-wide application data. The folder is made
        /// when createFolder is true.
        /// </summary>
        public string GetPath(Ice.Core.Session session, string fileKind, bool perUser, bool createFolder)
        {
            string root = Environment.GetFolderPath(perUser ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData);
            string path = Path.Combine(Path.Combine(root, "Lormevex"), fileKind);
            if (createFolder && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
