/*
 * Copies one stream into another as a chain of asynchronous calls. BeginRead leads to
 * ReadCompleted, which calls BeginWrite, which leads to WriteCompleted, which starts the next read
 * through ReadNext. The chain stops when a read returns no bytes, and then the action completes.
 * Each round takes a buffer from the BufferCache and returns it once it has been written. Bytes
 * are counted as they are read, for progress and for the deploy total. Any exception is stored as
 * FailureException and ends the action.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Ice.Lib.Properties;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    public sealed class FileTransferAction : ActionBase
    {
        /// <summary>
        /// Buffers are borrowed per read and given back after the write, or at end of stream.
        /// </summary>
        private readonly BufferCache buffers;

        private readonly Stream inStream;

        private readonly string name;

        private readonly Stream outStream;

        /// <summary>
        /// Used only as the progress maximum and in the trace; the deploy caller passes the entry's
        /// length, which may be -1.
        /// </summary>
        private readonly int size;

        /// <summary>
        /// Read by the deploy action after completion and added to its running total.
        /// </summary>
        private int bytesDownloaded;

        /// <summary>
        /// Formatted once, on first request, and reused afterwards.
        /// </summary>
        private string progressText;

        private DateTime transferStarted;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileTransferAction"/> class.
        /// </summary>
        /// <param name="buffers">The <see cref="BufferCache"/>.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="size">The size of the file.</param>
        /// <param name="inStream">The source <see cref="Stream"/>.</param>
        /// <param name="outStream">The destination <see cref="Stream"/>.</param>
        public FileTransferAction(BufferCache buffers, string name, int size, Stream inStream, Stream outStream)
            : base()
        {
            this.buffers = buffers;
            this.name = name;
            this.size = size;
            this.inStream = inStream;
            this.outStream = outStream;
        }

        public int BytesDownloaded => this.bytesDownloaded;

        public override ProgressInformation Progress
        {
            get
            {
                if (this.progressText == null)
                {
                    this.progressText = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.TransferringFile,
                        this.name);
                }

                return new ProgressInformation(this.progressText, this.bytesDownloaded, this.size);
            }
        }

        protected override void InnerRun()
        {
            // The start time is used only by the verbose trace at end of stream.
            this.transferStarted = DateTime.UtcNow;
            this.ReadNext();
        }

        private void ReadCompleted(IAsyncResult ar)
        {
            try
            {
                byte[] buffer = (byte[]) ar.AsyncState;
                int count = this.inStream.EndRead(ar);

                // A read of zero bytes marks the end of the source.
                if (count == 0)
                {
                    if (TraceProvider.DeployLogSwitch.TraceVerbose)
                    {
                        TimeSpan totalTransferTime = DateTime.UtcNow - this.transferStarted;

                        Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture, "Transfered file '{0}', size = {1}, time = {2} seconds", this.name, this.size, totalTransferTime.TotalSeconds),
                            "FileTransfer");
                    }

                    this.buffers.ReleaseBuffer(buffer);
                    this.OnComplete(EventArgs.Empty);
                }
                else
                {
                    this.bytesDownloaded += count;
                    // The buffer travels as the async state so that WriteCompleted can return it
                    // to the cache.
                    this.outStream.BeginWrite(buffer, 0, count, this.WriteCompleted, buffer);
                }
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
                this.OnComplete(EventArgs.Empty);
            }
        }

        private void ReadNext()
        {
            byte[] buffer = this.buffers.AllocateBuffer();
            this.inStream.BeginRead(buffer, 0, buffer.Length, this.ReadCompleted, buffer);
        }

        private void WriteCompleted(IAsyncResult ar)
        {
            byte[] buffer = (byte[]) ar.AsyncState;
            try
            {
                // EndWrite must finish before the next read, so only one buffer is in use at a
                // time.
                this.outStream.EndWrite(ar);
                this.ReadNext();
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
                this.OnComplete(EventArgs.Empty);
            }
            finally
            {
                // Runs on success and on failure; ReadNext has already taken its own new buffer.
                this.buffers.ReleaseBuffer(buffer);
            }
        }
    }
}
