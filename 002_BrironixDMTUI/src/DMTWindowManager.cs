/*
 * Adjusts each window that Caliburn.Micro's WindowManager builds for a view model, based on the
 * interfaces the model implements, before handing the window back to be shown.
 */
using System.Windows;
using Caliburn.Micro;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Opens the DMT's windows: sizes them from IHaveDefaultWidth/IHaveDefaultHeight, fixes the
    /// size of IDialogWindowViewModel dialogs, runs
    /// IAutoRun models once their window is loaded and asks IHandleWindowClosing models before a
    /// window closes.
    /// </summary>
    public class DMTWindowManager : WindowManager
    {
        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            Window window = base.EnsureWindow(model, view, isDialog);

            var width = model as IHaveDefaultWidth;
            var height = model as IHaveDefaultHeight;
            if (width != null && width.Width > 0)
            {
                // A positive width alone lets the content set the height. For example, Width 600
                // with no height gives a window 600 wide and as tall as its content; with both
                // sizes set, sizing is manual.
                window.SizeToContent = height != null && height.Height > 0 ? SizeToContent.Manual : SizeToContent.Height;
                window.Width = width.Width;
            }
            if (height != null && height.Height > 0)
            {
                // A height alone lets the width follow the content; with both sizes positive this
                // again gives Manual.
                window.SizeToContent = width != null && width.Width > 0 ? SizeToContent.Manual : SizeToContent.Width;
                window.Height = height.Height;
            }

            if (model is IDialogWindowViewModel)
            {
                window.ResizeMode = ResizeMode.NoResize;
                window.ShowInTaskbar = false;
            }

            var autoRun = model as IAutoRun;
            if (autoRun != null)
            {
                window.Loaded += (s, e) => autoRun.AutoRun();
            }

            var closing = model as IHandleWindowClosing;
            if (closing != null)
            {
                // When AllowClose returns false, the close is cancelled and the window stays open.
                window.Closing += (s, e) => e.Cancel = !closing.AllowClose();
            }

            return window;
        }
    }
}
