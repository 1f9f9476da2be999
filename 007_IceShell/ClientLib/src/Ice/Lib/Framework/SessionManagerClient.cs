using System;
using System.Threading;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The link to the client's session manager process, which lets other client processes hand
	/// shortcuts to a running menu.
	/// </summary>
	public static class SessionManagerClient
	{
		public static RemotingManager RemotingManager { get; } = new RemotingManager();
	}

	/// <summary>
	/// Finds the session manager of this user on this machine (a named system mutex held by the
	/// first menu process).
	/// </summary>
	public class RemotingManager
	{
		private Mutex owner;

		/// <summary>
		/// True when this process is the user's session manager; with initializeRemotingService
		/// the process becomes it when there is none.
		/// </summary>
		public bool GetSessionManager(bool initializeRemotingService)
		{
			lock (this)
			{
				if (this.owner != null)
				{
					return true;
				}

				if (!initializeRemotingService)
				{
					return false;
				}

				bool created;
				var mutex = new Mutex(true, "Lormevex.SessionManager." + Environment.UserName, out created);
				if (created)
				{
					this.owner = mutex;
					return true;
				}

				mutex.Dispose();
				return false;
			}
		}
	}
}
