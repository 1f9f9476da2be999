using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Ice.Lib
{
    /// <summary>
    /// Wraps interaction with the GAC
    /// </summary>
    public static class GacHelper
    {
        /// <summary>
        /// Adds an assembly to the GAC
        /// </summary>
        /// <param name="fileName">Path to the assembly to add</param>
        /// <returns>true if the assembly is added, false otherwise</returns>
        public static bool AddAssembly(string fileName)
        {
            // Every cache operation demands the unmanaged-code permission before calling the
            // native assembly cache.
            new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
            NativeMethods.IAssemblyCache gac;
            Marshal.ThrowExceptionForHR(NativeMethods.CreateAssemblyCache(out gac, 0));
            // Any nonzero HRESULT, including success codes other than S_OK, reports false instead
            // of throwing.
            return gac.InstallAssembly(0, fileName, IntPtr.Zero) == 0;
        }

        /// <summary>
        /// Gets the path of an assembly in the GAC
        /// </summary>
        /// <param name="assemblyName">AssemblyName of assembly to query in GAC</param>
        /// <returns>The path of the assembly, if present, null otherwise</returns>
        public static string GetGacAssemblyPath(AssemblyName assemblyName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }

            new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
            NativeMethods.IAssemblyCache gac;
            Marshal.ThrowExceptionForHR(NativeMethods.CreateAssemblyCache(out gac, 0));
            NativeMethods.AssemblyInfo assemblyInfo = new NativeMethods.AssemblyInfo();
            // The path buffer is pre-filled with 1024 characters. Callers may therefore get the
            // path followed by trailing null characters, not a trimmed string.
            assemblyInfo.cchBuf = 1024;
            assemblyInfo.currentAssemblyPath = new string('\0', assemblyInfo.cchBuf);
            // Processor architecture and culture are removed from the name before querying, so the
            // query and uninstall name use fewer fields.
            if (gac.QueryAssemblyInfo(0, GetLessSpecificAssemblyName(assemblyName).FullName, ref assemblyInfo) < 0)
            {
                return null;
            }

            return assemblyInfo.currentAssemblyPath;
        }

        /// <summary>
        /// Determines if an assembly is in the GAC
        /// </summary>
        /// <param name="assemblyName">AssemblyName of assembly to check</param>
        /// <returns>True iff the assembly is in the cache</returns>
        public static bool IsAssemblyInGac(AssemblyName assemblyName)
        {
            return GetGacAssemblyPath(assemblyName) != null;
        }

        /// <summary>
        /// Removes an assembly from the GAC
        /// </summary>
        /// <param name="fileName">Path to the assembly to remove</param>
        /// <returns>true if the assembly is removed, false otherwise</returns>
        public static bool RemoveAssembly(string fileName)
        {
            return RemoveAssembly(AssemblyName.GetAssemblyName(fileName));
        }

        /// <summary>
        /// Removes an assembly from the GAC
        /// </summary>
        /// <param name="assemblyName">AssemblyName of assembly to remove</param>
        /// <returns>true if the assembly is removed, false otherwise</returns>
        public static bool RemoveAssembly(AssemblyName assemblyName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }

            return RemoveAssemblyByFullName(GetLessSpecificAssemblyName(assemblyName).FullName);
        }

        private static AssemblyName GetLessSpecificAssemblyName(AssemblyName assemblyName)
        {
            // Clone keeps the caller's AssemblyName from being changed.
            AssemblyName assemblyNameCopy = (AssemblyName)assemblyName.Clone();
            assemblyNameCopy.ProcessorArchitecture = ProcessorArchitecture.None;
            assemblyNameCopy.CultureInfo = null;
            return assemblyNameCopy;
        }

        private static bool RemoveAssemblyByFullName(string fullName)
        {
            new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
            NativeMethods.IAssemblyCache gac;
            Marshal.ThrowExceptionForHR(NativeMethods.CreateAssemblyCache(out gac, 0));
            uint disposition;
            int hr = gac.UninstallAssembly(0, fullName, IntPtr.Zero, out disposition);
            // Failure HRESULTs throw here, so false is returned only for nonzero success codes.
            Marshal.ThrowExceptionForHR(hr);
            return hr == 0;
        }
    }
}
