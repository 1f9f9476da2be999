/*
 * Writes a minimal-install file to a new temporary file beside its target and leaves the target
 * alone until every file has been deployed. In the post-deploy step it deletes the target, asking
 * the user to retry while that fails, then moves the temporary file into place, stamps the
 * server's time on it and queues it for optimizing when needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    public class MinimalInstallFileTransfer : NormalFileTransfer
    {
        /// <summary>
        /// Set by OpenOrCreateToStream and read back by PostDeployProcess.
        /// </summary>
        private string temporaryFileName;

        public MinimalInstallFileTransfer(Action<Action> invokeOnUIThread, TransferFileInformation transferInfo, Stream fromStream, IList<FileInfo> assembliesToOptimize, Action<FileTransferBase> registerPostDeployAction)
            : base(invokeOnUIThread, transferInfo, fromStream, assembliesToOptimize, registerPostDeployAction)
        {
        }

        public override void PostProcess()
        {
            // No truncation is needed because the temporary file was created new.
            this.ToStream.Dispose();
            this.ToStream = null;
            // Registers for the second stage; the target stays untouched until PostDeployProcess
            // runs.
            this.RegisterPostDeployAction(this);
        }

        public override void PostDeployProcess()
        {
            // Delete is retried through the Retry/Cancel dialog; Cancel rethrows and stops the
            // post-deploy step.
            this.TryUntilSuccessOrUserCancels(() => File.Delete(this.TransferInfo.LocalFileName));

            File.Move(this.temporaryFileName, this.TransferInfo.LocalFileName);

            // Sets the timestamp so it doesn't download on each start:
            File.SetLastWriteTimeUtc(this.TransferInfo.LocalFileName, this.TransferInfo.LastWriteUtc);

            this.QueueAssemblyToOptimizeIfNecessary();
        }

        protected override void OpenOrCreateToStream()
        {
            // The "N" format gives 32 hex digits without hyphens, and the file sits in the
            // target's own directory.
            this.temporaryFileName = Path.Combine(Path.GetDirectoryName(this.TransferInfo.LocalFileName), Guid.NewGuid().ToString("N") + ".tmp");
            // CreateNew throws if the name already exists, instead of writing into an existing
            // file.
            this.ToStream = new FileStream(this.temporaryFileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
        }
    }
}
