/*
 * Hosts a Windows Forms WebBrowser as a shell app. The two-argument constructor wires up the
 * shell, the Navigated handler and an EddExternal scripting object, then navigates to the given
 * source. Title is the page title read after each navigation, Key is built from the source, and
 * Snapshot renders the browser into a WPF bitmap through CaptureBrowserBitmap. SetSilentMode
 * separately reaches the native browser behind a WPF WebBrowser through its document's COM service
 * provider and turns on its Silent property.
 */
using System;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows;

namespace IceShell
{
    /// <summary>
    /// Browser running inside Shell application, can navigate to a Html5... or local URI
    /// </summary>
    public partial class BrowserApp : BaseApp, IHWnd
    {
        public const string KEY = "browser";

        #region Private vars
        private string title = "";
        private string key;
        #endregion

        /// <summary>
        /// This constructor leaves key null and sets no scripting object.
        /// </summary>
        public BrowserApp()
        {
            InitializeComponent();

            Browser.Navigated += new WebBrowserNavigatedEventHandler(Browser_Navigated);
        }

        public BrowserApp(Shell shell, string src)
        {
            InitializeComponent();
            // ShellApp is set before EddExternal is created, because the EddExternal constructor
            // reads the shell from this app.
            ShellApp = shell;
            Browser.Navigated += new WebBrowserNavigatedEventHandler(Browser_Navigated);
            Browser.ObjectForScripting = new EddExternal(this);
            // Example: the source abc gives the key browser~abc.
            key = BrowserApp.KEY + "~" + src;
            // new Uri throws for relative or malformed sources; the exception is swallowed, so the
            // browser stays unnavigated while the key is still set.
            try
            {
                Browser.Navigate(new Uri(src));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Below IOleServiceProvider interface is for the webbrowser to not to show any script errors.
        /// </summary>
        /// <param name="browser"></param>
        /// <returns></returns>
        public static void SetSilentMode(System.Windows.Controls.WebBrowser browser)
        {
            if (browser == null)
                return;

            try
            {
                // Before a document is loaded, Document is null, so the cast gives null and
                // nothing is done.
                IOleServiceProvider sp = browser.Document as IOleServiceProvider;

                if (sp != null)
                {
                    // Local guid
                    Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                    Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                    object webBrowser = null;

                    sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);

                    if (webBrowser != null)
                    {
                        // The returned IDispatch object is used late-bound: PutDispProperty writes
                        // true into its Silent property.
                        webBrowser.GetType().InvokeMember
                              (
                              "Silent",
                              System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty,
                              null,
                              webBrowser,
                              new object[] { true }
                              );
                    }
                }
            }
            catch (Exception ex)
            {
                // Any COM or reflection failure goes to the trace provider instead of being
                // thrown.
                Ice.Lib.TraceProvider.TraceCatchException(ex);
            }
        }

        #region Private Methods

        void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {            
            try
            {
                // Runs on every navigation; if reading fails, title keeps its previous value.
                Browser.ScriptErrorsSuppressed = true;
                title = Browser.DocumentTitle;
            }
            catch (Exception) { }

            // The bar tile, when one is set, is reset after each navigation.
            if (CurrentBarTile != null) CurrentBarTile.Reset();
        }

        #endregion

        #region Base properties and methods

        public override string Title
        {
            get { return title; }
        }

        public override string Key
        {
            get { return key; }
        }

        public override bool HasChangeCompanyLink
        {
            get { return false; }
        }

        public override RenderTargetBitmap Snapshot
        {
            get
            {
                // Null when the browser has no size or when rendering fails.
                return CaptureBrowserBitmap(Browser);
            }
        }

        #endregion

        /// <summary>
        /// Small utility to capture WebBrowser screenshot minus split second flickering
        /// </summary>
        /// <param name="browser"></param>
        public static RenderTargetBitmap CaptureBrowserBitmap(System.Windows.Forms.WebBrowser browser)
        {
            int width = System.Convert.ToInt32(browser.Width);
            int height = System.Convert.ToInt32(browser.Height);
            // A zero or negative size would make the GDI bitmap constructor throw, so null is
            // returned instead.
            if (width <= 0 || height <= 0)
                return null;

            // Capture the screenshot, then draw it into the form.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            browser.DrawToBitmap(
                 bitmap, new System.Drawing.Rectangle(0, 0, width, height));
           
            // Convert the Bitmap to a WPF bitmap
            var image = new BitmapImage();
            var memStream = new System.IO.MemoryStream();
            // The GDI bitmap is encoded as PNG into memory so that WPF can decode it into a
            // BitmapImage of the same pixel size.
            bitmap.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream positioned at its end; rewinding lets the decoder read from
            // the start.
            memStream.Seek(0, System.IO.SeekOrigin.Begin);
            image.BeginInit();
            image.StreamSource = memStream;
            image.DecodePixelHeight = height;
            image.DecodePixelWidth = width;
            image.EndInit();
            // Freezing makes the decoded image read-only, so it can be used across threads.
            image.Freeze();

            // Assign the WPF bitmap to an Image control
            var bmpImage = new System.Windows.Controls.Image
            {
                Width = width,
                Height = height,
                Source = image
            };

            // The image is drawn into a DrawingVisual at the browser's size and then rendered into
            // a 96 DPI RenderTargetBitmap; an 800 by 600 browser gives an 800 by 600 result.
            DrawingVisual drawVis = new DrawingVisual();
            DrawingContext dc = drawVis.RenderOpen();
            dc.DrawImage(bmpImage.Source,
                        new Rect(new Size(width, height)));
            dc.Close();

            RenderTargetBitmap rtb = null;
            // Rendering errors are swallowed and leave rtb null.
            try
            {
                if (bmpImage.Width > 0 && bmpImage.Height > 0)
                {
                    rtb = new RenderTargetBitmap(
                        (int)bmpImage.Width, (int)bmpImage.Height, 96, 96, PixelFormats.Default);
                    rtb.Render(drawVis);
                }
            }
            catch {}

            return rtb;
            
        }

        #region IHWnd
        /// <summary>
        /// These IHWnd members hand out the image and the panel declared in the XAML.
        /// </summary>
        public Image GetContentImage()
        {
            return ImageContentPanel;
        }

        public Grid GetContentPanel()
        {
            return ContentPanel;
        }
        #endregion   

        /// <summary>
        /// Below interface is to set silent mode for the browser, to an extent not to show
        /// any script errors
        /// </summary>
        [System.Runtime.InteropServices.ComImport,
        System.Runtime.InteropServices.Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
        System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as the int result instead of turning failures into
            /// exceptions.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            int QueryService(
            [System.Runtime.InteropServices.In] ref Guid guidService,
            [System.Runtime.InteropServices.In] ref Guid riid,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]  out object ppvObject);
        }
    }
}
