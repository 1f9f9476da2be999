/*
 * A menu leaf that carries the Type, menu ID and path an import needs, along with the description,
 * position, parent folder and sort flag handled by MenuItem.
 */
using System;

namespace Brironix.DMT.UI
{
    public class ImportMenuItem : MenuItem
    {
        public Type Type { get; private set; }
        public string BrironixMenuID { get; private set; }
        public string Path { get; private set; }
        
        public ImportMenuItem(string description, int position, Type type, string brironixMenuID, string path, FolderMenuItem parentFolder, bool sortAlpha)
            : base(description, position, parentFolder, sortAlpha) 
        {
            this.Type = type;
            this.BrironixMenuID = brironixMenuID;
            this.Path = path;
        }
    }
}
