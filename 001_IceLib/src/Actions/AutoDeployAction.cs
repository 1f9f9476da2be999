/*
 * Deploys the client by the Auto method. For a new install with no customization, the enumerator
 * yields transfer records for the minimal assembly files, the minimal non-assembly files and each
 * local *.sysconfig that can also be opened on the server. With a customization it yields nothing.
 * Server lookups go through the file finder built from ServerPath. Non-assembly and config names
 * are collected in deployedFiles as the enumerator is consumed, and OnComplete rewrites the
 * manifest from that list only if no failure was recorded, so the enumeration must have run to the
 * end before completion for the manifest to list every file.
 */
using System.Collections.Generic;
using System.IO;
using Ice.Lib.Deployment;
using Ice.Lib.Transfer;
using Ice.Lib.Utilities;

namespace Ice.Lib.Actions
{
    public class AutoDeployAction : DeployActionBase
    {
        //This is to prepare for the AutoDeployManifest.
        readonly List<string> deployedFiles = new List<string>();
        readonly System.Uri serverPath;

        public AutoDeployAction(ProgramSettings settings, System.Action<System.Action> invokeOnUIThread, System.Uri serverPath, Customization customization,
            IList<FileInfo> assembliesToOptimize, ProtectedFileDeterminer protectedFileDeterminer) :
            base(settings, invokeOnUIThread, customization, assembliesToOptimize, protectedFileDeterminer, false)
        {
            // ServerPath is required because both CreateFileFinder and the server config lookups
            // build on it.
            if (serverPath == null) { throw new System.ArgumentNullException("serverPath"); }

            this.serverPath = serverPath;
        }

        public System.Uri ServerPath
        {
            get { return this.serverPath; }
        }

        /// <summary>
        /// This is a lazy iterator: no work happens until MoveNext, and deployedFiles grows only as
        /// items are consumed. When Customization is set, the sequence is empty.
        /// </summary>
        public override IEnumerator<TransferFileInformation> CreateFileEnumerator()
        {
            //Only run this for a new client installation to cache the latest version.
            if (this.Customization == null)
            {
                // One timestamp is taken once and shared by every record yielded below; each
                // record also gets -1 and either an empty folder or "config".
                System.DateTime bogusDate = System.DateTime.Now;
                // Assemblies are yielded but not recorded in deployedFiles; OnComplete marks them
                // as Present instead of New.
                foreach(string filename in MinimalInstallFiles.GetAssemblyFileNames())
                {
                    yield return new TransferFileInformation(filename, string.Empty, -1, bogusDate);
                }
                foreach(string filename in MinimalInstallFiles.GetNonAssemblyFileNames())
                {
                    this.deployedFiles.Add(filename);
                    yield return new TransferFileInformation(filename, string.Empty, -1, bogusDate);
                }
                foreach (string filename in this.GetLocalConfigFilesThatAreAlsoOnServer())
                {
                    // The manifest key includes the folder, e.g. config\a.sysconfig, while the
                    // transfer record keeps the bare name and passes "config" as a separate folder
                    // argument.
                    this.deployedFiles.Add(Path.Combine("config", filename));
                    yield return new TransferFileInformation(filename, "config", -1, bogusDate);
                }
            }
        }

        public override FileFinderBase CreateFileFinder()
        {
            return new AutoDeployFileFinder(this.ServerPath);
        }


        /// <summary>
        /// Returns each local config\*.sysconfig name whose counterpart under ServerPath/config
        /// opens for reading; opening is the existence test, and any exception on open skips that
        /// file. For example, local a.sysconfig and b.sysconfig with only a.sysconfig on the server
        /// yields just a.sysconfig.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> GetLocalConfigFilesThatAreAlsoOnServer()
        {
            DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(Program.WorkingPath, "config"));
            foreach(FileInfo fileInfo in dirInfo.GetFiles("*.sysconfig"))
            {
                StreamHelperBase fileStreamHelper = StreamHelperFactory.Create(StreamHelperBase.BuildUri(this.ServerPath, Path.Combine("config", fileInfo.Name)));
                Stream fileStream = null;
                try
                {
                    fileStream = fileStreamHelper.OpenReadOnlyStream();
                }
                catch
                {
                    //This is a local file that exists but not the destination, that's OK, it would be new.
                }
                if(fileStream != null)
                {
                    // The stream is closed before yielding, so no server handle stays open while
                    // the caller works on the name.
                    fileStream.Close();
                    yield return fileInfo.Name;
                }
            }
        }

        /// <summary>
        /// Runs before base.OnComplete so the manifest is written before completion is signalled;
        /// when FailureException is set, the manifest is not touched at all.
        /// </summary>
        protected override void OnComplete(System.EventArgs e)
        {
            if (FailureException == null)
            {
                //Write out the file manifest
                AutoDeployManifest manifest = new AutoDeployManifest(Program.WorkingPath, this.Customization == null ? null : this.Customization.Name);
                // BeginUpdate and EndUpdate bracket Clear and every Set call; EndUpdate is reached
                // only if none of them throws.
                manifest.BeginUpdate();
                manifest.Clear();
                if (this.Customization == null)
                {
                    //Accounts for a new client install where servermindeploy is disabled so not all files are in the file manifest ahead of time.
                    foreach (string filename in MinimalInstallFiles.GetAssemblyFileNames())
                    {
                        manifest.SetAssemblyState(filename, AutoDeployAssemblyState.Present);
                    }
                }
                foreach (string deployedFile in this.deployedFiles)
                {
                    // Every non-assembly and config file captured during enumeration is marked
                    // New.
                    manifest.SetFileState(deployedFile, AutoDeployFileState.New);
                }
                manifest.EndUpdate();
            }

            base.OnComplete(e);
        }
    }
}
