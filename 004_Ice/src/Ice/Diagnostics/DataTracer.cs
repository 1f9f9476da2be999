using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Brironix.ServiceModel.Trace.ClientTracing;


namespace Ice.Diagnostics
{
    /// <summary>
    /// Replacement for Ice client side tracing.  Uses common trace switches for client and server tracing.
    /// </summary>
    public static class DataTracer
    {
        #region Tracing configuration


        /// <summary>
        /// Shared by every caller; it is only opened, closed or written under writeLock.
        /// </summary>
        private static FileStream logStream;

        private static readonly object writeLock = new object();
        /// <summary>
        /// The property setter copies into this list instead of replacing it, so references already
        /// handed out stay current.
        /// </summary>
        private static readonly List<string> _serverTraceFlags = new List<string>();

        /// <summary>
        /// Determines whether the dll is writing to the call context dataset trace;
        /// If enabled:  writes out call context dataset and patch to call context dataset after each method call.
        /// Also writes out all Connection Create and Connection Update method calls when in verbose mode.
        /// </summary>
        public static TraceSwitch TraceCallContextDataSetSwitch
        {
            get { return UserTracer.DataTraceCCDataSet; }
        }

        /// <summary>
        /// Determines whether the dll is writing to the full datasets trace;
        /// If enabled: writes out entire datasets for all method calls and patch to call context dataset after each method call.
        /// Also writes out server trace if available.
        /// </summary>
        public static TraceSwitch TraceDataSetsSwitch
        {
            get { return UserTracer.DataTraceFullDataSets; }
        }

        /// <summary>
        /// Determines whether the dll is writing to the client or server datatrace; 
        /// If enabled, writes information about each method call, including execution time and includes server trace 
        /// if server trace is enabled and available.
        /// </summary>
        public static TraceSwitch TraceEnabledSwitch
        {
            get { return UserTracer.DataTrace; }
        }

        /// <summary>
        /// Determines whether the datatrace will include data information about parameters that are returned
        /// during each method call in datatrace to avoid having to load the dataset file directories for extremely
        /// large datasets.  If enabled, this setting forces the Trace File to store the parameters returned.  
        /// When this option is enabled the Trace file may get extremely large!
        /// </summary>
        public static TraceSwitch TraceReturnDataSwitch
        {
            get { return UserTracer.DataTraceReturnData; }
        }

        public static TraceSwitch TraceIncludeServer
        {
            get { return UserTracer.DataTraceIncludeServerTrace; }
        }

        public static bool IncludeServerTrace
        {
            // Only Info counts as on; a switch set to Verbose by other code reads as false here.
            get { return UserTracer.DataTraceIncludeServerTrace.Level == TraceLevel.Info; }
            set
            {
                if (value)
                    UserTracer.DataTraceIncludeServerTrace.Level = TraceLevel.Info;
                else
                    UserTracer.DataTraceIncludeServerTrace.Level = TraceLevel.Off;
            }
        }

        public static List<string> ServerTraceFlags
        {
            get => _serverTraceFlags;
            set
            {
                // Clear comes before AddRange, so assigning the list's own instance would leave it
                // empty; a null value throws after the clear.
                _serverTraceFlags.Clear();
                _serverTraceFlags.AddRange(value);
            }
        }



        /// <summary>
        /// Setter and getter for the DataSets trace.
        /// </summary>
        public static bool DataSetsInfo
        {
            get { return UserTracer.DataTraceFullDataSets.Level == TraceLevel.Info; }
            set
            {
                if (value)
                    UserTracer.DataTraceFullDataSets.Level = TraceLevel.Info;
                else
                    UserTracer.DataTraceFullDataSets.Level = TraceLevel.Off;
            }
        }

        /// <summary>
        /// Setter and getter for the DataSetsVerbose trace.
        /// </summary>
        public static bool DataSetsVerbose
        {
            // DataSetsInfo and DataSetsVerbose share one switch, so setting either to false turns
            // both off.
            get { return UserTracer.DataTraceFullDataSets.Level == TraceLevel.Verbose; }
            set
            {
                if (value)
                    UserTracer.DataTraceFullDataSets.Level = TraceLevel.Verbose;
                else
                    UserTracer.DataTraceFullDataSets.Level = TraceLevel.Off;
            }
        }

        /// <summary>
        /// The log file name, taken from the user tracer's UI trace file location.
        /// </summary>
        public static string LogFileName
        {
            get { return UserTracer.UITraceFileLocation; }
        }

        /// <summary>
        /// Setter and getter for the ReturnData trace.
        /// </summary>
        public static bool ReturnDataVerbose
        {
            get { return UserTracer.DataTraceReturnData.Level == TraceLevel.Verbose; }
            set
            {
                if (value)
                    UserTracer.DataTraceReturnData.Level = TraceLevel.Verbose;
                else
                    UserTracer.DataTraceReturnData.Level = TraceLevel.Off;
            }
        }

        /// <summary>
        /// Setter and getter for the CallContextDataSet trace.
        /// </summary>
        public static bool TraceCallContextDataSet
        {
            get { return UserTracer.DataTraceCCDataSet.Level == TraceLevel.Verbose; }
            set
            {
                if (value)
                    UserTracer.DataTraceCCDataSet.Level = TraceLevel.Verbose;
                else
                    UserTracer.DataTraceCCDataSet.Level = TraceLevel.Off;
            }
        }

        /// <summary>
        /// Setter and Getter for the verbose data trace
        /// </summary>
        public static bool TraceVerbose
        {
            get { return UserTracer.DataTrace.Level == TraceLevel.Verbose; }
            set
            {
                if (value)
                    UserTracer.DataTrace.Level = TraceLevel.Verbose;
                else
                    UserTracer.DataTrace.Level = TraceLevel.Off;
            }
        }

        /// <summary>
        /// Getter for the AssemblyReflector trace switch
        /// </summary>
        public static TraceSwitch AssemblyReflector
        {
            get { return UserTracer.AssemblyReflector; }
        }

        #endregion Tracing configuration




        /// <summary>
        /// Closing first is required because EnsureLogFileIsOpen does nothing while a stream is
        /// open; Create then truncates the file.
        /// </summary>
        public static void ClearLog()
        {
            lock (writeLock)
            {
                CloseLog();
                EnsureLogFileIsOpen(FileMode.Create);
            }
        }

        public static void CloseLog()
        {
            // The unlocked null check skips taking the lock when nothing is open; the second check
            // inside the lock handles a concurrent close.
            if (logStream != null)
                lock (writeLock)
                {
                    if (logStream != null)
                    {
                        logStream.Dispose();
                        logStream = null;
                    }
                }
        }

        /// <summary>
        /// Only truncates and reopens when a log is already open; when none is open it does
        /// nothing, and the next write opens it in Append mode.
        /// </summary>
        internal static void OpenLog()
        {
            lock (writeLock)
            {
                if (logStream != null)
                {
                    CloseLog();
                    EnsureLogFileIsOpen(FileMode.Create);
                }
            }
        }

        /// <summary>
        /// Writes a log file containing the XML information written by the Write and WriteXML functions.
        /// </summary>
        public static void CreateXMLFile(string xmlFileName)
        {
            try
            {
                // When no log file exists, nothing is written and no error is raised.
                if (File.Exists(LogFileName))
                {
                    lock (writeLock)
                        WriteXmlFile(xmlFileName);

                    // Runs outside the lock since it only touches the stylesheet next to the XML
                    // file.
                    CreateXslFileIfMissing(xmlFileName);
                }
            }
            catch (Exception lException)
            {
                // The original exception is not kept as InnerException; only its message survives.
                throw new Exception("Unable to create the file " + xmlFileName + ".\n\n" + lException.Message);

            }
        }

        /// <summary>
        /// Writes a tracegroup mark to client tracing file
        /// </summary>
        public static void WriteMark(string markName)
        {
            DoWithXmlWriter(writer => {
                writer.WriteStartElement("tracegroup");
                writer.WriteAttributeString("name", markName);
                writer.WriteEndElement();
            });
        }

        public static void WriteException(Exception ex)
        {
            // Exceptions and packets are only logged at Verbose level on the DataTrace switch; a
            // mark is always written.
            if (!UserTracer.DataTrace.TraceVerbose)
                return;

            DoWithXmlWriter(writer => {
                writer.WriteStartElement("exception");
                writer.WriteString(Environment.NewLine);
                writer.WriteString(ex.ToString());
                writer.WriteString(Environment.NewLine);
                writer.WriteEndElement();
            });
        }

        public static void WritePacket(TracePacket packet)
        {
            if (!UserTracer.DataTrace.TraceVerbose)
                return;

            DoWithXmlWriter(writer => { TracePacketWriter.WritePacket(writer, packet); });
        }

        private static void CopyLogFileContentsToXmlFile(XmlWriter xmlWriter)
        {
            // FileShare.ReadWrite lets this read while logStream still holds the file open for
            // writing.
            using (var logFileStream = new FileStream(LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(logFileStream))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // add to xml log file only if something remains after removing invalid characters
                    line = RemoveInvalidXmlCharacters(line);
                    // Lines that end up empty after cleaning are dropped, so blank lines in the
                    // log are lost.
                    if (!string.IsNullOrEmpty(line))
                    {
                        xmlWriter.WriteString(Environment.NewLine);
                        // WriteRaw is used because the log lines are already XML fragments and
                        // must not be escaped again.
                        xmlWriter.WriteRaw(line.ToCharArray(), 0, line.Length);
                    }
                }
            }
        }

        #region Invalid XML Characters

        /// <summary>
        /// Matches unpaired surrogates, control and noncharacter code points, and numeric character
        /// references for control characters, so the combined document stays parseable.
        /// </summary>
        private static readonly Regex InvalidXmlChars = new Regex(@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]|&\#x([0[0-8,B-C,E-F]|1[0-F]);",
            RegexOptions.Compiled);

        public static string RemoveInvalidXmlCharacters(string text)
        {
            // Null comes back as an empty string, never null.
            if (String.IsNullOrEmpty(text))
                return "";
            return InvalidXmlChars.Replace(text, "");
        }


        #endregion Invalid XML Characters

        private static void CreateXslFile(string xslFileName)
        {
            var type = typeof(DataTracer);
            var assembly = type.Assembly;
            const string resName = "Brironix.ServiceModel.Trace.ClientTracing.EmbeddedResources.TracePacket_Default.xsl";
            // GetManifestResourceStream returns null when the name is missing, in which case
            // CopyTo throws.
            using (var resource = assembly.GetManifestResourceStream(resName))
            using (var file = new FileStream(xslFileName, FileMode.Create))
                resource.CopyTo(file);
        }

        private static void CreateXslFileIfMissing(string xmlFileName)
        {
            // The file name must match the href in the stylesheet processing instruction written
            // by WriteXmlFile.
            var xslFileName = Path.Combine(Path.GetDirectoryName(xmlFileName), "TracePacket_Default.xsl");
            if (!File.Exists(xslFileName))
                CreateXslFile(xslFileName);
        }

        private static void DoWithXmlWriter(Action<XmlWriter> action)
        {
            lock (writeLock)
            {
                EnsureLogFileIsOpen(FileMode.Append);

                // The log is a series of fragments with no root element; the root is added when
                // the log is exported. CheckCharacters is off because bad characters are removed
                // at export time.
                var settings = new XmlWriterSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    Indent = true,
                    CheckCharacters = false
                };
                using (var writer = XmlWriter.Create(logStream, settings))
                {
                    action(writer);

                    // Two blank lines after each entry separate fragments in the raw log.
                    writer.WriteRaw(Environment.NewLine);
                    writer.WriteRaw(Environment.NewLine);
                }
            }
        }
        private static void EnsureLogFileIsOpen(FileMode fileMode)
        {
            if (logStream == null)
            {
                // Assumes LogFileName includes a directory part; GetDirectoryName returns an empty
                // or null path for a bare file name.
                var dir = Path.GetDirectoryName(LogFileName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // FileShare.Read lets CopyLogFileContentsToXmlFile read the file while it stays
                // open.
                logStream = new FileStream(LogFileName, fileMode, FileAccess.Write, FileShare.Read);
            }
        }

        private static void WriteXmlFile(string xmlFileName)
        {
            using (var xmlFS = new StreamWriter(xmlFileName))
            {
                var config = new XmlWriterSettings
                {
                    Indent = true,
                    CheckCharacters = false
                };
                using (var xmlWriter = XmlWriter.Create(xmlFS, config))
                {
                    // Marked standalone; the stylesheet instruction must come before the root
                    // element.
                    xmlWriter.WriteStartDocument(true);
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet",
                        "href=\"TracePacket_Default.xsl\" type=\"text/xsl\"");
                    xmlWriter.WriteStartElement("root");
                    xmlWriter.WriteAttributeString("name", "Tracing");
                    xmlWriter.WriteAttributeString("description", "Tracing description");
                    // Everything copied from the log sits inside one "initialization" tracegroup
                    // under root.
                    xmlWriter.WriteStartElement("tracegroup");
                    xmlWriter.WriteAttributeString("name", "initialization");
                    CopyLogFileContentsToXmlFile(xmlWriter);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                }
            }
        }
    }
}
