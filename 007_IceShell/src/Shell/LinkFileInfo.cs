using System;
using System.IO;
using System.Linq;

namespace IceShell.Apps.Home
{
    /// <summary>
    /// Title and target of a dropped shortcut: an Internet shortcut (.url, its URL= line) or a
    /// shell link (.lnk, resolved through the Windows shell).
    /// </summary>
    internal class LinkFileInfo
    {
        public LinkFileInfo(string fileName)
        {
            Title = System.IO.Path.GetFileNameWithoutExtension(fileName);
            Path = fileName;

            if (string.Equals(System.IO.Path.GetExtension(fileName), ".url", StringComparison.OrdinalIgnoreCase))
            {
                string urlLine = File.ReadAllLines(fileName)
                    .FirstOrDefault(line => line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase));
                if (urlLine != null)
                {
                    Path = urlLine.Substring(4).Trim();
                }
            }
            else
            {
                string target = ResolveShellLink(fileName);
                if (!string.IsNullOrEmpty(target))
                {
                    Path = target;
                }
            }
        }

        public string Title { get; }

        public string Path { get; }

        /// <summary>
        /// Asks the Windows shell for the link's target; without the shell (or for a link it cannot
        /// read) there is no target and the link file itself is used.
        /// </summary>
        private static string ResolveShellLink(string fileName)
        {
            try
            {
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                if (shellType == null)
                {
                    return null;
                }

                dynamic shell = Activator.CreateInstance(shellType);
                var folder = (Shell32.Folder)shell.NameSpace(System.IO.Path.GetDirectoryName(fileName));
                foreach (Shell32.FolderItem item in folder.Items())
                {
                    if (string.Equals(item.Path, fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        dynamic link = item.GetLink;
                        return (string)link.Path;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
