namespace Brironix.ServiceModel.Trace.ClientTracing
{
	using System;
	using System.Diagnostics;
	using System.IO;

	/// <summary>
	/// The client's trace switches and trace file. The switches are ordinary
	/// <see cref="TraceSwitch"/> instances, so the system.diagnostics section of the application
	/// configuration can set their starting level; they start off otherwise.
	/// </summary>
	public static class UserTracer
	{
		/// <summary>
		/// Information about each service call (Verbose).
		/// </summary>
		public static TraceSwitch DataTrace { get; } = new TraceSwitch("DataTrace", "Client data trace of service calls");

		/// <summary>
		/// The call context dataset written after each call (Verbose).
		/// </summary>
		public static TraceSwitch DataTraceCCDataSet { get; } = new TraceSwitch("DataTraceCCDataSet", "Call context dataset in the client data trace");

		/// <summary>
		/// Whole datasets of each call (Info or Verbose).
		/// </summary>
		public static TraceSwitch DataTraceFullDataSets { get; } = new TraceSwitch("DataTraceFullDataSets", "Full datasets in the client data trace");

		/// <summary>
		/// Returned parameter data of each call (Verbose).
		/// </summary>
		public static TraceSwitch DataTraceReturnData { get; } = new TraceSwitch("DataTraceReturnData", "Returned data in the client data trace");

		/// <summary>
		/// The server's trace added to the client trace (Info).
		/// </summary>
		public static TraceSwitch DataTraceIncludeServerTrace { get; } = new TraceSwitch("DataTraceIncludeServerTrace", "Server trace in the client data trace");

		/// <summary>
		/// Assembly retrieval and reflection messages.
		/// </summary>
		public static TraceSwitch AssemblyReflector { get; } = new TraceSwitch("AssemblyReflector", "Assembly retrieval trace");

		/// <summary>
		/// Full path of the client trace file; by default Tracing\UITrace.txt under the user's local
		/// application data folder.
		/// </summary>
		public static string UITraceFileLocation { get; set; } = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brironix", "Tracing", "UITrace.txt");
	}
}
