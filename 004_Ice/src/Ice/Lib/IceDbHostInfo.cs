using System.Linq.Expressions;

namespace Ice.Lib
{
	/// <summary>
	/// Class which contains bridge APIs the server IceDbHost provides.
	/// </summary>
	public static class IceDbHostInfo
	{
		/// <summary>
		/// An instance of the platform IceDbHost.
		/// </summary>
		public static IIceDbHost DbHost
        {
            // On a client this is the do-nothing placeholder until InitializeServer replaces it.
            get { return _iceDbHost; }
        }

        /// <summary>
        /// Process-wide setting; every later DbHost read sees the host passed here.
        /// </summary>
        public static void InitializeServer(IIceDbHost iceDbHost)
        {
            _iceDbHost = iceDbHost;
        }

        private static IIceDbHost _iceDbHost = new ClientSideIceDbHostImpl();
    }
}
