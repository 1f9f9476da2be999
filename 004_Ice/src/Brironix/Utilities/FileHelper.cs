/*
 * Replaces each character that Path.GetInvalidFileNameChars reports on this platform with
 * replacementValue, one character at a time. An empty replacement removes them.
 */
using System.IO;

namespace Brironix.Utilities
{
    public static class FileHelper
    {
        public static string ReplaceInvalidFileNameCharacters(string filename, string replacementValue)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(c.ToString(), replacementValue);
            }

            return filename;
        }
    }
}
