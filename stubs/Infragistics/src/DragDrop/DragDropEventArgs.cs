// Stand-in for Infragistics' drag-and-drop event arguments (Infragistics.DragDrop).
using System;
using System.Windows;

namespace Infragistics.DragDrop
{
    /// <summary>
    /// The element being dragged, the drop target under the pointer (null when there is none)
    /// and the element the drag started on.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(UIElement dragSource, UIElement dropTarget, object originalDragSource)
        {
            DragSource = dragSource;
            DropTarget = dropTarget;
            OriginalDragSource = originalDragSource;
        }

        /// <summary>
        /// The element carrying the DragSource.
        /// </summary>
        public UIElement DragSource { get; }

        /// <summary>
        /// The element carrying the DropTarget the pointer is over.
        /// </summary>
        public UIElement DropTarget { get; }

        /// <summary>
        /// The element that got the mouse press that started the drag.
        /// </summary>
        public object OriginalDragSource { get; }
    }

    /// <summary>
    /// Arguments of an event whose handler can cancel what it announces.
    /// </summary>
    public class DragDropCancelEventArgs : DragDropEventArgs
    {
        public DragDropCancelEventArgs(UIElement dragSource, UIElement dropTarget, object originalDragSource)
            : base(dragSource, dropTarget, originalDragSource)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of DragStart; Cancel stops the drag before it begins.
    /// </summary>
    public class DragDropStartEventArgs : DragDropCancelEventArgs
    {
        public DragDropStartEventArgs(UIElement dragSource, object originalDragSource)
            : base(dragSource, null, originalDragSource)
        {
        }
    }

    /// <summary>
    /// Arguments of DragOver.
    /// </summary>
    public class DragDropMoveEventArgs : DragDropEventArgs
    {
        public DragDropMoveEventArgs(UIElement dragSource, UIElement dropTarget, object originalDragSource)
            : base(dragSource, dropTarget, originalDragSource)
        {
        }
    }

    /// <summary>
    /// Arguments of Drop.
    /// </summary>
    public class DropEventArgs : DragDropEventArgs
    {
        public DropEventArgs(UIElement dragSource, UIElement dropTarget, object originalDragSource)
            : base(dragSource, dropTarget, originalDragSource)
        {
        }
    }
}
