using System.Linq;
using System.Windows.Controls;

namespace IceShell.Apps.MainMenu.TreeView
{
    /// <summary>
    /// Finds the scroll viewer inside a tree view's template.
    /// </summary>
    internal static class TreeViewExtensions
    {
        public static ScrollViewer GetScrollViewer(this System.Windows.Controls.TreeView treeView)
        {
            return UIHelper.FindVisualChildren<ScrollViewer>(treeView, true).FirstOrDefault();
        }
    }
}
