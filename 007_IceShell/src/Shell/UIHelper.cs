using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IceShell.Apps.Controls;

namespace IceShell
{
    /// <summary>
    /// Shell-wide helpers: the running shell, image paths, visual-tree searches, small animations
    /// and timers.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Relative pack path of this assembly's resources, e.g. "/IceShell;component/Themes/Generic.xaml".
        /// </summary>
        public const string Relative_AppURI = "/IceShell;component/";

        /// <summary>
        /// Absolute pack path of the shell's images; an image name is appended to it.
        /// </summary>
        public const string IMG_PATH = "pack://application:,,,/IceShell;component/resources/";

        /// <summary>
        /// The shell control currently shown; set when the shell is created.
        /// </summary>
        public static Shell ShellApp { get; set; }

        /// <summary>
        /// True while one of the shell's dialogs is open.
        /// </summary>
        public static bool IsDialogOpen { get; set; }

        /// <summary>
        /// Opens an http or https address in the system browser, outside the shell; any other
        /// address (a file, a script, a malformed one) is not opened.
        /// </summary>
        public static void OpenWebAddressExternally(string address)
        {
            Uri addressUri;
            if (Uri.TryCreate(address, UriKind.Absolute, out addressUri) &&
                (addressUri.Scheme == Uri.UriSchemeHttp || addressUri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(addressUri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Whether menus animate; follows the user's setting.
        /// </summary>
        public static bool ShowMenuAnimation
        {
            get
            {
                if (BaseApp.SessionMgr == null)
                {
                    return true;
                }

                bool? show = BaseApp.SessionMgr.ShowMenuAnimation;
                return show == null || show.Value;
            }
        }

        /// <summary>
        /// Builds the full path of an image for a colour of the current theme: when the colour's
        /// icons are drawn in the alternate (dark) colour, the image is taken from the dark icon
        /// set, otherwise from the shell's own images.
        /// </summary>
        public static string GetResolvedImagePathForColorName(string imagePath, string imageName, string colorName, bool isHeader)
        {
            if (!string.IsNullOrEmpty(colorName) && BaseApp.SessionMgr != null)
            {
                ColorItem item = BaseApp.SessionMgr.LastColorPalette.GetItem(colorName);
                if (item != null && (isHeader ? item.AlternateHeaderIconColor : item.AlternateIconColor))
                {
                    return imagePath.Replace("/IceShell;", "/IceShell.DarkIcons;") + imageName;
                }
            }

            return imagePath + imageName;
        }

        /// <summary>
        /// Returns an absolute image path: a value that already is an absolute URI is kept, a
        /// plain image name is resolved under IMG_PATH for the colour given.
        /// </summary>
        public static string MakeAbsoluteImagePath(string imageName, string colorName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return imageName;
            }

            if (Uri.TryCreate(imageName, UriKind.Absolute, out Uri uri) && !uri.IsFile)
            {
                return imageName;
            }

            if (Path.IsPathRooted(imageName))
            {
                return new Uri(imageName).AbsoluteUri;
            }

            return GetResolvedImagePathForColorName(IMG_PATH, imageName, colorName, false);
        }

        /// <summary>
        /// Finds the visual children of type T; with recursive, the whole subtree (depth first).
        /// </summary>
        public static List<T> FindVisualChildren<T>(DependencyObject parent, bool recursive) where T : DependencyObject
        {
            var found = new List<T>();
            if (parent == null)
            {
                return found;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    found.Add(typedChild);
                }

                if (recursive)
                {
                    found.AddRange(FindVisualChildren<T>(child, true));
                }
            }

            return found;
        }

        /// <summary>
        /// Finds the nearest visual ancestor of type T; with includeSelf the element itself counts.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject element, bool includeSelf = false) where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }

            DependencyObject current = includeSelf ? element : GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }

                current = GetParent(current);
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(element);
            }

            return LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// True when element is parent itself or lies inside it in the visual tree.
        /// </summary>
        public static bool Contains(DependencyObject parent, DependencyObject element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                if (current == parent)
                {
                    return true;
                }

                current = GetParent(current);
            }

            return false;
        }

        /// <summary>
        /// Finds the control of type T under the mouse or touch point of the input event; obj
        /// gets the element that was hit.
        /// </summary>
        public static T FindHoveredControl<T>(FrameworkElement container, InputEventArgs e, out object obj) where T : DependencyObject
        {
            obj = null;
            Point position;
            if (e is MouseEventArgs mouseArgs)
            {
                position = mouseArgs.GetPosition(container);
            }
            else if (e is TouchEventArgs touchArgs)
            {
                position = touchArgs.GetTouchPoint(container).Position;
            }
            else if (e is StylusEventArgs stylusArgs)
            {
                position = stylusArgs.GetPosition(container);
            }
            else
            {
                position = Mouse.GetPosition(container);
            }

            HitTestResult hit = VisualTreeHelper.HitTest(container, position);
            if (hit == null)
            {
                return null;
            }

            obj = hit.VisualHit;
            return FindVisualParent<T>(hit.VisualHit, true);
        }

        /// <summary>
        /// Decodes image bytes (PNG, JPEG, BMP, ...) into a frozen bitmap; null for no bytes.
        /// </summary>
        public static BitmapSource ConvertByteArrToBitmapSource(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            var image = new BitmapImage();
            using (var stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }

            image.Freeze();
            return image;
        }

        /// <summary>
        /// Picture of a web control for the shell's overlays: its area copied from the screen, as
        /// for the other browser apps.
        /// </summary>
        public static RenderTargetBitmap CaptureBrowserBitmap(FrameworkElement webControl)
        {
            return Apps.BitmapCapturer.CaptureBitmap(webControl, null);
        }

        /// <summary>
        /// Animates the margin of an element to the given thickness over the given seconds.
        /// </summary>
        public static void ChangeMargin(FrameworkElement element, double seconds, Thickness margin)
        {
            var animation = new ThicknessAnimation(element.Margin, margin, Duration(seconds));
            element.BeginAnimation(FrameworkElement.MarginProperty, animation);
        }

        /// <summary>
        /// Moves an element on its canvas to the given left (and top, when given) over the given
        /// seconds.
        /// </summary>
        public static void MoveElement(UIElement element, double seconds, double left, double? top)
        {
            double fromLeft = System.Windows.Controls.Canvas.GetLeft(element);
            var leftAnimation = new DoubleAnimation(double.IsNaN(fromLeft) ? 0 : fromLeft, left, Duration(seconds));
            element.BeginAnimation(System.Windows.Controls.Canvas.LeftProperty, leftAnimation);

            if (top.HasValue)
            {
                double fromTop = System.Windows.Controls.Canvas.GetTop(element);
                var topAnimation = new DoubleAnimation(double.IsNaN(fromTop) ? 0 : fromTop, top.Value, Duration(seconds));
                element.BeginAnimation(System.Windows.Controls.Canvas.TopProperty, topAnimation);
            }
        }

        /// <summary>
        /// Animates the width of an element to the new width over the given seconds.
        /// </summary>
        public static void ResizeElement(FrameworkElement element, double seconds, double newWidth)
        {
            double from = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            var animation = new DoubleAnimation(from, newWidth, Duration(seconds)) { FillBehavior = FillBehavior.Stop };
            element.BeginAnimation(FrameworkElement.WidthProperty, animation);
        }

        /// <summary>
        /// Runs the action once on the dispatcher after the given milliseconds; the returned timer
        /// can stop it before it runs.
        /// </summary>
        public static DispatcherTimerContainingAction SetTimeout(int milliseconds, Action action)
        {
            var timer = new DispatcherTimerContainingAction(action)
            {
                Interval = TimeSpan.FromMilliseconds(milliseconds)
            };
            timer.Start();
            return timer;
        }

        private static Duration Duration(double seconds)
        {
            return new Duration(TimeSpan.FromSeconds(ShowMenuAnimation ? seconds : 0));
        }
    }

    /// <summary>
    /// A one-shot dispatcher timer that runs its action when it fires.
    /// </summary>
    public class DispatcherTimerContainingAction : DispatcherTimer
    {
        public DispatcherTimerContainingAction(Action action)
        {
            Action = action;
            Tick += OnTick;
        }

        public Action Action { get; }

        private void OnTick(object sender, EventArgs e)
        {
            Stop();
            Action?.Invoke();
        }
    }

    /// <summary>
    /// Lets the dispatcher finish pending work before the caller goes on.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Processes the queued dispatcher work down to the given priority (rendering by default),
        /// so what was just changed is drawn.
        /// </summary>
        public static void WaitForPriority(DispatcherPriority priority = DispatcherPriority.Render)
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(state =>
            {
                ((DispatcherFrame)state).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }

    /// <summary>
    /// Tells whether code runs inside a XAML designer.
    /// </summary>
    public static class DesignerModeHelper
    {
        public static bool IsInDesignMode
        {
            get { return System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}
