using System.Collections.Generic;
using System.IO;
using Ice.Lib.Transfer;
using Ice.Lib.Utilities;

namespace Ice.Lib.Actions
{
    /// <summary>
    /// Deploys by extracting the files of a zip package into the client folder. A package that is
    /// not on a file share is first downloaded into a temporary file, which is deleted at the end.
    /// </summary>
    public class ZipDeployAction : DeployActionBase
    {
        readonly System.Uri zipLocation;
        string zipFileName;
        bool zipFileIsTemporary;

        public ZipDeployAction(ProgramSettings settings, System.Action<System.Action> invokeOnUIThread, System.Uri zipLocation, Customization customization,
            IList<FileInfo> assembliesToOptimize, ProtectedFileDeterminer protectedFileDeterminer, bool writeManifest) :
            base(settings, invokeOnUIThread, customization, assembliesToOptimize, protectedFileDeterminer, writeManifest)
        {
            if (zipLocation == null) { throw new System.ArgumentNullException("zipLocation"); }

            this.zipLocation = zipLocation;
        }

        string ZipFileName
        {
            get
            {
                if (this.zipFileName == null)
                {
                    if (this.zipLocation.IsFile)
                    {
                        this.zipFileName = this.zipLocation.LocalPath;
                    }
                    else
                    {
                        string tempFileName = Path.GetTempFileName();
                        this.zipFileIsTemporary = true;
                        this.zipFileName = tempFileName;
                        StreamHelperFactory.Create(this.zipLocation).CopyFile(tempFileName);
                    }
                }

                return this.zipFileName;
            }
        }

        public override IEnumerator<TransferFileInformation> CreateFileEnumerator()
        {
            return new ZipFileEnumerator(this.ZipFileName);
        }

        public override FileFinderBase CreateFileFinder()
        {
            return new ZipFileFinder(this.ZipFileName);
        }

        protected override void OnComplete(System.EventArgs e)
        {
            base.OnComplete(e);

            // The finder has closed the package by now.
            if (this.zipFileIsTemporary)
            {
                File.Delete(this.zipFileName);
            }
        }
    }
}
