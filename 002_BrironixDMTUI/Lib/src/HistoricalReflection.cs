using System;
using System.IO;
using System.Reflection;
using Brironix.DMT.Lib.Extensions;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Loads the historical imports' library (Brironix.DMT.Historical.dll in the client folder)
    /// for a session whose licence includes historical mode.
    /// </summary>
    public static class HistoricalReflection
    {
        public const string AssemblyFileName = "Brironix.DMT.Historical.dll";

        public static bool AssemblyLoaded
        {
            get { return HistoricalData.ExtensionAssembly != null; }
        }

        public static bool AssemblyLoadFailed
        {
            get { return AssemblyLoadFailure != null; }
        }

        public static Exception AssemblyLoadFailure { get; private set; }

        /// <summary>
        /// Loads the library once; a failure is kept in AssemblyLoadFailure.
        /// </summary>
        internal static void LoadAssembly(string brironixClientDirectory)
        {
            if (AssemblyLoaded)
            {
                return;
            }

            try
            {
                HistoricalData.ExtensionAssembly = Assembly.LoadFile(Path.Combine(Path.GetFullPath(brironixClientDirectory), AssemblyFileName));
                AssemblyLoadFailure = null;
            }
            catch (Exception ex)
            {
                AssemblyLoadFailure = ex;
            }
        }

        /// <summary>
        /// The historical library must be of the DMT's own version (major.minor.build); any other
        /// needs an update first.
        /// </summary>
        public static bool UpdateIsNeeded(DMTSession dmtSession)
        {
            Version dmtVersion;
            if (HistoricalData.ExtensionAssembly == null || !Version.TryParse(dmtSession.DMTVersion, out dmtVersion))
            {
                return true;
            }

            Version historicalVersion = HistoricalData.ExtensionAssembly.GetName().Version;
            return historicalVersion.Major != dmtVersion.Major
                || historicalVersion.Minor != dmtVersion.Minor
                || historicalVersion.Build != dmtVersion.Build;
        }
    }
}
