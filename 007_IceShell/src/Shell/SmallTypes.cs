using System;
using System.Windows.Controls;
using IceShell.Apps;

namespace IceShell
{
    /// <summary>
    /// The app whose tile was added to or removed from the current-apps bar.
    /// </summary>
    public class CurrentBarTileArgs : EventArgs
    {
        public CurrentBarTileArgs(BaseApp app)
        {
            App = app;
        }

        public BaseApp App { get; }
    }

    /// <summary>
    /// A change of the recently used menu list: what happened and, for an added entry, which menu.
    /// </summary>
    public class HistoryChangeEventArgs : EventArgs
    {
        public HistoryAction Action { get; set; }

        public string MenuId { get; set; }

        public string MenuDescription { get; set; }
    }

    /// <summary>
    /// An element that can be dragged by a gesture; tells whether it may be dragged and whether a
    /// scroller inside it takes the gesture instead.
    /// </summary>
    internal interface IDraggableObject
    {
        bool IsDraggable();

        bool HasInnerScroller();

        bool IsInnerScroller(ScrollViewer scroller);
    }

    /// <summary>
    /// The dock area an app is hosted in; an app shown in the shell's own content area has none.
    /// </summary>
    public class DockManager
    {
    }

    /// <summary>
    /// The WinForms host of the WPF shell inside the menu form.
    /// </summary>
    public class WinformsControlHost : System.Windows.Forms.Integration.ElementHost
    {
    }
}
