using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Base of the DMT's view models: change notification for bound properties, the window
    /// manager that opens further windows, and closing the window or tab that shows the model.
    /// </summary>
    public abstract class ViewModelBase : ViewAware
    {
        protected DMTWindowManager _windowManager;

        protected ViewModelBase(DMTWindowManager windowManager)
        {
            this._windowManager = windowManager;
        }

        protected void OnPropertyChanged(string name)
        {
            this.NotifyOfPropertyChange(name);
        }

        /// <summary>
        /// Closes the window the window manager showed the model in, or the tab of the tab list
        /// whose tab control holds the model's view.
        /// </summary>
        protected void _close()
        {
            Window window = this.GetView() as Window;
            if (window != null)
            {
                window.Close();
            }
            else
            {
                DependencyObject parent = this.GetView() as DependencyObject;
                while (parent != null && !(parent is TabControl))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                ((parent as TabControl)?.DataContext as TabsViewModel)?.CloseImport(this as ITabViewModel);
            }
        }
    }
}
