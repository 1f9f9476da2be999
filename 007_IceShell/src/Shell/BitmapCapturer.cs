using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IceShell.Apps
{
    /// <summary>
    /// Pictures of browser apps for the current-apps bar. A browser draws in its own window, which
    /// WPF cannot render, so its area is copied from the screen.
    /// </summary>
    internal static class BitmapCapturer
    {
        /// <summary>
        /// The browser's picture; while the browser is hidden (the app is frozen) the picture shown
        /// in its place is used; null when there is neither.
        /// </summary>
        public static RenderTargetBitmap CaptureBitmap(FrameworkElement browser, System.Windows.Controls.Image imageContentPanel)
        {
            if (browser == null || !browser.IsVisible || browser.ActualWidth < 1 || browser.ActualHeight < 1)
            {
                return imageContentPanel != null ? imageContentPanel.Source as RenderTargetBitmap : null;
            }

            try
            {
                Point topLeft = browser.PointToScreen(new Point(0, 0));
                Point bottomRight = browser.PointToScreen(new Point(browser.ActualWidth, browser.ActualHeight));
                int width = (int)Math.Round(bottomRight.X - topLeft.X);
                int height = (int)Math.Round(bottomRight.Y - topLeft.Y);
                if (width < 1 || height < 1)
                {
                    return null;
                }

                using (var bitmap = new System.Drawing.Bitmap(width, height))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen((int)topLeft.X, (int)topLeft.Y, 0, 0, new System.Drawing.Size(width, height));
                    }

                    IntPtr hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        var visual = new DrawingVisual();
                        using (DrawingContext dc = visual.RenderOpen())
                        {
                            dc.DrawImage(source, new Rect(0, 0, width, height));
                        }

                        var rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                        rtb.Render(visual);
                        return rtb;
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
