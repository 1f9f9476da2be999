using System.ComponentModel;
using System.Threading;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// A background worker that reports progress and can be cancelled, paused and resumed.
    /// A progress report goes to the starting thread's context and the work goes on, as with a
    /// BackgroundWorker; with WaitForHandlers set it returns only after its handlers have run.
    /// While PausePending is set, the import waits in ReportProgress until Resume is called.
    /// </summary>
    public class ExtendedBackgroundWorker : BackgroundWorker
    {
        private readonly ManualResetEvent _resumed = new ManualResetEvent(true);
        private readonly object _reportLock = new object();
        private int _pendingReports;
        private bool _pausePending;

        public ExtendedBackgroundWorker()
        {
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Set to have each progress report return only after its handlers have run, so that the
        /// count, the logs and a cancellation they decide stand before the next row, and the
        /// completion handlers run after the last report.
        /// </summary>
        public bool WaitForHandlers { get; set; }

        /// <summary>
        /// Set to hold the work at its next progress report; cleared to let it carry on.
        /// </summary>
        public bool PausePending
        {
            get { return _pausePending; }
            set
            {
                _pausePending = value;
                if (value)
                {
                    _resumed.Reset();
                }
                else
                {
                    _resumed.Set();
                }
            }
        }

        /// <summary>
        /// Lets a paused worker carry on.
        /// </summary>
        public void Resume()
        {
            this.PausePending = false;
        }

        public new void ReportProgress(int percentProgress)
        {
            this.ReportProgress(percentProgress, null);
        }

        public new void ReportProgress(int percentProgress, object userState)
        {
            lock (_reportLock)
            {
                _pendingReports++;
            }

            base.ReportProgress(percentProgress, userState);

            lock (_reportLock)
            {
                // The handlers run on the starting thread's context (the dispatcher in the
                // program, the thread pool otherwise).
                while (this.WaitForHandlers && _pendingReports > 0)
                {
                    Monitor.Wait(_reportLock);
                }
            }

            _resumed.WaitOne();
        }

        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            try
            {
                base.OnProgressChanged(e);
            }
            finally
            {
                lock (_reportLock)
                {
                    _pendingReports--;
                    Monitor.PulseAll(_reportLock);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _resumed.Set();
            }

            base.Dispose(disposing);
        }
    }
}
