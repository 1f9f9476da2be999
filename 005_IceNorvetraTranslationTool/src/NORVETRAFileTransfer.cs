using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace Ice.Norvetra
{
    /// <summary>
    /// Reads and writes the files of the web application folder on disk. Paths may be written with
    /// either separator; they are turned into this system's form before use.
    /// </summary>
    public static class NORVETRAFileTransfer
    {
        /// <summary>
        /// The launcher that started a translation from inside the client, if any.
        /// </summary>
        public static Ice.Lib.Framework.ILaunch SenderObj;

        private static string localPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(localPath(path));
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(localPath(path));
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(localPath(path));
        }

        public static void DeleteFile(string path)
        {
            File.Delete(localPath(path));
        }

        public static string GetStringFromFile(string path)
        {
            return File.ReadAllText(localPath(path));
        }

        public static XmlDocument GetXmlFile(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(localPath(path));
            return document;
        }

        /// <summary>
        /// Writes the text, replacing the file; the folder is made when missing.
        /// </summary>
        public static void SaveStringToFile(string content, string path)
        {
            path = localPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content, Encoding.UTF8);
        }

        public static void AppendStringToFile(string content, string path)
        {
            path = localPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, content, Encoding.UTF8);
        }

        public static void SaveXmlFile(string path, XmlDocument document)
        {
            path = localPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }

        /// <summary>
        /// Copies sourcePath to targetPath, replacing it.
        /// </summary>
        public static void SaveFile(string sourcePath, string targetPath)
        {
            File.Copy(localPath(sourcePath), localPath(targetPath), true);
        }

        /// <summary>
        /// Records that a file of the web folder was written.
        /// </summary>
        public static void WriteFileLog(string path)
        {
            Trace.WriteLine("Written: " + localPath(path));
        }
    }
}
