/*
 * Writes a downloaded file straight over its local copy. PreProcess first removes the existing
 * file from the optimizer when the optimizer rules select it, then opens the target for writing.
 * If opening fails, the user is asked on the UI thread to unlock the file and retry. PostProcess
 * truncates the file to the bytes written, closes it, sets its timestamp to the server's value and
 * queues it for optimizing. CancelProcessing closes and deletes the partial file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Ice.Lib.Properties;
using Ice.Lib.Transfer;
using Ice.Lib.Utilities;

namespace Ice.Lib.Actions
{
    public class NormalFileTransfer : FileTransferBase
    {
        private readonly Action<Action> invokeOnUIThread;

        private readonly IList<FileInfo> assembliesToOptimize;

        /// <summary>
        /// Set by the dialog on the UI thread and read on the calling thread after invokeOnUIThread
        /// returns.
        /// </summary>
        private bool userCanceledAfterFileLock = false;

        /// <summary>
        /// True only while RemoveAssembly runs, which is when GetProgressMessage returns text.
        /// </summary>
        private bool unoptimizingAssembly = false;

        public NormalFileTransfer(Action<Action> invokeOnUIThread, TransferFileInformation transferInfo, Stream fromStream, IList<FileInfo> assembliesToOptimize, Action<FileTransferBase> registerPostDeployAction)
            : base(transferInfo, fromStream, registerPostDeployAction)
        {
            this.invokeOnUIThread = invokeOnUIThread;
            this.assembliesToOptimize = assembliesToOptimize;
        }

        /// <summary>
        /// True when the optimizer would either NGen or GAC this entry.
        /// </summary>
        private bool NeedsOptimization
        {
            get
            {
                return Program.Optimizer.ShouldNGenFile(this.TransferInfo) || Program.Optimizer.ShouldGacFile(this.TransferInfo);
            }
        }

        public override void CancelProcessing()
        {
            this.ToStream.Dispose();
            IOHelper.DeleteFile(this.TransferInfo.LocalFileName);
        }

        public override string GetProgressMessage()
        {
            if (!this.unoptimizingAssembly)
            {
                return null;
            }

            return this.BuildProgressString();
        }

        public override void PreProcess()
        {
            this.UnoptimizeAssemblyIfNecessary();
            this.OpenOrCreateToStream();
        }

        public override void PostProcess()
        {
            // OpenOrCreate keeps the old contents, so this cuts off the leftover tail. Example: an
            // old 1000-byte file overwritten with 600 bytes is cut to 600.
            this.ToStream.SetLength(this.ToStream.Position);
            this.ToStream.Dispose();
            // Matching the server's timestamp makes a later date comparison treat the file as
            // unchanged.
            File.SetLastWriteTimeUtc(this.TransferInfo.LocalFileName, this.TransferInfo.LastWriteUtc);
            this.QueueAssemblyToOptimizeIfNecessary();
        }

        protected virtual void OpenOrCreateToStream()
        {
            this.TryUntilSuccessOrUserCancels(
                () => this.ToStream = new FileStream(
                    this.TransferInfo.LocalFileName,
                    FileMode.OpenOrCreate,
                    FileAccess.Write,
                    FileShare.None));
        }

        protected void QueueAssemblyToOptimizeIfNecessary()
        {
            if (this.NeedsOptimization)
            {
                this.assembliesToOptimize.Add(new FileInfo(this.TransferInfo.LocalFileName));
            }
        }

        /// <summary>
        /// Makes the file writable and retries the action until it succeeds. There is no retry
        /// limit; on any exception the user chooses Retry, which loops again, or Cancel, which
        /// rethrows the last exception.
        /// </summary>
        protected void TryUntilSuccessOrUserCancels(Action action)
        {
            while (true)
            {
                try
                {
                    IOHelper.MakeWritable(this.TransferInfo.LocalFileName);
                    action();
                    break;
                }
                catch
                {
                    // Reset before each prompt so that an earlier answer is not reused.
                    this.userCanceledAfterFileLock = false;
                    this.invokeOnUIThread(this.AskUserToUnlockFile);
                    if (this.userCanceledAfterFileLock)
                    {
                        throw;
                    }
                }
            }
        }

        private void AskUserToUnlockFile()
        {
            DialogResult dialogResult = RtlAwareMessageBox.Show(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.FileLocked,
                    this.TransferInfo.LocalFileName),
                Resources.AutoUpdate,
                MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Hand);

            this.userCanceledAfterFileLock = dialogResult == DialogResult.Cancel;
        }

        private string BuildProgressString()
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                Resources.UnoptimizingAssembly,
                Path.Combine(this.TransferInfo.Path, this.TransferInfo.Name));
        }

        private void UnoptimizeAssemblyIfNecessary()
        {
            // Files the optimizer does not select are left registered as they are.
            if (!this.NeedsOptimization)
            {
                return;
            }
            this.unoptimizingAssembly = true;
            try
            {
                Program.Optimizer.RemoveAssembly(this.TransferInfo.LocalFileName);
            }
            finally
            {
                // Cleared even when RemoveAssembly throws, so the progress text does not stay on.
                this.unoptimizingAssembly = false;
            }
        }
    }
}
