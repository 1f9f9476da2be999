/*
 * Base for menu entries with a display text, a numeric position, a parent folder and a tooltip
 * that starts as the text; the position can be changed later, and entries compare by text or by
 * position.
 */
using System;

namespace Brironix.DMT.UI
{
    public abstract class MenuItem : IComparable
    {
        public bool SortAlpha;
        public string Description { get; private set; }
        public int Position { get; private set; }
        public FolderMenuItem ParentFolder { get; private set; }
        
        public string ToolTip { get; set;}

        public void ReorderPosition(int iNewPosition)
        {
            Position = iNewPosition;
        }

        public MenuItem(string description, int position, FolderMenuItem parentFolder, bool sortAlpha)
        {
            Description = description;
            Position = position;
            ParentFolder = parentFolder;
            ToolTip = description;
            SortAlpha = sortAlpha;
        }

        /// <summary>
        /// The calling item's own flag picks the key, text when set and position otherwise; an
        /// object that isn't a menu entry compares as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is MenuItem)
            {
                if (SortAlpha)
                {
                    return Description.CompareTo((obj as MenuItem).Description);
                }
                return Position.CompareTo((obj as MenuItem).Position);
            }
            return 0;
        }
    }
}
