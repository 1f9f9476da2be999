using System.ComponentModel;
using System.Threading;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// A background worker that reports progress and can be cancelled, paused and resumed.
    /// A progress report returns only after its handlers have run, so the importer's count,
    /// logs and record-limit cancellation are current before the import reads the next row,
    /// and the completion handlers always run after the last report. While PausePending is set,
    /// the import waits in ReportProgress until Resume is called.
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
                // program, the thread pool otherwise); wait until they have.
                while (_pendingReports > 0)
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
