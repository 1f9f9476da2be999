using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Brironix.Utilities
{
    /// <summary>
    /// This class uses weak references to dispose any children
    /// it adds itself.
    /// </summary>
    public class SmartDisposableBase : IDisposable
    {
        /// <summary>
        /// Weak references keep tracking from holding children alive. A child that is collected
        /// before Dispose is skipped.
        /// </summary>
        private readonly ConcurrentBag<WeakReference<IDisposable>> disposables = new ConcurrentBag<WeakReference<IDisposable>>();

        protected SmartDisposableBase()
        {
        }

        protected bool Disposed
        {
            get;
            private set;
        }

        /// <summary>
        /// Keeps track of an object that we need to dispose if
        /// some calling context doesn't dispose of us.
        /// </summary>
        /// <remarks>
        /// There was conversation about being more efficient about this
        /// but so far using ConcurrentBag has been faster than alternatives
        /// and is extremely safe.
        /// </remarks>
        /// <param name="instance"></param>
        protected void RememberDisposable(object instance)
        {
            if (instance is IDisposable disposable)
            {
                disposables.Add(new WeakReference<IDisposable>(disposable));
            }
        }

        /// <summary>
        /// Derived cleanup runs first. The finally disposes the children even if it throws, and
        /// that exception still propagates. Dispose(true) runs on every call, but children are
        /// disposed only once.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            finally
            {
                SmartDispose();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Derived classes need an opportunity to dispose their stuff
        /// before we kill all of their children.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
        }

        private void SmartDispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;

            // Drains with TryTake rather than enumerating, so children remembered by other threads
            // while the drain is running are also taken.
            while (!disposables.IsEmpty)
            {
                if (disposables.TryTake(out var weakRef))
                {
                    if (weakRef.TryGetTarget(out var disposable))
                    {
                        SafeDispose(disposable);
                    }
                }
            }
        }

        /// <summary>
        /// A child's exception is traced and swallowed so that one failing child does not stop the
        /// rest.
        /// </summary>
        private static void SafeDispose(IDisposable disposable)
        {
            if (disposable == null)
            {
                return;
            }

            try
            {
                disposable.Dispose();
            }
            catch (Exception ex)
            {
                Trace.Write($"{nameof(SmartDisposableBase)}: Dispose throws an exception:\r\n {ex}\r\n"); //do not localize
            }
        }
    }
}
