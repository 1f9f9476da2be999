namespace Ice.Lib.Framework.WebHosting
{
	/// <summary>
	/// The browser engine of the client's web pages.
	/// </summary>
	public static class EngineMethods
	{
		private static readonly object sync = new object();

		private static bool Initialized { get; set; }

		/// <summary>
		/// Starts the engine once, so the first web page opens without waiting for it.
		/// </summary>
		public static void InitializeEngine(bool warmUp)
		{
			lock (sync)
			{
				if (Initialized)
				{
					return;
				}

				if (warmUp)
				{
					new EO.WebBrowser.WebView().Destroy();
				}

				Initialized = true;
			}
		}
	}
}
