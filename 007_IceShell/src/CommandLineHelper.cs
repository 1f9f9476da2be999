/*
 * Wraps two Windows calls: splitting a command line into arguments using the shell's parsing
 * rules, and launching a command line as a new process. GetFileFromCommandLine builds on the
 * splitter. It rejoins leading arguments with single spaces until the joined text names an
 * existing file, which recovers an unquoted path that contains blanks. If no prefix matches or any
 * step throws, it returns the input unchanged. StartCommandLine hands the text to CreateProcess
 * and throws Win32Exception when the launch fails.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace IceShell
{
    public class CommandLineHelper
    {

        [DllImport("kernel32.dll", EntryPoint = "CreateProcess", SetLastError = true)]
        private static extern bool CreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("shell32.dll", SetLastError = true)]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        public static string[] CommandLineToArgs(string commandLine)
        {
            int argc;
            // CommandLineToArgvW returns one unmanaged block holding argc pointers to UTF-16
            // strings; a zero pointer signals failure, and the Win32Exception picks up the last
            // error recorded through SetLastError.
            var argv = CommandLineToArgvW(commandLine, out argc);
            if (argv == IntPtr.Zero)
                throw new Win32Exception();
            try
            {
                var args = new string[argc];
                for (var i = 0; i < args.Length; i++)
                {
                    // Entries are pointer-sized, so entry i sits at byte offset i * IntPtr.Size,
                    // for example offset 16 for i = 2 in a 64-bit process.
                    var p = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
                    args[i] = Marshal.PtrToStringUni(p);
                }

                return args;
            }
            finally
            {
                // Every string is copied into managed memory before this runs, and finally
                // releases the block whether copying succeeds or throws.
                Marshal.FreeHGlobal(argv);
            }
        }

        /// <summary>
        /// Handles filenames with blanks in commandline with no quotes
        /// </summary>
        /// <param name="commandLine"></param>
        /// <returns></returns>
        static public string GetFileFromCommandLine(string commandLine)
        {
            string filename = "";
            try
            {
                string temp = "";
                string separator = "";

                var splitCommandLine = CommandLineToArgs(commandLine);
                foreach (var cmdLinePart in splitCommandLine)
                {
                    // Example: "C:\My Docs\a.txt" splits into "C:\My" and "Docs\a.txt"; "C:\My" is
                    // not a file, then "C:\My Docs\a.txt" is, so it is returned. Runs of spaces
                    // come back as one, so a path containing two adjacent spaces is never matched.
                    temp = temp + separator + cmdLinePart;
                    if (System.IO.File.Exists(temp))
                    {
                        filename = temp;
                        break;
                    }

                    // Add a space to the betweeen commandline parts.  CommandLineToArgs will remove extra spaces
                    separator = " ";

                }

            }
            catch (Exception)
            {
                // Just eat it -- Substitute with original data
            }

            // In case it fails just substitute with original data
            if (filename == "")
            {
                filename = commandLine;
            }

            return filename;
        }

        static public void StartCommandLine(string commandLine)
        {
            var startupInfo = new STARTUPINFO();
            var procInfo = new PROCESS_INFORMATION();

            // With a null application name CreateProcess takes the program from the first token of
            // commandLine; null environment and directory mean the new process uses the caller's.
            if (!CreateProcess(null, commandLine, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref startupInfo, out procInfo))
                throw new Win32Exception();
        }


        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        public struct STARTUPINFO
        {
            public uint cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }
    }
}
