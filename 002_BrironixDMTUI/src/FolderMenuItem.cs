using System.Collections.Generic;
using System.ComponentModel;

namespace Brironix.DMT.UI
{
    public class FolderMenuItem : MenuItem, INotifyPropertyChanged
    {
        /// <summary>
        /// A plain List sends no change notice, so after adding or removing items call
        /// ReloadChildren to refresh a bound tree.
        /// </summary>
        public List<MenuItem> Children { get; private set; }
        /// <summary>
        /// Starts as an empty handler so ReloadChildren can raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (s, e) => { };

        public FolderMenuItem(string description, int position, FolderMenuItem parentFolder, bool sortAlpha)
            : base(description, position, parentFolder, sortAlpha)
        {
            this.Children = new List<MenuItem>();
        }

        // Keeping is as a method to make sure we don't automatically raise this event elsewhere.
        public void ReloadChildren()
        {
            // Write the child reference to a temp value. 
            var temp = Children;

            // Set the value to an empty array of MenuItem.
            Children = new List<MenuItem>(0);

            // Raise the PropertyChanged event. This is super hacky, but does force WPF to
            // rebind to the refreshed object.
            PropertyChanged(this, new PropertyChangedEventArgs("Children"));

            // Return the original value to the Children reference.
            Children = temp;
            
            // Raise the changed event again to reload everything nested.
            PropertyChanged(this, new PropertyChangedEventArgs("Children"));
        }
    }
}
