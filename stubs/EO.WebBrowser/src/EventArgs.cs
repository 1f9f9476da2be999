// Stand-in for the EO web browser's event arguments and JavaScript-extension types
// (EO.WebBrowser).
using System;

namespace EO.WebBrowser
{
    /// <summary>
    /// Arguments of WebView.LoadCompleted.
    /// </summary>
    public class LoadCompletedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of WebView.LoadFailed: why the page did not load.
    /// </summary>
    public class LoadFailedEventArgs : EventArgs
    {
        public LoadFailedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }

    /// <summary>
    /// Arguments of WebView.NeedClientCertificate: the site asks for a client certificate.
    /// The engine behind this stand-in (the system's WebBrowser control) asks for certificates
    /// itself, so the event is not raised and the choice below has nothing to pass on to.
    /// </summary>
    public class NeedClientCertificateEventArgs : EventArgs
    {
        /// <summary>
        /// Goes on with the request without sending a certificate.
        /// </summary>
        public void ContinueWithoutCertificate()
        {
        }
    }

    /// <summary>
    /// Arguments of WebView.NewWindow: a page asks for a new window. TargetUrl is the address
    /// it is to show (empty when the page gave none); Width/Height the size the page asked for.
    /// A handler that sets Accepted takes the new window's WebView (see WebView) into a window of
    /// its own; otherwise the request is dropped.
    /// </summary>
    public class NewWindowEventArgs : EventArgs
    {
        public NewWindowEventArgs(WebView webView, string targetUrl, int? width, int? height)
        {
            WebView = webView;
            TargetUrl = targetUrl;
            Width = width;
            Height = height;
        }

        public WebView WebView { get; }

        public string TargetUrl { get; }

        public int? Width { get; }

        public int? Height { get; }

        public bool Accepted { get; set; }
    }

    /// <summary>
    /// Handles a call from the page's JavaScript to a function registered with
    /// WebView.RegisterJSExtensionFunction.
    /// </summary>
    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);

    /// <summary>
    /// The arguments the script passed (an object[]: strings, numbers, booleans, null, or
    /// <see cref="JSUndefined"/> for undefined) and the value handed back to it.
    /// </summary>
    public class JSExtInvokeArgs : EventArgs
    {
        public JSExtInvokeArgs(object[] arguments)
        {
            Arguments = arguments;
        }

        public object Arguments { get; }

        public object ReturnValue { get; set; }
    }

    /// <summary>
    /// The JavaScript value undefined.
    /// </summary>
    public sealed class JSUndefined
    {
        internal static readonly JSUndefined Value = new JSUndefined();

        private JSUndefined()
        {
        }
    }
}

namespace EO.WebBrowser.DOM
{
    /// <summary>
    /// Marks the EO.WebBrowser.DOM namespace, which a shell file imports without taking a type
    /// from it; nothing calls this class.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
