using System;
using System.IO;

namespace Ice.Lib
{
    /// <summary>
    /// Wraps a bunch of common file operations.
    /// </summary>
    public sealed class IOHelper
    {
        private IOHelper()
        {
        }

        /// <summary>
        /// Attempts to delete a file.
        /// </summary>
        /// <param name="fileInfo">The FileSystemInfo representing the file to delete.</param>
        public static void DeleteFile(FileSystemInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            if (fileInfo.Exists)
            {
                // The read-only flag is cleared first because deleting a read-only file fails.
                MakeWritable(fileInfo);
                fileInfo.Delete();
            }
        }

        /// <summary>
        /// Attempts to delete a file.
        /// </summary>
        /// <param name="fileName">Fully qualified path name of file to delete.</param>
        public static void DeleteFile(string fileName)
        {
            DeleteFile(new FileInfo(fileName));
        }

        /// <summary>
        /// Removes read-only attributes of a file before deleting.
        /// </summary>
        /// <param name="fileName">The file to make writable</param>
        public static void MakeWritable(string fileName)
        {
            MakeWritable(new FileInfo(fileName));
        }

        /// <summary>
        /// Removes read-only attributes of a file before deleting.
        /// </summary>
        /// <param name="info">The FileSystemInfo of the file to make writable</param>
        public static void MakeWritable(FileSystemInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            if (info.Exists && (info.Attributes & FileAttributes.ReadOnly) != 0)
            {
                info.Attributes &= ~FileAttributes.ReadOnly;
            }
        }
    }
}
