using System;
using Microsoft.Win32;
using IceShell.Resources;

namespace IceShell.Apps.Layout
{
    /// <summary>
    /// Class that allows export of shell layout
    /// </summary>
    class LayoutExporter
    {
        /// <summary>
        /// Browses for a location to save the layout file to.
        /// </summary>
        /// <param name="exportFileName">Name of the source layout file (in order to set the filename/path for the destination file)</param>
        /// <returns></returns>
        internal static string BrowseForExportFileLocation(string exportFileName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // Filename for file to be exported (shows up in the appropriate box)
            if (!String.IsNullOrWhiteSpace(exportFileName))
            {
                saveFileDialog.FileName = exportFileName.Trim();
                // Strips the file name from the full name to get its folder. Replace removes every
                // occurrence, so a folder containing the same text would be altered too.
                saveFileDialog.InitialDirectory = saveFileDialog.FileName.Replace(saveFileDialog.SafeFileName, "");
            }
            saveFileDialog.CheckFileExists = false;
            // The file may be new, but its folder must already exist.
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.Title = Strings.Layout_Export;
            
            // Note: filter syntax cannot have multiple parenthesized items.  It must always be: User legible string | Filter; 
            // ... then (for multiple filters) | "User legible string" | Filter... where other filters are separated with a semicolon.
            saveFileDialog.Filter = Strings.Layout_Files + " (*.layout;*.xml)|*.layout;*.xml";
            // Restores the process working directory after the dialog closes.
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.OverwritePrompt = true;

            // ShowDialog returns bool?, so comparing with true treats both cancel and null as no
            // choice, which returns null.
            if (saveFileDialog.ShowDialog() == true)
            {
                return saveFileDialog.FileName;
            }
            
            return null;
        }

    }
}
