namespace Ice.Lib
{
    using System;
    using System.IO;

    /// <summary>
    ///     A helper class for working with files.
    /// </summary>
    public static class IOHelper
	{
		#region - Static methods -

		/// <summary>
		///     Deletes the given file or folder (<see cref="FileSystemInfo"/>), after making it writable as necessary.
		/// </summary>
		/// <param name="fileInfo"><see cref="FileSystemInfo"/></param>
		public static void DeleteFile(FileSystemInfo fileInfo)
		{
			if( fileInfo == null )
			{
				throw new ArgumentNullException("fileInfo");
			}

			// A file that does not exist is skipped without error, so calling this twice is
			// harmless.
			if( fileInfo.Exists == true )
			{
				// The read-only flag is cleared first because Delete refuses to delete a read-only
				// file.
				MakeWritable(fileInfo);
				fileInfo.Delete();
			}
		}

		/// <summary>
		///     Deletes the given file after making it writable as necessary.
		/// </summary>
		/// <param name="fileName"><see cref="String"/> file name</param>
		public static void DeleteFile(string fileName)
		{
			DeleteFile(new FileInfo(fileName));
		}

		/// <summary>
		///     Makes the specified file writable.
		/// </summary>
		/// <param name="fileName">The file which should be made writable.</param>
		public static void MakeWritable(string fileName)
		{
			MakeWritable(new FileInfo(fileName));
		}

		/// <summary>
		///     Makes the specified file system object writable.
		/// </summary>
		/// <param name="info"><see cref="FileSystemInfo"/></param>
		public static void MakeWritable(FileSystemInfo info)
		{
			if( info == null )
			{
				throw new ArgumentNullException("info");
			}

			// Only the ReadOnly bit is cleared, and all other attributes are kept. Objects that do
			// not exist are ignored.
			if( info.Exists == true && (info.Attributes & FileAttributes.ReadOnly) != 0 )
			{
				info.Attributes = info.Attributes & ~FileAttributes.ReadOnly;
			}
		}

		#endregion
	}
}
