/*
 * Holds a comma-separated list of wildcard patterns and answers whether a file name matches one of
 * them, counting only .exe and .dll files.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;

namespace Ice.Lib
{
	/// <summary>
	/// Comma separated list of wildcard file name patterns.
	/// </summary>
	public class WildcardFileCollection
	{
        #region Constructors
        public WildcardFileCollection(string fileList)
		{
			if ((fileList != null) && (fileList.Trim().Length > 0))
			{
				// Entries are trimmed, so "a*.dll, b.exe" gives a*.dll and b.exe; a null or blank
				// list leaves fileList null, and then no name matches.
				this.fileList = fileList.Split(new char[] {','});
				for (int i = 0; i < this.fileList.Length; ++i)
				{
					this.fileList[i] = this.fileList[i].Trim();
				}
			}
		}
        #endregion Constructors

        #region Class variables
        // private data
        private readonly string[] fileList;
        #endregion Class variables

        #region Public methods
        public bool IsFileInList(string fileName)
		{
			if (fileList != null)
			{
				string extension = Path.GetExtension(fileName);
				if (string.Equals(extension, ".exe", StringComparison.OrdinalIgnoreCase) == false &&
					string.Equals(extension, ".dll", StringComparison.OrdinalIgnoreCase) == false)
				{
					return false;
				}

				foreach (string fileName2 in fileList)
				{
					// StrLikeText applies Like-style matching with text comparison, so a*.dll
					// matches ABC.DLL.
					if (StringType.StrLikeText(fileName, fileName2))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
        #endregion Public methods
    }
}
