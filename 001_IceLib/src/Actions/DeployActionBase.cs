/*
 * Deploys a set of files one at a time and tracks progress as it goes. First it builds a queue of
 * transfer entries from the subclass's enumerator. Protected files are dropped and, when date
 * comparison is on, so are files that match the local copy. ProcessQueue then dequeues one entry,
 * and ProcessFile runs it as an inner FileTransferAction whose completion callback,
 * AfterProcessFile, finishes that file and calls ProcessQueue again. When the queue is empty, the
 * transfers that registered for post-deploy work are run, and OnComplete releases the file finder
 * and ends the manifest update. Every failure path stores FailureException and calls OnComplete.
 */
extern alias ServiceModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Ice.Lib.Deployment;
using Ice.Lib.Properties;
using Ice.Lib.Transfer;
using FileNameBasedAssemblyRetriever = ServiceModel::Ice.Lib.Deployment.FileNameBasedAssemblyRetriever;

namespace Ice.Lib.Actions
{
    public abstract class DeployActionBase : ActionBase
    {
        /// <summary>
        /// Shared with each file transfer, which adds the local files that need optimizing after
        /// they are written.
        /// </summary>
        private readonly IList<FileInfo> assembliesToOptimize;

        /// <summary>
        /// Handed to each file transfer so it can show its locked-file dialog on the UI thread.
        /// </summary>
        private readonly Action<Action> invokeOnUIThread;

        /// <summary>
        /// Null unless writeManifest was true; BeginUpdate runs in the constructor and EndUpdate in
        /// OnComplete.
        /// </summary>
        private readonly AutoDeployManifest manifest;

        private readonly ProtectedFileDeterminer protectedFileDeterminer;

        /// <summary>
        /// File transfers add themselves through Enqueue during PostProcess; the queue is walked
        /// once after every file has been copied.
        /// </summary>
        private readonly Queue<FileTransferBase> postDeployActions = new Queue<FileTransferBase>();

        /// <summary>
        /// Starts at BuildingUpdateQueue, the enum's default value, and selects what Progress
        /// reports.
        /// </summary>
        private ProcessingState procesingState;

        /// <summary>
        /// The transfer in flight; AfterProcessFile clears it, and OnComplete closes its source
        /// stream if a failure leaves it set.
        /// </summary>
        private FileTransferBase currentFileTransfer;

        private FileFinderBase fileFinder;

        /// <summary>
        /// Grows only when a file finishes, so progress moves in steps of whole files.
        /// </summary>
        private int totalDownloaded = 0;

        /// <summary>
        /// Sum of queued file lengths, or -1 once any queued length is unknown.
        /// </summary>
        private int totalDownloadSize = 0;

        private Queue<TransferFileInformation> updateQueue;

        protected DeployActionBase(ProgramSettings settings, Action<Action> invokeOnUIThread, Customization customization, IList<FileInfo> assembliesToOptimize, ProtectedFileDeterminer protectedFileDeterminer, bool writeManifest)
        {
            this.Settings = settings;
            this.invokeOnUIThread = invokeOnUIThread;
            this.Customization = customization;
            this.assembliesToOptimize = assembliesToOptimize;
            this.protectedFileDeterminer = protectedFileDeterminer;

            if (writeManifest)
            {
                this.manifest = new AutoDeployManifest(Program.WorkingPath, customization.Name);
                // Opened before any file is copied; OnComplete closes it on both success and
                // failure.
                this.manifest.BeginUpdate();
            }
        }

        enum ProcessingState
        {
            BuildingUpdateQueue,
            ProcessingQueue,
            ProcessingPostDeploymentActions,
            Done
        }

        public Customization Customization { get; }

        public override ProgressInformation Progress
        {
            get
            {
                switch (this.procesingState)
                {
                    case ProcessingState.BuildingUpdateQueue:
                        return new ProgressInformation(
                            Resources.BuildingUpdateList, 0, 100);
                    case ProcessingState.ProcessingQueue:
                        // The text comes from the current transfer (for example while an assembly
                        // is being unoptimized) or else from the running FileTransferAction; the
                        // counts are bytes of completed files against the total, which may be -1.
                        string progressMessage = this.BuildProgressMessageIfAny();
                        if (progressMessage != null)
                        {
                            return new ProgressInformation(
                                progressMessage, this.totalDownloaded, this.totalDownloadSize);
                        }

                        return base.Progress;
                    default:
                        return base.Progress;
                }
            }
        }

        public ProgramSettings Settings { get; }

        /// <summary>
        /// The enumerator is disposed as soon as the update queue has been built.
        /// </summary>
        public abstract IEnumerator<TransferFileInformation> CreateFileEnumerator();

        /// <summary>
        /// Builds the appropriate FileFinder for this deployment.
        /// </summary>
        public abstract FileFinderBase CreateFileFinder();

        /// <summary>
        /// Wraps the failure with a message that names the customization, or with the application
        /// message when there is no customization.
        /// </summary>
        protected Exception BuildReadableException(Exception ex)
        {
            if (this.Customization != null)
            {
                return BuildCustomDeployException(ex, this.Customization.Name);
            }
            else
            {
                return BuildApplicationDeployException(ex);
            }
        }

        /// <summary>
        /// The queue must be built before the file finder is created; if a failure is already
        /// recorded, both the queue build and the processing are skipped.
        /// </summary>
        protected virtual void Initialize()
        {
            try
            {
                this.BuildUpdateQueue();
                this.procesingState = ProcessingState.ProcessingQueue;

                if (this.FailureException == null)
                {
                    this.fileFinder = this.CreateFileFinder();
                    this.ProcessQueue();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the queue or starting the first file get the readable
                // wrapper; later failures are stored as they are.
                this.FailureException = this.BuildReadableException(ex);
                this.OnComplete(EventArgs.Empty);
            }
        }

        protected override void InnerRun()
        {
            this.Initialize();
        }

        /// <summary>
        /// Runs on success and on every failure path, so the finder and manifest are released
        /// however the deploy ends.
        /// </summary>
        protected override void OnComplete(EventArgs e)
        {
            if (this.fileFinder != null)
            {
                if (this.currentFileTransfer != null)
                {
                    // Covers a failure in the middle of a file, where AfterProcessFile never
                    // closed the source stream.
                    this.fileFinder.CloseFile(this.currentFileTransfer.FromStream);
                }

                this.fileFinder.Dispose();
                this.fileFinder = null;
            }

            this.manifest?.EndUpdate();

            base.OnComplete(e);
        }

        /// <summary>
        /// Continuation of each inner FileTransferAction; it always closes the source and adds the
        /// bytes to the total, then either cancels or post-processes the transfer before chaining
        /// to the next file.
        /// </summary>
        private void AfterProcessFile(object sender, EventArgs e)
        {
            try
            {
                this.fileFinder.CloseFile(this.currentFileTransfer.FromStream);

                FileTransferAction action = this.CurrentAction as FileTransferAction;
                if (action != null)
                {
                    this.totalDownloaded += action.BytesDownloaded;
                }

                CancelEventArgs ce = e as CancelEventArgs;
                // A cancelled transfer is undone by CancelProcessing and is not recorded in the
                // manifest.
                if (ce != null && ce.Cancel)
                {
                    this.currentFileTransfer.CancelProcessing();
                }
                else
                {
                    this.currentFileTransfer.PostProcess();
                    if (this.manifest != null)
                    {
                        // Only files accepted by the auto-deploy retriever's filter are recorded.
                        AddDeployedFileToManifest(this.manifest, this.currentFileTransfer.TransferInfo.FileName, (fileName) => AutoDeployAssemblyRetriever.ShouldDeployFile(fileName));
                    }
                }

                // Cleared before the next file starts, so OnComplete does not close this source
                // stream a second time.
                this.currentFileTransfer = null;
                this.ProcessQueue();
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
                this.OnComplete(EventArgs.Empty);
            }
        }

        /// <summary>
        /// A file is recorded as an updated assembly when its extension marks it as one, and
        /// otherwise as an updated file; files the predicate rejects are not recorded.
        /// </summary>
        internal static void AddDeployedFileToManifest(AutoDeployManifest manifest, string fileName, Func<string, bool> shouldDeploy)
        {
            if (shouldDeploy(fileName))
            {
                if (FileNameBasedAssemblyRetriever.HasAssemblyExtension(fileName))
                {
                    manifest.SetAssemblyState(fileName, AutoDeployAssemblyState.Updated);
                }
                else
                {
                    manifest.SetFileState(fileName, AutoDeployFileState.Updated);
                }
            }
        }

        private void BuildUpdateQueue()
        {
            if (this.FailureException == null)
            {
                using (IEnumerator<TransferFileInformation> fileEnumerator = this.CreateFileEnumerator())
                {
                    this.BuildUpdateQueue(fileEnumerator);
                }
            }
        }

        /// <summary>
        /// Keeps the enumerator's order. Example: with lengths 100, 50, -1 and 30, the total goes
        /// 100, 150, -1 and then stays -1, because later lengths are added only while the total is
        /// not negative.
        /// </summary>
        private void BuildUpdateQueue(IEnumerator<TransferFileInformation> fileEnumerator)
        {
            this.updateQueue = new Queue<TransferFileInformation>();
            while (fileEnumerator.MoveNext())
            {
                TransferFileInformation transferInfo = fileEnumerator.Current;

                // Entries with a non-blank path always pass this check; only top-level names are
                // tested against the protected list.
                if (this.protectedFileDeterminer.ShouldDeployFile(transferInfo.Path, transferInfo.Name))
                {
                    // With date comparison off, every file that passes the protection check is
                    // downloaded.
                    if (!Program.ServerConfiguration.DoDateComparison || !transferInfo.IsSame(transferInfo.LocalFileName))
                    {
                        this.updateQueue.Enqueue(transferInfo);

                        if (transferInfo.Length == -1)
                        {
                            // Can't calculate the total download size correctly if any file length cannot be determined.
                            this.totalDownloadSize = -1;
                        }
                        else if (this.totalDownloadSize >= 0)
                        {
                            this.totalDownloadSize += transferInfo.Length;
                        }
                    }
                }
            }
        }

        private static Exception BuildApplicationDeployException(Exception ex)
        {
            return new Exception(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.ApplicationDeployFailed,
                    ex.Message),
                ex);
        }

        private static Exception BuildCustomDeployException(Exception ex, string customizationName)
        {
            return new Exception(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.CustomizationDeployFailed,
                    customizationName,
                    ex.Message),
                ex);
        }

        /// <summary>
        /// Returns null when no transfer message and no running FileTransferAction exist, and
        /// Progress then falls back to the base class.
        /// </summary>
        private string BuildProgressMessageIfAny()
        {
            string progressMessage = this.currentFileTransfer?.GetProgressMessage();
            if (progressMessage == null)
            {
                if (!(this.CurrentAction is FileTransferAction fileTransferAction))
                {
                    return null;
                }
                progressMessage = fileTransferAction.Progress.Text;
            }

            return progressMessage;
        }

        /// <summary>
        /// Starts at most one file per call; the next call comes from AfterProcessFile, so files
        /// run strictly one after another.
        /// </summary>
        private void ProcessQueue()
        {
            try
            {
                if (this.updateQueue.Count > 0)
                {
                    this.ProcessFile(this.updateQueue.Dequeue());
                }
                else
                {
                    this.ProcessPostDeploymentActions();
                }
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
                this.OnComplete(EventArgs.Empty);
            }
        }

        /// <summary>
        /// PreProcess must run before the FileTransferAction is built, because it is what opens
        /// ToStream. The target directory is created first so that opening the file does not fail.
        /// </summary>
        private void ProcessFile(TransferFileInformation transferInfo)
        {
            Stream fromFile = this.fileFinder.FindFile(transferInfo);
            Directory.CreateDirectory(Path.GetDirectoryName(transferInfo.LocalFileName));
            this.currentFileTransfer =
                FileTransferFactory.Create(this.invokeOnUIThread, transferInfo, fromFile, this.assembliesToOptimize, this.postDeployActions.Enqueue);
            this.currentFileTransfer.PreProcess();

            FileTransferAction action = new FileTransferAction(
                this.Settings.Buffers,
                transferInfo.FileName,
                transferInfo.Length,
                this.currentFileTransfer.FromStream,
                this.currentFileTransfer.ToStream);

            // AfterProcessFile continues the chain when this inner action completes.
            this.RunInnerAction(action, this.AfterProcessFile);
        }

        /// <summary>
        /// Post-deploy work runs in registration order, after every file has been copied; an
        /// exception stops the loop and ends the action.
        /// </summary>
        private void ProcessPostDeploymentActions()
        {
            this.procesingState = ProcessingState.ProcessingPostDeploymentActions;
            try
            {
                foreach (FileTransferBase action in this.postDeployActions)
                {
                    // Made current so that OnComplete handles this transfer's source stream.
                    this.currentFileTransfer = action;
                    action.PostDeployProcess();
                }

                this.procesingState = ProcessingState.Done;

                this.OnComplete(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
                this.OnComplete(EventArgs.Empty);
            }
        }
    }
}
