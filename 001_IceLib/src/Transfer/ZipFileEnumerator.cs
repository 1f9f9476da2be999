using Ice.Lib.Properties;
using System;
using System.IO;
using System.IO.Compression;

namespace Ice.Lib.Transfer
{
	/// <summary>
	/// "Enumerator for files compressed in a zip file.")]
	/// </summary>
	public sealed class ZipFileEnumerator : FileEnumeratorBase
	{
        #region Constructors
        public ZipFileEnumerator(string zipFileName)
		{
			_zipFileName = zipFileName;
		}
        #endregion Constructors

        #region Class variables
        // private data
        private TransferFileInformation _current;
        private readonly string _zipFileName;
        private FileStream _baseInputSteam;
		private ZipArchive _zipArchive;
        private int _currentEntryIndex;
        #endregion Class variables

        #region Public properties
        /// <summary>
        /// "Current file information.")]
        /// </summary>
        public override TransferFileInformation Current
        {
            get
            {
                if (_current == null)
                    throw new InvalidOperationException(Resources.MoveNextMustBeCalled);
                return _current;
            }
        }
        #endregion Public properties
        #region FileEnumeratorBase overrides
        /// <summary>
        /// "Return next zip entry.")]
        /// </summary>
        /// <returns></returns>
        public override bool MoveNext()
		{
			// The file and archive are opened lazily on the first call and stay open until Reset
			// or Dispose.
			if (_baseInputSteam == null)
				_baseInputSteam = new FileStream(_zipFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

			if (_zipArchive == null)
				_zipArchive = new ZipArchive(_baseInputSteam, ZipArchiveMode.Read);

			// Loop until we find an entry that has an extension.
			// We get null entries at the end of the archive, so finding the extension here is ok because we will dispose.
			ZipArchiveEntry entry;
			do
			{
				// Running past the last entry returns false without releasing the archive.
				if (_currentEntryIndex >= _zipArchive.Entries.Count)
				{
					return false;
				}

				entry = _zipArchive.Entries[_currentEntryIndex];
				_currentEntryIndex++;
				if (entry == null)
				{
					// A null entry releases the file and archive and ends the enumeration.
					Dispose();
					return false;
				}
			} while (string.IsNullOrEmpty(Path.GetExtension(entry.FullName)));

			// The directory part comes from FullName, so entries at the archive root get an empty
			// path.
			_current = new TransferFileInformation(Path.GetFileName(entry.Name), Path.GetDirectoryName(entry.FullName), (int) entry.Length, entry.LastWriteTime.UtcDateTime.ToUniversalTime());
			return true;
		}

		/// <summary>
		/// "Reset finder.")]
		/// </summary>
		public override void Reset()
		{
			// The archive is closed here and reopened by the next MoveNext, which starts again
			// from entry 0.
			Dispose();
			_currentEntryIndex = 0;
		}

		/// <summary>
		/// "Dispose finder resources.")]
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

				_current = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion FileEnumeratorBase overrides
	}
}
