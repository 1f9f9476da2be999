/*
 * Base for disposable wrappers around a caller-supplied ReaderWriterLockSlim: subclasses implement
 * Dispose(bool), and the protected helpers release whichever modes the current thread holds.
 * Public Dispose runs Dispose(true) and then suppresses finalization.
 */
using System;
using System.Threading;

namespace Brironix.Concurrency
{
    public abstract class RWLockSlimWrapper : IDisposable
    {
        protected ReaderWriterLockSlim _lock;
        protected abstract void Dispose(bool disposing);

        public RWLockSlimWrapper(ReaderWriterLockSlim locks)
        {
            this._lock = locks;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A timed wait that ran out leaves the lock not held, which the caller learns by the exception.
        /// </summary>
        protected static void ThrowIfNotEntered(bool entered)
        {
            if (!entered)
            {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// The IsReadLockHeld check makes this a no-op when the calling thread holds no read lock,
        /// so it does not throw SynchronizationLockException.
        /// </summary>
        protected void ReleaseReadLock()
        {
            if (_lock.IsReadLockHeld)
            {
                _lock.ExitReadLock();
            }
        }

        protected void ReleaseUpgradeableReadLock()
        {
            if (_lock.IsUpgradeableReadLockHeld)
            {
                _lock.ExitUpgradeableReadLock();
            }
        }

        protected void ReleaseWriteLock()
        {
            if (_lock.IsWriteLockHeld)
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Write is released first because a thread that upgraded from upgradeable read holds both
        /// modes and must exit write mode before leaving upgradeable mode.
        /// </summary>
        protected void ReleaseLock()
        {
            ReleaseWriteLock();
            ReleaseUpgradeableReadLock();
            ReleaseReadLock();
        }
    }
}
