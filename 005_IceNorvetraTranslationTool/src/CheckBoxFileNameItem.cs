using System.IO;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// An entry of the project list: shows the project file name followed by its folder.
    /// </summary>
    public class CheckBoxFileNameItem
    {
        public CheckBoxFileNameItem(string filePath)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public override string ToString()
        {
            return Path.GetFileName(this.FilePath) + " (" + Path.GetDirectoryName(this.FilePath) + ")";
        }
    }
}
