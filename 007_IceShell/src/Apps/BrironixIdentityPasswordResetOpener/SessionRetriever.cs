/*
 * Reads the app server and external identity of the current session, and yields empty strings
 * while there is no session manager, cache or current session.
 */
#nullable enable

namespace IceShell.Apps.BrironixIdentityPasswordResetOpener
{
    internal class SessionRetriever : ISessionRetriever
    {
        /// <summary>
        /// Null-checks each link from left to right, and short-circuiting stops at the first
        /// missing one.
        /// </summary>
        private bool Exists => BaseApp.SessionMgr != null && BaseApp.SessionMgr.SessionCache != null && BaseApp.SessionMgr.SessionCache.CurrentSession != null;

        public string AppServer 
        { 
            get 
            {
                if (!Exists) { return string.Empty; }
                return BaseApp.SessionMgr.SessionCache.CurrentSession.AppServer;
            } 
        }

        public string ExternalIdentity 
        { 
            get
            {
                if (!Exists) { return string.Empty; }
                return BaseApp.SessionMgr.SessionCache.CurrentSession.ExternalIdentity;
            }
        }
    }
}
