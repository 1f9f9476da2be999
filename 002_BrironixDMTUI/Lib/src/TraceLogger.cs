using Ice.Diagnostics;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Switches the client trace of the calls to the application server (the core library's
    /// DataTracer) on and off and gives its log file.
    /// </summary>
    public class TraceLogger
    {
        /// <summary>
        /// Traces every server call with its parameters and timings.
        /// </summary>
        public void EnableLogging()
        {
            DataTracer.TraceVerbose = true;
        }

        public void DisableLogging()
        {
            DataTracer.TraceVerbose = false;
            DataTracer.DataSetsVerbose = false;
            DataTracer.CloseLog();
        }

        public bool GetLogging()
        {
            return DataTracer.TraceVerbose;
        }

        /// <summary>
        /// Also writes the full data sets of each call.
        /// </summary>
        public bool Verbose
        {
            get { return DataTracer.DataSetsVerbose; }
            set { DataTracer.DataSetsVerbose = value; }
        }

        /// <summary>
        /// Empties the trace log.
        /// </summary>
        public void ClearLog()
        {
            DataTracer.ClearLog();
        }

        public string GetLogFileName()
        {
            return DataTracer.LogFileName;
        }
    }
}
