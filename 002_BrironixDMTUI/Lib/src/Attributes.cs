using System;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Marks a class as an import that the DMT menu lists. The menu manager reads Menu, Position
    /// and GroupMenu to place it, BrironixMenuID to check the user's menu rights and
    /// RemoveGroupMenus to hide whole group menus.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class DMTImportAttribute : Attribute
    {
        /// <summary>
        /// The import's name as shown in the menu; -Import and playlists find the import by it.
        /// </summary>
        public string Menu { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Folder path under the mode folder, levels separated by '|', e.g. "Sales|Orders".
        /// </summary>
        public string GroupMenu { get; set; }

        /// <summary>
        /// Comma separated positions of the GroupMenu levels after the first.
        /// </summary>
        public string GroupPositions { get; set; }

        /// <summary>
        /// The server menu whose rights decide whether the user may run this import.
        /// </summary>
        public string BrironixMenuID { get; set; }

        /// <summary>
        /// Comma separated group menus to hide.
        /// </summary>
        public string RemoveGroupMenus { get; set; }
    }

    /// <summary>
    /// Hides the import named in Menu when the session's DMT licence type equals DisableIfLicense.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class DMTLicenceAttribute : Attribute
    {
        public string Menu { get; set; }

        public string DisableIfLicense { get; set; }
    }

    /// <summary>
    /// Places an import in the migration tree under "Phase N" and its area folder.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class DMTMigrationImportAttribute : Attribute
    {
        public int Phase { get; set; }

        public string Area { get; set; }

        public int Position { get; set; }
    }
}
