/*
 * Tests whether a directory accepts new files by creating a randomly named file that is deleted on
 * close. A missing directory or denied access gives false; other IO errors propagate.
 */
using System.IO;

namespace Brironix.Utilities
{
    public static class DirectoryHelper
    {
        public static bool IsWritable(string path)
        {
            try
            {
                using (var f = System.IO.File.Create(System.IO.Path.Combine(path, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                return false;
            }
        }
    }
}
