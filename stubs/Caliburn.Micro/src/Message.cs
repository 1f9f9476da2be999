// Stand-in for the WPF platform part of Caliburn.Micro: Message.Attach, which ties an element's
// default event to a view-model method from XAML, e.g. cal:Message.Attach="SavePlayList" (a
// button's Click calls SavePlayList()).
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// The Message.Attach attached property.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject element)
        {
            return (string)element.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject element, string value)
        {
            element.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            var message = (e.NewValue as string)?.Trim();
            if (element == null || string.IsNullOrEmpty(message))
            {
                return;
            }

            // "Method" or "Method()".
            if (message.EndsWith("()"))
            {
                message = message.Substring(0, message.Length - 2).Trim();
            }

            ActionInvoker.Attach(element, message);
        }
    }
}
