/*
 * Deploys from a server folder. The base class drives the run and asks this class for a file
 * enumerator and a file finder, and both are built over the same server path.
 */
using System.Collections.Generic;
using System.IO;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    /// <summary>
    /// Deploys by copying the files of a server folder, with its subfolders, into the client folder.
    /// </summary>
    public class XCopyDeployAction : DeployActionBase
    {
        readonly string serverPath;

        public XCopyDeployAction(ProgramSettings settings, System.Action<System.Action> invokeOnUIThread, string serverPath, Customization customization,
            IList<FileInfo> assembliesToOptimize, ProtectedFileDeterminer protectedFileDeterminer, bool writeManifest) :
            base(settings, invokeOnUIThread, customization, assembliesToOptimize, protectedFileDeterminer, writeManifest)
        {
            // Both factory methods rely on the path, so null is rejected here.
            if (serverPath == null) { throw new System.ArgumentNullException("serverPath"); }

            this.serverPath = serverPath;
        }

        public string ServerPath
        {
            get { return this.serverPath; }
        }

        public override IEnumerator<TransferFileInformation> CreateFileEnumerator()
        {
            // Each call gives a new enumerator that starts over at the folder's top.
            return new XCopyFileEnumerator(new DirectoryInfo(this.ServerPath));
        }

        public override FileFinderBase CreateFileFinder()
        {
            return new XCopyFileFinder(this.ServerPath);
        }
    }
}
