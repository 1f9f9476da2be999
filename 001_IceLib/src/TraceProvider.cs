/*
 * Sends Trace output to a log file when the DeploymentLogging switch is above Off. It builds the
 * path config/log beside the assembly, creates that folder if needed, picks a file name, and
 * attaches an auto-flushing text listener named Out.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Ice.Lib
{
	public static class TraceProvider
	{
        #region Class variables
        /// <summary>
        /// Switch that controls whether we log actions to a file.
        /// </summary>
        private static TraceSwitch deployLogSwitch = new TraceSwitch("DeploymentLogging", "Log deployment actions");
        #endregion Class variables

        #region Properties
        /// <summary>
        /// "Gets the deployLogSwitch property value." 
        /// </summary>
        public static TraceSwitch DeployLogSwitch 
        {
            get {return deployLogSwitch;}
        }
        #endregion Properties
        public static void SetupTraceProvider(string logName)
        {
            // With the switch off, no folder or file is created and no listener is added.
            if (DeployLogSwitch.Level == TraceLevel.Off)
            {
                return;
            }
            // CodeBase is a URI, so LocalPath turns it into a file path; for a.dll in folder X the
            // result becomes X\config\log.
            string logFile = new Uri(typeof(TraceProvider).Assembly.CodeBase).LocalPath;
            logFile = Path.GetDirectoryName(logFile);
            logFile = Path.Combine(logFile, "config");
            logFile = Path.Combine(logFile, "log");

            if (Directory.Exists(logFile) == false)
            {
                Directory.CreateDirectory(logFile);
            }
            string filePart = string.Empty;
            if (!string.IsNullOrEmpty(logName))
            {
                filePart = logName;
                // A name without the .txt ending gets one, e.g. deploy becomes deploy.txt; the
                // check ignores case, so Deploy.TXT is kept as is.
                if (filePart.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) == false)
                {
                    filePart += ".txt";
                }
            }
            else
            {
                string processID = string.Empty;
                try
                {
                    // Process id 4242 gives 4242DeploymentLog.txt; if the id can't be read, the
                    // name is just DeploymentLog.txt.
                    processID = Process.GetCurrentProcess().Id.ToString();
                }
                catch
                {
                    //Do nothing
                }
                filePart = processID + "DeploymentLog.txt";
            }
            logFile = Path.Combine(logFile, filePart);
            
            //create our trace listener
            TraceListener logListener;
            // An existing log is appended to rather than overwritten.
            if (File.Exists(logFile))
            {
                logListener = new TextWriterTraceListener(File.AppendText(logFile), "Out");
            }
            else
            {
                logListener = new TextWriterTraceListener(File.CreateText(logFile), "Out");
            }

            // set AutoFlush to true and add the trace listener
            Trace.AutoFlush = true;
            // Each call adds one more listener; AutoFlush pushes each write to the file at once.
            Trace.Listeners.Add(logListener);
        }
    }
}
