using System;
using System.Diagnostics;

namespace Ice.Lib
{
	/// <summary>
	/// Writes exceptions to the client's trace listeners.
	/// </summary>
	public static class TraceProvider
	{
		/// <summary>
		/// An exception that was not handled where it happened.
		/// </summary>
		public static void TraceException(Exception ex)
		{
			Trace.TraceError("{0}", ex);
		}

		/// <summary>
		/// An exception that was caught and passed over.
		/// </summary>
		public static void TraceCatchException(Exception ex)
		{
			Trace.TraceWarning("Caught: {0}", ex);
		}
	}
}
