using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Ice.Lib
{
    /// <summary>
    /// Helps to interface with the native command-line NGen Image Generation Utility
    /// </summary>
    public static class NGenHelper
    {
        /// <summary>
        /// Resolved once from the running CLR's version, so it points at the 32-bit Framework
        /// folder for that version.
        /// </summary>
        private static string nGenPath = BuildNGenPath();

        /// <summary>Gets the path to NGen.exe</summary>
        public static string NGenPath
        {
            get
            {
                return NGenHelper.nGenPath;
            }
        }

        /// <summary>
        /// Creates a native image from an assembly given its path
        /// </summary>
        /// <param name="filePath">Path to the assembly. Must not be strong-named and with references in the same directory.</param>
        public static void AddAssembly(string filePath, bool queue)
        {
            // Only the file name is passed, and the working directory is set to the assembly's
            // folder, so ngen resolves it relative to that folder. Without /queue, the call blocks
            // until compilation finishes.
            const string arguments = "install \"{0}\" /silent /NoDependencies";
            string argsString = arguments;
            if (queue)
            {
                argsString += " /queue";
            }

            ProcessStartInfo info = new ProcessStartInfo(
                NGenPath,
                string.Format(CultureInfo.InvariantCulture, argsString, Path.GetFileName(filePath)))
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(filePath)
            };

            Process process = Process.Start(info);

            // Wait for ngen to finish
            process.WaitForExit();
        }

        /// <summary>
        /// Runs the queued ngen work now, so images queued by AddAssembly with queue set are built
        /// before this returns.
        /// </summary>
        public static void ForceQueueUpdate()
        {
            const string arguments = "executeQueuedItems";
            ProcessStartInfo info = new ProcessStartInfo(
                NGenPath,
                arguments)
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };

            Process process = Process.Start(info);

            // Wait for ngen to finish
            process.WaitForExit();
        }

        /// <summary>
        /// Gets the list of assemblies that have been compiled and stored in the cache
        /// </summary>
        /// <returns>List of strings representing the assemblies in the cache</returns>
        public static IList<string> GetCacheList()
        {
            List<string> retList = new List<string>();
            ProcessStartInfo info = new ProcessStartInfo(NGenPath, "display /nologo")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            Process process = Process.Start(info);

            // NGenStdOut is the File from procces.StdOut
            StreamReader NGenStdOut = process.StandardOutput;

            // read from there.
            string line;
            // Stdout is read to the end before waiting. Waiting first could deadlock once the
            // output pipe buffer fills up.
            while ((line = NGenStdOut.ReadLine()) != null)
            {
                retList.Add(line);
            }

            process.WaitForExit();
            return retList;
        }

        /// <summary>
        /// Finds out if an assemblly has an NGen image.  
        /// </summary>
        /// <param name="assemblyName">AssemblyName of the assembly to check</param>
        /// <returns>NGenCacheState of the assembly</returns>
        public static NGenCacheState IsAssemblyInCache(AssemblyName assemblyName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }

            IList<string> cacheList = GetCacheList();
            NGenCacheState retVal = NGenCacheState.None;
            string fullName = assemblyName.FullName;
            string name = assemblyName.Name;
            foreach (string assembly in cacheList)
            {
                bool state;
                string assemblyString;
                int pos = assembly.IndexOf(" (StatusPending)", StringComparison.Ordinal);
                if (pos < 0)
                {
                    assemblyString = assembly;
                    state = false;
                }
                else
                {
                    // Keeps everything before " (StatusPending)". With pos 0
                    // this is an empty string.
                    assemblyString = assembly.Substring(0, pos);
                    state = true;
                }

                bool foundIt = false;
                if (assemblyString.Length > 0)
                {
                    // Lines without a comma are compared by file name; lines with one are compared
                    // by a prefix match on the full name. The result can combine Image and Queue
                    // flags when several lines match.
                    if (assemblyString.IndexOf(',') < 0)
                    {
                        if (string.Equals(Path.GetFileNameWithoutExtension(assemblyString), name, StringComparison.OrdinalIgnoreCase))
                        {
                            foundIt = true;
                        }
                    }
                    else if (assemblyString.StartsWith(fullName, StringComparison.OrdinalIgnoreCase))
                    {
                        foundIt = true;
                    }
                }

                if (foundIt)
                {
                    if (state)
                    {
                        retVal |= NGenCacheState.Queue;
                    }
                    else
                    {
                        retVal |= NGenCacheState.Image;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Removes the native image for the assembly.
        /// </summary>
        /// <param name="assemblyName">AssemblyName of the assembly to remove</param>
        public static void RemoveAssembly(AssemblyName assemblyName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }

            RemoveAssemblyByFullName(assemblyName.FullName);
        }

        /// <summary>
        /// Removes the native image for the assembly.
        /// </summary>
        /// <param name="fileName">Path to assembly for which to remove native image</param>
        public static void RemoveAssembly(string fileName)
        {
            ProcessStartInfo info = new ProcessStartInfo(
                NGenPath,
                string.Format(CultureInfo.InvariantCulture, "uninstall \"{0}\" /silent", Path.GetFileName(fileName)))
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(fileName)
            };

            Process process = Process.Start(info);

            // Wait for ngen to finish
            process.WaitForExit();
        }

        public static void RemoveAssemblyByFullName(string fullName)
        {
            ProcessStartInfo info = new ProcessStartInfo(
                NGenPath,
                string.Format(CultureInfo.InvariantCulture, "uninstall \"{0}\" /silent", fullName))
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };

            Process process = Process.Start(info);

            // Wait for ngen to finish
            process.WaitForExit();
        }

        private static string BuildNGenPath()
        {
            // For example, a system directory of C:\Windows\System32 and runtime 4.0.30319 give
            // C:\Windows\Microsoft.NET\Framework\v4.0.30319\NGen.exe.
            return Path.Combine(
                Path.Combine(
                    Path.Combine(
                        Path.Combine(Path.GetDirectoryName(Environment.SystemDirectory), "Microsoft.NET"),
                        "Framework"),
                    string.Format(CultureInfo.InvariantCulture, "v{0}.{1}.{2}", Environment.Version.Major, Environment.Version.Minor, Environment.Version.Build)),
                "NGen.exe");
        }
    }
}
