// Stand-in for the WPF platform part of Caliburn.Micro: WindowManager, which shows a view
// model in a window. The view is found by ViewLocator (XxxView for XxxViewModel) and bound by
// ViewModelBinder; the window's title follows IHaveDisplayName.DisplayName; a model that can
// be activated is activated when shown and deactivated (closed) when its window closes.
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models as windows and dialogs.
    /// </summary>
    public class WindowManager
    {
        private static readonly DependencyProperty IsModalProperty = DependencyProperty.RegisterAttached(
            "IsModal", typeof(bool), typeof(WindowManager), new PropertyMetadata(false));

        /// <summary>
        /// Shows the model in a modal window and returns the window's dialog result once it is
        /// closed.
        /// </summary>
        public virtual bool? ShowDialog(object rootModel)
        {
            Window window = CreateWindow(rootModel, true);
            window.SetValue(IsModalProperty, true);
            return window.ShowDialog();
        }

        /// <summary>
        /// Shows the model in a window and returns at once.
        /// </summary>
        public virtual void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel, false).Show();
        }

        internal static bool IsModal(Window window)
        {
            return (bool)window.GetValue(IsModalProperty);
        }

        /// <summary>
        /// Makes the window for the model: locates its view, puts it in a window, binds it and
        /// ties the model's activation to the window.
        /// </summary>
        protected virtual Window CreateWindow(object rootModel, bool isDialog)
        {
            UIElement view = ViewLocator.LocateForModel(rootModel);
            Window window = EnsureWindow(rootModel, view, isDialog);
            ViewModelBinder.Bind(rootModel, window);

            if (rootModel is IHaveDisplayName && !IsSet(window, Window.TitleProperty))
            {
                window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.TwoWay });
            }

            var activate = rootModel as IActivate;
            if (activate != null)
            {
                window.Loaded += async (s, e) => await activate.ActivateAsync();
            }

            var deactivate = rootModel as IDeactivate;
            if (deactivate != null)
            {
                window.Closed += async (s, e) => await deactivate.DeactivateAsync(true);
            }

            return window;
        }

        /// <summary>
        /// Returns the view itself when it is a window, else a new window holding it, sized to
        /// its content, owned by the active window (so it stays over it and closes with it); a
        /// dialog is centred on it.
        /// </summary>
        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            var window = view as Window;
            if (window == null)
            {
                window = new Window
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight,
                };
                View.SetIsGenerated(window, true);
            }

            Window owner = InferOwnerOf(window);
            window.Owner = owner;
            if (owner != null && isDialog)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window;
        }

        private static Window InferOwnerOf(Window window)
        {
            Application application = Application.Current;
            if (application == null)
            {
                return null;
            }

            foreach (Window candidate in application.Windows)
            {
                if (candidate.IsActive && candidate != window && candidate.IsVisible)
                {
                    return candidate;
                }
            }

            Window main = application.MainWindow;
            return main != null && main != window && main.IsVisible ? main : null;
        }

        private static bool IsSet(DependencyObject element, DependencyProperty property)
        {
            return element.ReadLocalValue(property) != DependencyProperty.UnsetValue;
        }
    }
}
