// Stand-in for Infragistics' DropTarget (Infragistics.DragDrop): marks an element as a place a
// dragged element may be dropped on.
using System.Windows;

namespace Infragistics.DragDrop
{
    /// <summary>
    /// Set on an element with DragDropManager.DropTarget.
    /// </summary>
    public class DropTarget : DependencyObject
    {
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.Register(
            "IsDropTarget", typeof(bool), typeof(DropTarget), new PropertyMetadata(true));

        public bool IsDropTarget
        {
            get { return (bool)GetValue(IsDropTargetProperty); }
            set { SetValue(IsDropTargetProperty, value); }
        }
    }
}
