using System;
using System.Threading;

namespace Brironix.Concurrency
{
	/// <summary>
	/// ReadLock uses the IDisposable pattern, where the construction of the object automatically acquires the lock,
	/// and the disposing of the object automatically releases the lock for safety.
	/// 
	/// To use this class in a using block:
	/// using (var read = new ReadLock(MyLock))
	/// {
	///		//do some code here while holding the read lock
	/// }
	/// </summary>
	public class ReadLock : RWLockSlimWrapper
	{
		public ReadLock(ReaderWriterLockSlim theLock) : base(theLock)
		{
			theLock.TryEnterReadLock(Timeout.Infinite);
		}
		public ReadLock(ReaderWriterLockSlim theLock, int msWait) : base(theLock)
		{
			ThrowIfNotEntered(theLock.TryEnterReadLock(msWait));
		}
		public ReadLock(ReaderWriterLockSlim theLock, TimeSpan tsWait) : base(theLock)
		{
			ThrowIfNotEntered(theLock.TryEnterReadLock(tsWait));
		}

#pragma warning disable 1591
		protected override void Dispose(bool disposing)
#pragma warning restore 1591
		{
			// Release runs whatever the disposing flag is.
			ReleaseReadLock();
		}
	}

	/// <summary>
	/// UpgradableReadLock uses the IDisposable pattern, where the construction of the object automatically acquires the lock,
	/// and the disposing of the object automatically releases the lock for safety.
	/// 
	/// To use this class in a using block:
	/// using (var upgradable = new UpgradableReadLock(MyLock))
	/// {
	///		//do some code here while holding the upgradeable read lock
	///		
	///		using (var write = new WriteLock(MyLock))
	///		{
	///			//do some code here while holding the write lock
	///     }
	/// }
	/// </summary>
	public class UpgradableReadLock : RWLockSlimWrapper
	{
		public UpgradableReadLock(ReaderWriterLockSlim theLock) : base(theLock)
		{
			// Only one thread at a time can hold upgradeable read mode. Entering write mode inside
			// it, as the example shows, upgrades the lock.
			theLock.TryEnterUpgradeableReadLock(Timeout.Infinite);
		}
		public UpgradableReadLock(ReaderWriterLockSlim theLock, int msWait) : base(theLock)
		{
			ThrowIfNotEntered(theLock.TryEnterUpgradeableReadLock(msWait));
		}
		public UpgradableReadLock(ReaderWriterLockSlim theLock, TimeSpan tsWait) : base(theLock)
		{
			ThrowIfNotEntered(theLock.TryEnterUpgradeableReadLock(tsWait));
		}

#pragma warning disable 1591
		protected override void Dispose(bool disposing)
#pragma warning restore 1591
		{
			ReleaseUpgradeableReadLock();
		}
	}

	/// <summary>
	/// WriteLock uses the IDisposable pattern, where the construction of the object automatically acquires the lock,
	/// and the disposing of the object automatically releases the lock for safety.
	/// 
	/// To use this class in a using block:
	/// using (var write = new WriteLock(MyLock))
	/// {
	///		//do some code here while holding the write lock
	/// }
	/// </summary>
	public class WriteLock : RWLockSlimWrapper
	{
		public WriteLock(ReaderWriterLockSlim theLock) : base(theLock)
		{
			// A thread that already holds a read lock cannot enter write mode. Under the default
			// no-recursion policy this throws.
			theLock.TryEnterWriteLock(Timeout.Infinite);
		}
		public WriteLock(ReaderWriterLockSlim theLock, int msWait) : base(theLock)
		{
			ThrowIfNotEntered(theLock.TryEnterWriteLock(msWait));
		}
		public WriteLock(ReaderWriterLockSlim theLock, TimeSpan tsWait) : base(theLock)
		{
			ThrowIfNotEntered(theLock.TryEnterWriteLock(tsWait));
		}

#pragma warning disable 1591
		protected override void Dispose(bool disposing)
#pragma warning restore 1591
		{
			ReleaseWriteLock();
		}
	}
}
