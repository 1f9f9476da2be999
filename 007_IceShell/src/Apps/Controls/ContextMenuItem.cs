using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IceShell.Apps.Controls
{
    /// <summary>
    /// Menu item whose Tag holds the key used to tell items apart, showing a title and an 18x18
    /// icon.
    /// </summary>
    class ContextMenuItem : MenuItem
    {
        /// <summary>
        /// Constructor for Context Menu Items
        /// </summary>
        /// <param name="key">The key of each context menu</param>
        /// <param name="image">The img filename</param>
        /// <param name="header">The title of the element</param>
        public ContextMenuItem(string key, string image, string header)
        {
            this.Tag = key;
            this.Header = header;
            this.Icon = new Image()
            {
                Source = new BitmapImage(new Uri(UIHelper.IMG_PATH + image)),
                Height = 18,
                Width = 18
            };
        }

    }
}
