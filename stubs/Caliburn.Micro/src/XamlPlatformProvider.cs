// Stand-in for the WPF platform part of Caliburn.Micro: the platform provider that
// Caliburn.Micro.Core's screens use to reach the UI thread and to close their views.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// The WPF platform: the UI thread is the dispatcher of the thread that made the provider;
    /// views are WPF elements, closed by closing their window.
    /// </summary>
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher;

        public XamlPlatformProvider()
        {
            dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        public bool InDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }

        public bool PropertyChangeNotificationsOnUIThread
        {
            get { return true; }
        }

        public void BeginOnUIThread(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            if (dispatcher.CheckAccess())
            {
                return action();
            }

            return dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public object GetFirstNonGeneratedView(object view)
        {
            return View.GetFirstNonGeneratedView(view);
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                return;
            }

            if (element.IsLoaded)
            {
                handler(element);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                return;
            }

            EventHandler updated = null;
            updated = (s, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// Closes the window of the first view that has one; a modal window gets the dialog
        /// result when one is given.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            return cancellationToken =>
            {
                foreach (object view in views)
                {
                    var window = view as Window ?? (view is DependencyObject ? Window.GetWindow((DependencyObject)view) : null);
                    if (window == null)
                    {
                        continue;
                    }

                    if (dialogResult != null && WindowManager.IsModal(window))
                    {
                        window.DialogResult = dialogResult;
                    }
                    else
                    {
                        window.Close();
                    }

                    break;
                }

                return Task.FromResult(true);
            };
        }
    }
}
