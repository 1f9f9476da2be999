using Ice.Lib.Properties;
using System;
using System.Collections;
using System.IO;

namespace Ice.Lib.Transfer
{
	/// <summary>
	/// "Enumerator for files in a specific directory.")]
	/// </summary>
	public sealed class XCopyFileEnumerator : FileEnumeratorBase
	{
        #region Constructors
        /// <summary>
        /// "XCopyFileEnumerator constructor.")]
        /// </summary>
        /// <param name="directory"></param>
        public XCopyFileEnumerator(DirectoryInfo directory)
		{
			_directory = directory;
		}
        #endregion Constructors

        #region Class variables
        // private data
        private DirectoryInfo _currentDirectory;
        private string _currentPath;
		private Queue _directories;
		private readonly DirectoryInfo _directory;
		private FileInfo[] _files;
		private int _fileIndex;
        #endregion Class variables
        #region Public properties
        /// <summary>
        /// "Current file information.")]
        /// </summary>
        public override TransferFileInformation Current
        {
            get
			{
				if (_files == null)
					throw new InvalidOperationException(Resources.MoveNextMustBeCalled);
				FileInfo fileInfo = _files[_fileIndex];
				// The length is cast to int. The path is relative to the root directory, and files
				// in the root get "".
				return new TransferFileInformation(fileInfo.Name, _currentPath, (int) fileInfo.Length, fileInfo.LastWriteTimeUtc);
			}
        }

        /// <summary>
        /// "Current directory.")]
        /// </summary>
        public DirectoryInfo Directory => _directory;
        #endregion Public properties
        #region FileEnumeratorBase overrides
        /// <summary>
        /// "Return the next file.")]
        /// </summary>
        /// <returns></returns>
        public override bool MoveNext()
		{
			// Finish the files of the current directory before taking the next one from the queue.
			if (_files != null)
			{
				++_fileIndex;
				if (_fileIndex < _files.Length)
				{
					return true;
				}
			}

			// Create and fill directories queue
			if (_directories == null)
			{
				_directories = new Queue();
				// The walk is breadth-first: the root first, then subdirectories in the order they
				// were queued.
				_directories.Enqueue(_directory);
			}

			// Find first directory with files ready for enumeration
			do
			{
				// Overall queue empty?
				if (_directories.Count == 0)
				{
					// Great, no more files to look at!
					return false;
				}

				// Get next directory from queue
				_currentDirectory = (DirectoryInfo) _directories.Dequeue();

				// Add all sub-directories to directories queue
				foreach (DirectoryInfo subDir in _currentDirectory.GetDirectories())
				{
					_directories.Enqueue(subDir);
				}

				// Get files for directory
				_files = _currentDirectory.GetFiles();
				_fileIndex = 0;

				// Enumerate files for this directory -- if directory is empty then keep searching
			} while (_files.Length == 0);

			// The path is computed once per directory and shared by all of its files.
			_currentPath = BuildCurrentPath();
			return true;
		}

		/// <summary>
		/// "Reset file enumerator.")]
		/// </summary>
		public override void Reset()
		{
			// Clearing both fields makes the next MoveNext restart from the root.
			_files = null;
			_directories = null;
		}

		/// <summary>
		/// "Dispose enumerator resources.")]
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				_directories = null;
				_files = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion FileEnumeratorBase overrides

		#region Private methods
		private string BuildCurrentPath()
		{
			string subPath = "";
			// Walks up through the parents until it reaches the root. For example, root C:\S and
			// current C:\S\a\b give "a\b".
			string rootName = _directory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			for (DirectoryInfo currDirInfo = _currentDirectory; !string.Equals(currDirInfo.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), rootName, StringComparison.OrdinalIgnoreCase); currDirInfo = currDirInfo.Parent)
			{
				subPath = Path.Combine(currDirInfo.Name, subPath);
			}
			return subPath;
		}
        #endregion Private methods
    }
}
