/*
 * Creates a Windows shortcut by writing a short VBScript that drives WScript.Shell, running it,
 * waiting for it to exit and deleting it. InnerRun catches any exception into FailureException and
 * raises OnComplete in every case, so callers check for failure instead of catching exceptions.
 */
using Ice.Lib.Utilities;
using System;
using System.Diagnostics;
using System.IO;

namespace Ice.Lib.Actions
{
    public sealed class CreateShortcutAction : ActionBase
    {
        readonly string _arguments;
        readonly string _pathLink;
        readonly string _targetPath;

        public CreateShortcutAction(string pathLink, string targetPath, string arguments)
        {
            _pathLink = pathLink;
            _targetPath = targetPath;
            _arguments = arguments;
        }

        protected override void InnerRun()
        {
            try
            {
                CreateShortcut();
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
            }
            OnComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Doubles embedded quotes, which is how a quote is escaped inside a VBScript string
        /// literal; e.g. a"b becomes a""b. Null stays null, and C# concatenation turns it into an
        /// empty string.
        /// </summary>
        static string EscapeScriptString(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        void CreateShortcut()
        {
            // Makes sure the link's folder exists before the script saves the shortcut into it.
            Directory.CreateDirectory(Path.GetDirectoryName(_pathLink));
            // The target's own folder becomes the shortcut's working directory.
            string workingDirectory = Path.GetDirectoryName(_targetPath);

            string[] lines = {
                "set WshShell = WScript.CreateObject(\"WScript.Shell\")",
                "strDesktop = WshShell.SpecialFolders(\"Desktop\")",
                "set oShellLink = WshShell.CreateShortcut(\""+EscapeScriptString(_pathLink)+"\")",
                "oShellLink.TargetPath = \""+EscapeScriptString(_targetPath)+"\"",
                "oShellLink.WindowStyle = 1",
                "oShellLink.WorkingDirectory = \""+EscapeScriptString(workingDirectory)+"\"",
                "oShellLink.Arguments = \""+EscapeScriptString(_arguments)+"\"",
                "oShellLink.Save()"};

           
            // The script goes to a relative file name in the process's current directory and is
            // started through its file association.
            File.WriteAllLines("ShortCutCreator.vbs", lines);

            Process process = Process.Start("ShortCutCreator.vbs");
            // Waits up to int.MaxValue milliseconds so the script file is not deleted while it is
            // still running.
            process.WaitForExit(int.MaxValue);

            File.Delete("ShortCutCreator.vbs");
        }
    }
}
