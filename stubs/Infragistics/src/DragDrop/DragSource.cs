// Stand-in for Infragistics' DragSource (Infragistics.DragDrop): makes the element it is set on
// draggable with the mouse and reports the drag (start, entering/leaving/over drop targets,
// drop, end) through its events. The drag is followed with mouse capture; a drop target is the
// nearest element under the pointer that carries a DropTarget with IsDropTarget set.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.DragDrop
{
    /// <summary>
    /// Set on an element with DragDropManager.DragSource.
    /// </summary>
    public class DragSource : DependencyObject
    {
        public static readonly DependencyProperty IsDraggableProperty = DependencyProperty.Register(
            "IsDraggable", typeof(bool), typeof(DragSource), new PropertyMetadata(true));

        private UIElement element;
        private Point? pressPoint;
        private object originalDragSource;
        private bool dragging;
        private UIElement currentTarget;

        public bool IsDraggable
        {
            get { return (bool)GetValue(IsDraggableProperty); }
            set { SetValue(IsDraggableProperty, value); }
        }

        public event EventHandler<DragDropStartEventArgs> DragStart;

        public event EventHandler<DragDropCancelEventArgs> DragEnter;

        public event EventHandler<DragDropEventArgs> DragLeave;

        public event EventHandler<DragDropMoveEventArgs> DragOver;

        public event EventHandler<DropEventArgs> Drop;

        public event EventHandler<DragDropEventArgs> DragEnd;

        internal void Attach(UIElement target)
        {
            element = target;
            element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove += Element_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp += Element_PreviewMouseLeftButtonUp;
            element.LostMouseCapture += Element_LostMouseCapture;
        }

        internal void Detach()
        {
            if (element == null)
            {
                return;
            }

            element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= Element_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= Element_PreviewMouseLeftButtonUp;
            element.LostMouseCapture -= Element_LostMouseCapture;
            element = null;
        }

        private void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pressPoint = e.GetPosition(element);
            originalDragSource = e.OriginalSource;
        }

        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                MoveOver(e);
                return;
            }

            if (pressPoint == null || e.LeftButton != MouseButtonState.Pressed || !IsDraggable)
            {
                return;
            }

            Vector moved = e.GetPosition(element) - pressPoint.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var start = new DragDropStartEventArgs(element, originalDragSource);
            DragStart?.Invoke(this, start);
            if (start.Cancel)
            {
                pressPoint = null;
                return;
            }

            // Nothing follows the pointer during a drag in this stub, unlike Infragistics, which
            // shows an image of the dragged element or its DragTemplate.
            dragging = true;
            currentTarget = null;
            element.CaptureMouse();
            MoveOver(e);
        }

        private void Element_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            pressPoint = null;
            if (!dragging)
            {
                return;
            }

            UIElement target = currentTarget;
            if (target != null)
            {
                Drop?.Invoke(this, new DropEventArgs(element, target, originalDragSource));
            }

            EndDrag(target);
            e.Handled = true;
        }

        private void Element_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                EndDrag(currentTarget);
            }
        }

        private void EndDrag(UIElement target)
        {
            dragging = false;
            currentTarget = null;
            if (element.IsMouseCaptured)
            {
                element.ReleaseMouseCapture();
            }

            DragEnd?.Invoke(this, new DragDropEventArgs(element, target, originalDragSource));
        }

        private void MoveOver(MouseEventArgs e)
        {
            UIElement target = FindDropTarget(e);
            if (target != currentTarget)
            {
                if (currentTarget != null)
                {
                    DragLeave?.Invoke(this, new DragDropEventArgs(element, currentTarget, originalDragSource));
                }

                currentTarget = null;
                if (target != null)
                {
                    var enter = new DragDropCancelEventArgs(element, target, originalDragSource);
                    DragEnter?.Invoke(this, enter);
                    // A cancelled enter refuses the target.
                    if (!enter.Cancel)
                    {
                        currentTarget = target;
                    }
                }
            }

            DragOver?.Invoke(this, new DragDropMoveEventArgs(element, currentTarget, originalDragSource));
        }

        /// <summary>
        /// Only IsDropTarget decides a target in this stub, unlike Infragistics, which also
        /// requires the source's DragChannels to match the target's DropChannels.
        /// </summary>
        private UIElement FindDropTarget(MouseEventArgs e)
        {
            var root = PresentationSource.FromVisual(element)?.RootVisual as UIElement;
            if (root == null)
            {
                return null;
            }

            HitTestResult hit = VisualTreeHelper.HitTest(root, e.GetPosition(root));
            DependencyObject current = hit?.VisualHit;
            while (current != null)
            {
                DropTarget dropTarget = DragDropManager.GetDropTarget(current);
                if (dropTarget != null && dropTarget.IsDropTarget && current is UIElement)
                {
                    return (UIElement)current;
                }

                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }

            return null;
        }
    }
}
