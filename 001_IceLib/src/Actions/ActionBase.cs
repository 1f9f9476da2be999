using System;
using System.Diagnostics;
using System.Threading;

namespace Ice.Lib.Actions
{
    /// <summary>
    /// Base class for asynchronous actions.
    /// </summary>
    public abstract class ActionBase : IDisposable
    {
        /// <summary>
        /// Handle for signalling.
        /// </summary>
        private ManualResetEvent asyncWaitHandle;

        /// <summary>
        /// Contains the execption that was thrown in the inner action.
        /// </summary>
        private Exception failureException;

        /// <summary>
        /// Occurs when the action has completed.
        /// </summary>
        public event EventHandler Complete;

        /// <summary>
        /// Gets the <see cref="WaitHandle"/>.
        /// </summary>
        /// <value>The async wait handle.</value>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // The handle is created lazily. The second check under the lock stops two threads
                // from each creating one.
                if (asyncWaitHandle == null)
                {
                    lock (this)
                    {
                        if (asyncWaitHandle == null)
                        {
                            asyncWaitHandle = new ManualResetEvent(false);
                        }
                    }

                    // OnComplete may have finished before the handle existed and had nothing to
                    // signal. Checking Completed here keeps waiters from blocking forever. Setting
                    // the event twice is harmless.
                    if (Completed)
                    {
                        asyncWaitHandle.Set();
                    }
                }

                return asyncWaitHandle;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ActionBase"/> has completed.
        /// </summary>
        /// <value><c>true</c> if completed; otherwise, <c>false</c>.</value>
        public bool Completed { get; private set; }

        /// <summary>
        /// Gets the current action or this <see cref="ActionBase"/>.
        /// </summary>
        /// <value>The current action or this <see cref="ActionBase"/>.</value>
        public ActionBase CurrentAction { get; protected set; }

        /// <summary>
        /// Contains the execption that was thrown in the inner action.
        /// </summary>
        public Exception FailureException
        {
            get
            {
                return failureException;
            }

            protected set
            {
                if (TraceProvider.DeployLogSwitch.TraceError)
                {
                    // Only failures set through this property are traced.
                    // SetExceptionFromCurrentAction writes the field directly and logs nothing.
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, Properties.Resources.ActionFailure, GetType().Name, value), "Action");
                }
                failureException = value;
            }
        }

        /// <summary>
        /// Gets the progress information for the current action.
        /// </summary>
        /// <value>Instance containing progress information for the current action.</value>
        public virtual ProgressInformation Progress
        {
            // By default this reports the running inner action's progress. It is null when no
            // inner action has been started.
            get { return CurrentAction?.Progress; }
        }

        /// <summary>
        /// Dispose of any resources being used.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When overriden in a derived class runs the action.
        /// </summary>
        protected abstract void InnerRun();

        /// <summary>
        /// Run the ActionBase instance.
        /// </summary>
        /// <remarks>This method is suitable for use by the ThreadPool and BackgroundWorker classes.</remarks>
        public void Run()
        {
            try
            {
                if (TraceProvider.DeployLogSwitch.TraceInfo)
                {
                    Trace.WriteLine("Started action: " + GetType().Name, "Action");
                }
                InnerRun();
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed and recorded in FailureException. Complete is raised
                // here if InnerRun did not already raise it via OnComplete.
                FailureException = ex;
                if (!Completed)
                {
                    OnComplete(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Run the ActionBase instance.
        /// </summary>
        /// <param name="state">State of the thread (unused).</param>
        /// <remarks>This method is suitable for use by the ThreadPool and BackgroundWorker classes.</remarks>
        public void Run(object state)
        {
            // This overload matches WaitCallback, so it can be passed to
            // ThreadPool.QueueUserWorkItem.
            Run();
        }

        /// <summary>
        /// Checks whether the <see cref="ActionBase.CurrentAction"/> has failed.
        /// </summary>
        /// <returns><c>true</c> if the <see cref="ActionBase.CurrentAction"/> has failed, otherwise <c>false</c>.</returns>
        protected bool CurrentActionHasFailed()
        {
            // A local copy keeps the null check and the read on the same instance if CurrentAction
            // is replaced concurrently.
            var innerAction = CurrentAction;
            return innerAction != null && innerAction.FailureException != null;
        }

        /// <summary>
        /// Dispose of any resources being used.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (asyncWaitHandle != null)
            {
                asyncWaitHandle.Close();
                // After disposal, reading AsyncWaitHandle creates a new handle.
                asyncWaitHandle = null;
            }
        }

        /// <summary>
        /// Raises the <see cref="Complete"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnComplete(EventArgs e)
        {
            if (TraceProvider.DeployLogSwitch.TraceInfo)
            {
                Trace.WriteLine("Finished action: " + GetType().Name, "Action");
            }
            // Completed is set before signalling, so anyone woken by the handle or the event
            // already sees it as true.
            Completed = true;
            // Attempt to set the wait handle.
            if (asyncWaitHandle != null)
            {
                asyncWaitHandle.Set();
            }

            // Notify the caller that this action has completed.
            if (Complete != null)
            {
                // Handlers run on the thread that called OnComplete, usually a thread-pool thread.
                // UI handlers must marshal, as ProgressForm.Close does.
                Complete.Invoke(this, e);
            }
        }

        /// <summary>
        /// Runs the specified action and sets the <see cref="ActionBase.CurrentAction"/> property to the  <paramref name="action"/>.
        /// </summary>
        /// <param name="action">The action to run.</param>
        protected void RunInnerAction(ActionBase action, EventHandler callback)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            // Set before queuing, so Progress and CurrentActionHasFailed see the inner action as
            // soon as it can start.
            CurrentAction = action;
            if (callback != null)
            {
                // The callback is attached before the action is queued, so a quick completion
                // cannot be missed.
                action.Complete += callback;
            }

            ThreadPool.QueueUserWorkItem(action.Run);
        }

        /// <summary>
        /// Sets the failure exception to the exception contained in the <see cref="ActionBase.CurrentAction"/> property.
        /// </summary>
        protected void SetExceptionFromCurrentAction()
        {
            // Throws if no inner action has been started. Call it only after RunInnerAction.
            failureException = CurrentAction.FailureException;
        }
    }
}
