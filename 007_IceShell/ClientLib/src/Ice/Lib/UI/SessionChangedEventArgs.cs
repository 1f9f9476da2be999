/*
 * Carries both the replaced session and the new session of a change; either one may be null.
 */
using System;

using Ice.Core;

namespace Ice.Lib.UI
{
	public class SessionChangedEventArgs : EventArgs
	{
		public SessionChangedEventArgs(Session oldSession, Session newSession)
		{
			this.OldSession = oldSession;
			this.NewSession = newSession;
		}

		public Session OldSession { get; }

		public Session NewSession { get; }
	}
}
