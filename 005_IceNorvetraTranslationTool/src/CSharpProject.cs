using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Ice.Tool
{
    /// <summary>
    /// An SDK-style C# project file, read for the source files it compiles.
    /// </summary>
    public class CSharpProject
    {
        private string projectPath;

        public CSharpProject(string projectPath)
        {
            this.projectPath = projectPath;
        }

        /// <summary>
        /// The files the SDK compiles by default: every file under the project folder except those
        /// under bin and obj, plus Compile Include items, less Compile Remove items. Paths are full.
        /// </summary>
        public IEnumerable<string> ResolveSourceFiles()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(this.projectPath));
            XmlDocument document = new XmlDocument();
            document.Load(this.projectPath);

            List<string> files = new List<string>();
            foreach (string file in Directory.GetFiles(folder, "*.cs", SearchOption.AllDirectories))
            {
                string relative = file.Substring(folder.Length + 1);
                string first = relative.Split(Path.DirectorySeparatorChar)[0];
                if (first != "bin" && first != "obj")
                {
                    files.Add(file);
                }
            }
            foreach (XmlElement include in document.SelectNodes("Project/ItemGroup/Compile[@Include]"))
            {
                foreach (string file in this.match(folder, include.GetAttribute("Include")))
                {
                    if (!files.Contains(file))
                    {
                        files.Add(file);
                    }
                }
            }
            foreach (XmlElement remove in document.SelectNodes("Project/ItemGroup/Compile[@Remove]"))
            {
                foreach (string file in this.match(folder, remove.GetAttribute("Remove")))
                {
                    files.Remove(file);
                }
            }
            return files;
        }

        /// <summary>
        /// Files under the folder that a semicolon-separated list of MSBuild patterns names
        /// ("*" within a folder name, "**" across folders).
        /// </summary>
        private IEnumerable<string> match(string folder, string patterns)
        {
            List<string> found = new List<string>();
            string[] all = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            foreach (string pattern in patterns.Split(';'))
            {
                string p = pattern.Trim().Replace('\\', '/');
                if (p.Length == 0)
                {
                    continue;
                }
                string regex = "^" + Regex.Escape(p).Replace(@"\*\*/", "(.*/)?").Replace(@"\*\*", ".*").Replace(@"\*", "[^/]*").Replace(@"\?", "[^/]") + "$";
                foreach (string file in all)
                {
                    string relative = file.Substring(folder.Length + 1).Replace('\\', '/');
                    if (Regex.IsMatch(relative, regex, RegexOptions.IgnoreCase))
                    {
                        found.Add(file);
                    }
                }
            }
            return found;
        }
    }
}
