using System.Windows;
using Caliburn.Micro;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Base of the DMT's view models: change notification for bound properties, the window
    /// manager that opens further windows, and closing the window that shows the model.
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
        /// Closes the window the window manager showed the model in. A model shown inside
        /// another view (a tab) has no window of its own, and nothing is closed.
        /// </summary>
        protected void _close()
        {
            Window window = this.GetView() as Window;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
