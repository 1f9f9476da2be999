/*
 * Opens read-only streams for transfer files kept under a deployment server URI, locating each by
 * its relative path and name.
 */
using System;
using System.IO;
using Ice.Lib.Utilities;

namespace Ice.Lib.Transfer
{
	/// <summary>
	/// "File finder that retrieves files from the deployment server location.")]
	/// </summary>
	public class AutoDeployFileFinder : FileFinderBase
	{
        #region Class variables
        private Uri serverPath;
        #endregion Class variables

        #region Constructors
        public AutoDeployFileFinder(Uri serverPath)
		{
			this.serverPath = serverPath;
		}
		#endregion Constructors

		#region FileFinderBase overrides
		public override Stream FindFile(TransferFileInformation transferInfo)
		{
			if (transferInfo == null)
			{
				throw new ArgumentNullException("transferInfo");
			}

			// Path and name are joined first, e.g. bin and a.dll give bin\a.dll, then handed with
			// the server URI to BuildUri.
			Uri uri = StreamHelperBase.BuildUri(serverPath, Path.Combine(transferInfo.Path, transferInfo.Name));
			return StreamHelperFactory.Create(uri).OpenReadOnlyStream();
		}
		#endregion FileFinderBase overrides
	}
}
