using System;

namespace IceShell.Apps.Layout
{
    /// <summary>
    /// Event Argument used to indicate a switch between layout contexts
    /// </summary>
    public class PublishedLayoutEventArgs : EventArgs
    {
        /// <summary>
        /// LayoutId names the layout being switched to; ReplaceFavorites asks the handler to swap
        /// favourites as well.
        /// </summary>
        public string LayoutId { get; set; }
        public bool ReplaceFavorites { get; set; }
    }
}
