using Brironix.ServiceModel.Channels;

using Ice.Core;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// Creates service proxies for a session.
	/// </summary>
	public static class WCFServiceSupport
	{
		/// <summary>
		/// A proxy of the service at uriPath on the session's application server, calling as the
		/// session's user, in the session, with the licence the server gave it.
		/// </summary>
		public static TImpl CreateImpl<TImpl>(Session session, string uriPath)
			where TImpl : ImplBase
		{
			return session.CreateImpl<TImpl>(uriPath);
		}
	}
}
