/*
 * Declares the Win32 calls for moving a file at restart and for working with the global assembly
 * cache through fusion.dll. CreateAssemblyCache returns an IAssemblyCache COM interface. Because
 * of PreserveSig, its methods return HRESULT codes instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace Ice.Lib
{
    /// <summary>
    /// Win32 declarations: the fusion assembly cache (GAC) and MoveFileEx.
    /// </summary>
    internal static class NativeMethods
    {
        [Flags]
        internal enum MoveFileFlags
        {
            /// <summary>
            /// With this flag, MoveFileEx only schedules the move, which happens at the next
            /// restart.
            /// </summary>
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004
        }

        /// <summary>
        /// SetLastError lets a caller read the Win32 error with Marshal.GetLastWin32Error when the
        /// call returns false.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        [DllImport("fusion.dll")]
        internal static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, int dwReserved);

        /// <summary>
        /// Sequential layout keeps the fields in the order the native structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct AssemblyInfo
        {
            public int cbAssemblyInfo;
            public int assemblyFlags;
            public long assemblySizeInKB;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string currentAssemblyPath;
            public int cchBuf;
        }

        /// <summary>
        /// COM binds these methods by position in the interface, so their order must not change.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
        internal interface IAssemblyCache
        {
            [PreserveSig]
            int UninstallAssembly(int flags, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, IntPtr refData, out uint disposition);

            [PreserveSig]
            int QueryAssemblyInfo(int flags, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, ref AssemblyInfo assemblyInfo);

            // Slot kept for the interface layout (CreateAssemblyCacheItem).
            [PreserveSig]
            int CreateAssemblyCacheItem(int flags, IntPtr reserved, out IntPtr assemblyItem, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName);

            // Slot kept for the interface layout (CreateAssemblyScavenger).
            [PreserveSig]
            int CreateAssemblyScavenger(out IntPtr assemblyScavenger);

            /// <summary>
            /// Returns an HRESULT, where zero means success.
            /// </summary>
            [PreserveSig]
            int InstallAssembly(int flags, [MarshalAs(UnmanagedType.LPWStr)] string manifestFilePath, IntPtr refData);
        }
    }
}
