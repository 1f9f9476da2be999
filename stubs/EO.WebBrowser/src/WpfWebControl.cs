// Stand-in for the EO web browser's WPF control (EO.Wpf.WebControl, XAML
// clr-namespace:EO.Wpf;assembly=EO.WebBrowser.Wpf): shows a WebView in a WPF window.
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace EO.Wpf
{
    /// <summary>
    /// A WPF control showing a <see cref="EO.WebBrowser.WebView"/>.
    /// </summary>
    public class WebControl : ContentControl
    {
        private readonly WindowsFormsHost host = new WindowsFormsHost();
        private EO.WebBrowser.WebView webView;

        public WebControl()
        {
            Content = host;
            WebView = new EO.WebBrowser.WebView();
        }

        /// <summary>
        /// The view shown; setting it shows another view in this control.
        /// </summary>
        public EO.WebBrowser.WebView WebView
        {
            get { return webView; }
            set
            {
                webView = value;
                host.Child = webView?.Browser;
            }
        }
    }
}
