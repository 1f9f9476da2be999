// Stand-in for the EO web browser's WinForms control (EO.WinForm.WebControl): shows a WebView
// in a Windows Forms window.
using System.Windows.Forms;

namespace EO.WinForm
{
    /// <summary>
    /// A Windows Forms control showing a <see cref="EO.WebBrowser.WebView"/>.
    /// </summary>
    public class WebControl : Control
    {
        private EO.WebBrowser.WebView webView;

        public WebControl()
        {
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
                if (webView != null)
                {
                    Controls.Remove(webView.Browser);
                }

                webView = value;
                if (webView != null)
                {
                    webView.Browser.Dock = DockStyle.Fill;
                    Controls.Add(webView.Browser);
                }
            }
        }
    }
}
