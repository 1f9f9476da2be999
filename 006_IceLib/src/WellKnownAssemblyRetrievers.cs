namespace Ice.Lib
{
	using Ice.Lib.Deployment;

	/// <summary>
	/// Provides static references to retriever instances.
	/// </summary>
	public static class WellKnownAssemblyRetrievers
	{
		/// <summary>
		/// Both start null; callers must set them before use, as nothing here creates a default
		/// instance.
		/// </summary>
		private static IAssemblyRetriever autoDeployAssemblyRetriever;
		private static IAssemblyRetriever sessionlessAssemblyRetriever;

		/// <summary>
		/// Gets or sets the instance used by the client created by the auto-deploy architecture.
		/// </summary>
		public static IAssemblyRetriever AutoDeployAssemblyRetriever
		{
			get
			{
				return autoDeployAssemblyRetriever;
			}

			set
			{
				autoDeployAssemblyRetriever = value;
			}
		}

		/// <summary>
		/// Gets or sets the instance used by the client created by the sessionless architecture.
		/// </summary>
		public static IAssemblyRetriever SessionlessAssemblyRetriever
		{
			get
			{
				return sessionlessAssemblyRetriever;
			}

			set
			{
				sessionlessAssemblyRetriever = value;
			}
		}
	}
}
