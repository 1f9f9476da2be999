// Stand-in for Infragistics' DragDropManager (Infragistics.DragDrop): the attached properties
// DragSource and DropTarget that make an element draggable or a drop target.
using System.Windows;

namespace Infragistics.DragDrop
{
    /// <summary>
    /// Attaches a <see cref="Infragistics.DragDrop.DragSource"/> or
    /// <see cref="Infragistics.DragDrop.DropTarget"/> to an element.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly DependencyProperty DragSourceProperty = DependencyProperty.RegisterAttached(
            "DragSource", typeof(DragSource), typeof(DragDropManager),
            new PropertyMetadata(null, OnDragSourceChanged));

        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached(
            "DropTarget", typeof(DropTarget), typeof(DragDropManager));

        public static DragSource GetDragSource(DependencyObject element)
        {
            return (DragSource)element.GetValue(DragSourceProperty);
        }

        public static void SetDragSource(DependencyObject element, DragSource value)
        {
            element.SetValue(DragSourceProperty, value);
        }

        public static DropTarget GetDropTarget(DependencyObject element)
        {
            return (DropTarget)element.GetValue(DropTargetProperty);
        }

        public static void SetDropTarget(DependencyObject element, DropTarget value)
        {
            element.SetValue(DropTargetProperty, value);
        }

        private static void OnDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
            {
                return;
            }

            (e.OldValue as DragSource)?.Detach();
            (e.NewValue as DragSource)?.Attach(element);
        }
    }
}
