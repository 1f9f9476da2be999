/*
 * Opens a file from a server folder for reading, but only after confirming that the file there
 * still has the length and write time recorded in the transfer information; otherwise it throws an
 * error naming the relative file.
 */
using Ice.Lib.Properties;
using System;
using System.Globalization;
using System.IO;

namespace Ice.Lib.Transfer
{
	/// <summary>
	/// "File finder for XCopy files.")]
	/// </summary>
	public sealed class XCopyFileFinder : FileFinderBase
	{
        #region Constructors
        /// <summary>
        /// "XCopyFileFinder constructor.")]
        /// </summary>
        /// <param name="serverPath"></param>
        public XCopyFileFinder(string serverPath)
		{
			_serverPath = serverPath;
		}
        #endregion Constructors

        #region Class variables
        // private data
        private string _serverPath;
        #endregion Class variables
        #region FileFinderBase overrides
        /// <summary>
        /// "Find file and return contents.")]
        /// </summary>
        /// <returns></returns>
        public override Stream FindFile(TransferFileInformation transferInfo)
		{
			if (transferInfo == null)
			{
				throw new ArgumentNullException("transferInfo");
			}

			// Server folder, relative path and name are joined in that order, e.g. S, bin and
			// a.dll give S\bin\a.dll.
			string path = Path.Combine(Path.Combine(_serverPath, transferInfo.Path), transferInfo.Name);
			if (transferInfo.IsSame(path))
			{
				// FileShare.Read lets other readers open the file while this stream holds it.
				return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}

			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.FileChanged, Path.Combine(transferInfo.Path, transferInfo.Name)));
		}
        #endregion FileFinderBase overrides
    }
}
