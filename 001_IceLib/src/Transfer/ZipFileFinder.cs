using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using Ice.Lib.Properties;

namespace Ice.Lib.Transfer
{
	/// <summary>
	/// "File finder that retrieves files from a ZIP file.")]
	/// </summary>
	public sealed class ZipFileFinder : FileFinderBase
	{
        #region Constructors
        public ZipFileFinder(string zipFileName)
		{
			_zipFileName = zipFileName;
		}
        #endregion Constructors

        #region Class variables
        // private data
        private readonly string _zipFileName;
        private FileStream _baseInputSteam;
		private ZipArchive _zipArchive;
        #endregion Class variables

        #region FileFinderBase overrides
        public override void CloseFile(Stream stream)
		{
			// We don't want to close the stream, because the ZipArchiveEntry Open method returns just
			// a buffered decompression stream that does not hold on to any resources.
			return;
		}

		/// <summary>
		/// "Find file and  return a stream to its contents.")]
		/// </summary>
		/// <returns></returns>
		public override Stream FindFile(TransferFileInformation transferInfo)
		{
			// The archive stays open across calls so that later lookups reuse it until Dispose.
			if (_baseInputSteam == null)
				_baseInputSteam = new FileStream(_zipFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

			if (_zipArchive == null)
				_zipArchive = new ZipArchive(_baseInputSteam, ZipArchiveMode.Read);

			// Zip entry names use forward slashes, so "bin\a.dll" is looked up as "bin/a.dll".
			string path = Path.Combine(transferInfo.Path, transferInfo.Name).Replace('\\', '/');

			ZipArchiveEntry entry = _zipArchive.GetEntry(path);
			// A missing entry or one that does not match throws FileChanged, the same as
			// XCopyFileFinder.
			if (entry != null && IsSame(transferInfo, entry))
			{
				return entry.Open();
			}

			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.FileChanged, Path.Combine(transferInfo.Path, transferInfo.Name)));
		}

		public static bool IsSame(TransferFileInformation transferInfo, ZipArchiveEntry entry)
		{
			if (transferInfo == null)
				throw new ArgumentNullException(nameof(transferInfo));
			if (entry == null)
				throw new ArgumentNullException(nameof(entry));

			// The time must match exactly here, with no 3 second tolerance. Path and name must
			// also equal what ZipFileEnumerator produced for the entry.
			return entry.Length == transferInfo.Length &&
				   entry.LastWriteTime.ToUniversalTime() == transferInfo.LastWriteUtc &&
				   Path.GetDirectoryName(entry.FullName) == transferInfo.Path &&
				   Path.GetFileName(entry.Name) == transferInfo.Name;
		}

		/// <summary>
		/// "Dispose resources.")]
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (_baseInputSteam != null)
				{
					_baseInputSteam.Close();
					_baseInputSteam = null;
				}

				if (_zipArchive != null)
				{
					_zipArchive.Dispose();
					_zipArchive = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion FileFinderBase overrides
	}
}
