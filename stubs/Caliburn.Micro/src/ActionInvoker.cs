// Stand-in for the WPF platform part of Caliburn.Micro: the action behind a view event. When
// the element's event fires, the parameterless method of that name is called on the view model
// (the nearest DataContext, going up from the element, that has the method). A guard property
// Can<Method> (for XxxAsync also CanXxx) on the view model drives the element's IsEnabled.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Caliburn.Micro
{
    internal sealed class ActionInvoker
    {
        private static readonly MethodInfo HandleMethod = typeof(ActionInvoker).GetMethod("Handle", BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly FrameworkElement element;
        private readonly string methodName;

        private ActionInvoker(FrameworkElement element, string methodName)
        {
            this.element = element;
            this.methodName = methodName;
        }

        /// <summary>
        /// Calls the method when the element's default event fires and binds IsEnabled to the
        /// guard property when the view model has one.
        /// </summary>
        internal static void Attach(FrameworkElement element, string methodName)
        {
            EventInfo eventInfo = element.GetType().GetEvent(DefaultEventName(element));
            if (eventInfo == null)
            {
                return;
            }

            var invoker = new ActionInvoker(element, methodName);
            eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, invoker, HandleMethod));

            // The guard is looked up once the element has its view model.
            if (element.DataContext != null)
            {
                invoker.BindGuard();
            }
            else
            {
                DependencyPropertyChangedEventHandler contextChanged = null;
                contextChanged = (s, e) =>
                {
                    if (e.NewValue != null)
                    {
                        element.DataContextChanged -= contextChanged;
                        invoker.BindGuard();
                    }
                };
                element.DataContextChanged += contextChanged;
            }
        }

        /// <summary>
        /// The event that runs an element's action: Click for buttons and menu items,
        /// SelectionChanged for selectors, TextChanged for text boxes, PasswordChanged for
        /// password boxes, MouseLeftButtonUp otherwise.
        /// </summary>
        private static string DefaultEventName(FrameworkElement element)
        {
            if (element is ButtonBase || element is MenuItem)
            {
                return "Click";
            }

            if (element is Selector)
            {
                return "SelectionChanged";
            }

            if (element is TextBox)
            {
                return "TextChanged";
            }

            if (element is PasswordBox)
            {
                return "PasswordChanged";
            }

            return "MouseLeftButtonUp";
        }

        private void BindGuard()
        {
            if (BindingOperations.IsDataBound(element, UIElement.IsEnabledProperty))
            {
                return;
            }

            object target = FindTarget();
            if (target == null)
            {
                return;
            }

            PropertyInfo guard = target.GetType().GetProperty("Can" + methodName);
            if (guard == null && methodName.EndsWith("Async", StringComparison.Ordinal))
            {
                guard = target.GetType().GetProperty("Can" + methodName.Substring(0, methodName.Length - "Async".Length));
            }

            if (guard != null && guard.PropertyType == typeof(bool))
            {
                element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Source = target, Mode = BindingMode.OneWay });
            }
        }

        private object FindTarget()
        {
            DependencyObject current = element;
            while (current != null)
            {
                var frameworkElement = current as FrameworkElement;
                object context = frameworkElement?.DataContext;
                if (context != null && GetMethod(context) != null)
                {
                    return context;
                }

                current = frameworkElement?.Parent ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
            }

            return null;
        }

        private MethodInfo GetMethod(object target)
        {
            return target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
        }

        private async void Handle(object sender, EventArgs e)
        {
            object target = FindTarget();
            if (target == null)
            {
                return;
            }

            object result = GetMethod(target).Invoke(target, null);
            var task = result as Task;
            if (task != null)
            {
                // A failed Task action is logged, as a coroutine's error is, and the program goes on.
                try
                {
                    await task;
                }
                catch (Exception ex)
                {
                    LogManager.GetLog(typeof(ActionInvoker)).Error(ex);
                }
            }
        }
    }
}
