/*
 * Base for the per-file strategies used by the deploy action. It holds the entry, its source
 * stream and a callback that adds the transfer to the post-deploy queue. Subclasses set ToStream
 * in PreProcess. After the copy they run PostProcess, or CancelProcessing when the copy was
 * cancelled, and they may do more work later in PostDeployProcess.
 */
using System;
using System.IO;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    public abstract class FileTransferBase
    {
        protected FileTransferBase(
            TransferFileInformation transferInfo, Stream fromStream, Action<FileTransferBase> registerPostDeployAction)
        {
            this.TransferInfo = transferInfo;
            this.FromStream = fromStream;
            this.RegisterPostDeployAction = registerPostDeployAction;
        }

        public Stream FromStream { get; }

        /// <summary>
        /// Calling it adds this transfer to the deploy action's queue, so PostDeployProcess runs
        /// after every file has been copied.
        /// </summary>
        public Action<FileTransferBase> RegisterPostDeployAction { get; }

        public Stream ToStream { get; protected set; }

        public TransferFileInformation TransferInfo { get; }

        /// <summary>
        /// Null means the deploy action shows the byte-copy progress text instead.
        /// </summary>
        public virtual string GetProgressMessage()
        {
            return null;
        }

        public virtual void PostDeployProcess()
        {
        }

        public abstract void CancelProcessing();

        public abstract void PreProcess();

        public abstract void PostProcess();
    }
}
