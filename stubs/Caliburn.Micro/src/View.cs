// Stand-in for the WPF platform part of Caliburn.Micro: the View attached properties. View.Model
// shows a view model in a content control (its view is located and bound); IsGenerated marks a
// window the window manager made around a view.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Attached properties tying views to view models.
    /// </summary>
    public static class View
    {
        /// <summary>
        /// The view model to show in a ContentControl; its view is located and bound to it.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        private static readonly DependencyProperty IsGeneratedProperty = DependencyProperty.RegisterAttached(
            "IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        public static object GetModel(DependencyObject element)
        {
            return element.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject element, object value)
        {
            element.SetValue(ModelProperty, value);
        }

        internal static void SetIsGenerated(DependencyObject element, bool value)
        {
            element.SetValue(IsGeneratedProperty, value);
        }

        /// <summary>
        /// A generated window's content, else the view itself.
        /// </summary>
        internal static object GetFirstNonGeneratedView(object view)
        {
            var element = view as DependencyObject;
            if (element != null && (bool)element.GetValue(IsGeneratedProperty))
            {
                var contentControl = element as ContentControl;
                if (contentControl != null)
                {
                    return contentControl.Content;
                }
            }

            return view;
        }

        private static void OnModelChanged(DependencyObject targetLocation, DependencyPropertyChangedEventArgs e)
        {
            var host = targetLocation as ContentControl;
            if (host == null)
            {
                return;
            }

            if (e.NewValue == null)
            {
                host.Content = null;
                return;
            }

            UIElement view = ViewLocator.LocateForModel(e.NewValue);
            ViewModelBinder.Bind(e.NewValue, view);
            host.Content = view;
        }
    }
}
