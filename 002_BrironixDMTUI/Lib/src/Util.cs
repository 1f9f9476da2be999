using System;
using System.Data;
using System.IO;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Shared helpers of the DMT: creating an import, reading a yes/no cell and the log that
    /// no-UI runs write their messages to.
    /// </summary>
    public static class Util
    {
        private static readonly object noUILogLock = new object();

        /// <summary>
        /// When set, a failed row's log line carries the exception's stack trace.
        /// </summary>
        public static bool LogExceptionStackTrace { get; set; }

        /// <summary>
        /// Creates the import of the given type for the session. The type needs a public
        /// constructor that takes the session.
        /// </summary>
        public static IImport CreateImport(Type type, DMTSession dmtSession)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!typeof(IImport).IsAssignableFrom(type))
            {
                throw new ArgumentException(type.FullName + " is not a DMT import.");
            }

            try
            {
                return (IImport)Activator.CreateInstance(type, dmtSession);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // The import's own failure is what the caller shows.
                throw ex.InnerException ?? ex;
            }
        }

        /// <summary>
        /// Reads a yes/no cell: True/False, Yes/No, Y/N or 1/0 in any case. A missing column or an
        /// empty cell gives false; any other value throws.
        /// </summary>
        public static bool GetBooleanValue(DataRow row, string columnName)
        {
            if (row == null || !row.Table.Columns.Contains(columnName) || row.IsNull(columnName))
            {
                return false;
            }

            object cell = row[columnName];
            if (cell is bool)
            {
                return (bool)cell;
            }

            string value = cell.ToString().Trim();
            if (value.Length == 0)
            {
                return false;
            }

            switch (value.ToUpperInvariant())
            {
                case "TRUE":
                case "YES":
                case "Y":
                case "1":
                    return true;
                case "FALSE":
                case "NO":
                case "N":
                case "0":
                    return false;
                default:
                    throw new FormatException(string.Format("'{0}' in column {1} is not a valid yes/no value.", value, columnName));
            }
        }

        /// <summary>
        /// Appends a time-stamped message to the log of a no-UI run: beside the given source,
        /// playlist or playbook file as "[file].NoUI.log", or, when no file was given, to
        /// "DMT.NoUI.log" in the DMT settings folder.
        /// </summary>
        public static void DMTNoUIErrorOnStartUp(string message, string sourceFilePath)
        {
            string logFile = GetNoUILogFileName(sourceFilePath);

            lock (noUILogLock)
            {
                string folder = Path.GetDirectoryName(logFile);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                using (var writer = new StreamWriter(logFile, true))
                {
                    writer.WriteLine(string.Format("{0:s}\t{1}", DateTime.Now, message));
                }
            }
        }

        /// <summary>
        /// The log file DMTNoUIErrorOnStartUp writes for the given file.
        /// </summary>
        public static string GetNoUILogFileName(string sourceFilePath)
        {
            if (string.IsNullOrEmpty(sourceFilePath))
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brironix DMT");
                return Path.Combine(folder, "DMT.NoUI.log");
            }

            return Path.GetFullPath(sourceFilePath) + ".NoUI.log";
        }
    }
}
