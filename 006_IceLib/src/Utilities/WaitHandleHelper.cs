/*
 * Waits on a handle in half-second slices and polls an optional cancel callback between slices.
 * Once the handle is acquired, it runs the action and then always calls the release callback. The
 * EventWaitHandle and Mutex overloads supply Set or ReleaseMutex as that release.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Ice.Lib.Utilities
{
    public static class WaitHandleHelper
    {
        public static bool DoAction(
            WaitHandle waitHandle,
            MethodInvoker action,
            WaitDialog.QueryCancel queryCancel,
            MethodInvoker releaseWaitHandle)
        {
            if (waitHandle == null)
            {
                throw new ArgumentNullException("waitHandle");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Each timeout checks queryCancel, so a cancel is noticed within about 500 ms; a
            // cancel at this point returns false before the handle is held, so release is skipped.
            while (
                !waitHandle.WaitOne(500 /*ms*/, false))
            {
                if ((queryCancel != null) && queryCancel())
                {
                    return false;
                }

                Thread.Sleep(0);
            }

            try
            {
                // Checked again after the handle is acquired; a cancel now still passes through
                // finally and releases the handle.
                if ((queryCancel != null) && queryCancel())
                {
                    return false;
                }

                action();
                return true;
            }
            finally
            {
                if (releaseWaitHandle != null)
                {
                    releaseWaitHandle();
                }
            }
        }

        public static bool DoAction(
            EventWaitHandle waitHandle,
            MethodInvoker action,
            WaitDialog.QueryCancel queryCancel)
        {
            // For an auto-reset event, the successful wait resets the event, and Set signals it
            // again for the next waiter.
            return DoAction(waitHandle, action, queryCancel, () => waitHandle.Set());
        }

        public static bool DoAction(
            Mutex mutex,
            MethodInvoker action,
            WaitDialog.QueryCancel queryCancel)
        {
            return DoAction(mutex, action, queryCancel, () => mutex.ReleaseMutex());
        }
    }
}
