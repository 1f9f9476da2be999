/*
 * Describes one file to transfer by name, relative path, byte length and last write time, and
 * checks a file on disk against that record. LocalFileName maps the relative path into the
 * program's working path and rejects any result that resolves outside it. IsSame counts a file as
 * matching when it exists, has the same length and its write time differs by under three seconds.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Ice.Lib.Transfer
{
    /// <summary>
    /// The debugger shows the joined path and name from FileName.
    /// </summary>
    [DebuggerDisplay("RelativePath = {FileName}")]
    public sealed class TransferFileInformation
	{
        #region Constructors
        /// <summary>
        /// "Initialize` a TransferFileInformation from all known properties.")]
        /// </summary>
        /// <param name="name"></param>
        /// <param name="path"></param>
        /// <param name="length"></param>
        /// <param name="lastWriteUtc"></param>
        public TransferFileInformation(string name, string path, int length, DateTime lastWriteUtc)
		{
			// Name and path must not be null because FileName and LocalFileName combine both;
			// length and time are not checked.
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			Name = name;
			Path = path;
			Length = length;
			LastWriteUtc = lastWriteUtc;
		}
        #endregion Constructors

        #region Class variables
        // private data
        private static readonly TimeSpan _fileTimeDelta = new TimeSpan(0, 0, 0, 3, 0);
        #endregion Class variables
        #region Properties
        /// <summary>
        /// "File path.")]
        /// </summary>
        public string FileName
        {
            // Path bin and name a.dll give bin\a.dll; an empty path yields just the name.
            get { return System.IO.Path.Combine(Path, Name); }
        }

        /// <summary>
        /// "Last file attribute.")]
        /// </summary>
        public DateTime LastWriteUtc
        {
            get;
        }

        /// <summary>
        /// "File length in bytes.")]
        /// </summary>
        public int Length
        {
            get;
        }

        /// <summary>
        /// "Local file path.")]
        /// </summary>
        public string LocalFileName
        {
            get
            {
                string localFileName = System.IO.Path.Combine(Program.WorkingPath, FileName);
                // An empty working path resolves against the current directory; the trailing
                // separator keeps a sibling such as C:\work2 from passing the prefix test for
                // C:\work.
                string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(Program.WorkingPath) ? "." : Program.WorkingPath);
                if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    basePath += System.IO.Path.DirectorySeparatorChar;
                }
                string fullName = System.IO.Path.GetFullPath(localFileName);
                // A relative path like ..\x.dll resolves above the base and is rejected; the
                // comparison ignores case.
                if (!fullName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("The file " + FileName + " lies outside the working path.");
                }
                // The combined path is returned as built, not the normalized fullName.
                return localFileName;
            }
        }

        /// <summary>
        /// "File name.")]
        /// </summary>
        public string Name
        {
            get;
        }

        /// <summary>
        /// "File path.")]
        /// </summary>
        public string Path
        {
            get;
        }
        #endregion Properties
        #region Public methods
        /// <summary>
        /// "Returns whether given file should match the transfer information.")]
        /// </summary>
        public bool IsSame(string fileName)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			return fileInfo.Exists && fileInfo.Length == Length && TimeApproximateSame(LastWriteUtc, fileInfo.LastWriteTimeUtc);
		}
        #endregion Public methods
        #region Private methods
        /// <summary>
        /// "Compares two file attributes.")]
        /// </summary>
        private static bool TimeApproximateSame(DateTime date1, DateTime date2)
		{
			// Duration makes the order of the two times irrelevant; the test is strict, so a gap
			// of exactly 3 seconds fails while 2.9 seconds passes.
			return (date1 - date2).Duration() < _fileTimeDelta;
		}
        #endregion Private methods
    }
}
