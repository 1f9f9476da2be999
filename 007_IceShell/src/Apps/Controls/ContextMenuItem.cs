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
        /// <param name="imgStr">The img filename</param>
        /// <param name="titleStr">The title of the element</param>
        public ContextMenuItem(string key, string imgStr, string titleStr)
        {
            this.Tag = key;
            this.Header = titleStr;
            this.Icon = new Image()
            {
                Source = new BitmapImage(new Uri(UIHelper.IMG_PATH + imgStr)),
                Height = 18,
                Width = 18
            };
        }

    }
}
