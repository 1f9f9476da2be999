namespace Brironix.DMT.UI.Utilities
{
    using System;
    using System.IO;

    internal static class UIConstants
    {
        /// <summary>
        /// Per-user roaming folder, such as %APPDATA%\Brironix DMT on Windows.
        /// </summary>
        public readonly static string AppSettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brironix DMT");
        public readonly static string AppSettingsFileName = "DMT.ConfigAppSettings";
    }

}
