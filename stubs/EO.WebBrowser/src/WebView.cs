// Stand-in for the EO web browser's WebView (EO.WebBrowser): the browser engine behind a
// WebControl. Here the engine is the system's WebBrowser control (System.Windows.Forms):
// LoadUrl navigates it, EvalScript runs script in the page, and functions registered with
// RegisterJSExtensionFunction are defined on the page's window after each load, calling back
// into .NET through window.external.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace EO.WebBrowser
{
    /// <summary>
    /// A browser engine instance; shown by a WPF or WinForms WebControl.
    /// </summary>
    public class WebView
    {
        private const string UndefinedMarker = "__jsUndefined";

        private readonly Dictionary<string, JSExtInvokeHandler> extensionFunctions = new Dictionary<string, JSExtInvokeHandler>();
        private string requestedUrl = string.Empty;
        private System.Windows.Forms.WebBrowser browser;

        public event EventHandler<LoadCompletedEventArgs> LoadCompleted;

        public event EventHandler<LoadFailedEventArgs> LoadFailed;

        public event EventHandler<NeedClientCertificateEventArgs> NeedClientCertificate;

        public event EventHandler<NewWindowEventArgs> NewWindow;

        /// <summary>
        /// The address of the page shown, or of the one being loaded.
        /// </summary>
        public string Url
        {
            get { return Browser.Url != null ? Browser.Url.ToString() : requestedUrl; }
        }

        /// <summary>
        /// The control that shows the page; the WebControls host it. It is made on first use, on
        /// the thread that shows it: the view itself can be made on any thread.
        /// </summary>
        internal System.Windows.Forms.WebBrowser Browser
        {
            get
            {
                if (browser == null)
                {
                    browser = new System.Windows.Forms.WebBrowser { ScriptErrorsSuppressed = true };
                    browser.ObjectForScripting = new ScriptBridge(this);
                    browser.DocumentCompleted += Browser_DocumentCompleted;
                    browser.NewWindow += Browser_NewWindow;
                }

                return browser;
            }
        }

        /// <summary>
        /// Starts loading the address; LoadCompleted or LoadFailed tells the outcome.
        /// </summary>
        public void LoadUrl(string url)
        {
            requestedUrl = url;
            try
            {
                Browser.Navigate(url);
            }
            catch (Exception ex)
            {
                LoadFailed?.Invoke(this, new LoadFailedEventArgs(ex.Message));
            }
        }

        /// <summary>
        /// Runs the script in the page and returns its value.
        /// </summary>
        public object EvalScript(string script)
        {
            return Browser.Document?.InvokeScript("eval", new object[] { script });
        }

        /// <summary>
        /// Makes window.name(...) in the page call the handler; the handler's ReturnValue is
        /// what the script gets back.
        /// </summary>
        public void RegisterJSExtensionFunction(string name, JSExtInvokeHandler handler)
        {
            extensionFunctions[name] = handler;
            if (Browser.Document != null)
            {
                DefineExtensionFunction(name);
            }
        }

        /// <summary>
        /// Releases the engine; the view cannot be used afterwards.
        /// </summary>
        public void Destroy()
        {
            browser?.Dispose();
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            foreach (string name in extensionFunctions.Keys)
            {
                DefineExtensionFunction(name);
            }

            LoadCompleted?.Invoke(this, new LoadCompletedEventArgs());
        }

        private void Browser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The control does not give the new window's address; a link that opens one is the
            // page's active element.
            string targetUrl = Browser.Document?.ActiveElement?.GetAttribute("href") ?? string.Empty;
            var newView = new WebView();
            var args = new NewWindowEventArgs(newView, targetUrl, null, null);
            NewWindow?.Invoke(this, args);

            // The system window is never opened: an accepted request is shown in the new view.
            e.Cancel = true;
            if (args.Accepted && targetUrl.Length > 0)
            {
                newView.LoadUrl(targetUrl);
            }
            else if (!args.Accepted)
            {
                newView.Destroy();
            }
        }

        private void DefineExtensionFunction(string name)
        {
            string encodedName = new JavaScriptSerializer().Serialize(name);
            EvalScript("window[" + encodedName + "] = function () {"
                + " var args = [];"
                + " for (var i = 0; i < arguments.length; i++) {"
                + "  args.push(arguments[i] === undefined ? { " + UndefinedMarker + ": true } : arguments[i]);"
                + " }"
                + " return window.external.Invoke(" + encodedName + ", JSON.stringify(args));"
                + "};");
        }

        private object Invoke(string name, string argumentsJson)
        {
            JSExtInvokeHandler handler;
            if (!extensionFunctions.TryGetValue(name, out handler))
            {
                return null;
            }

            var parsed = new JavaScriptSerializer().DeserializeObject(argumentsJson) as object[] ?? new object[0];
            var args = new JSExtInvokeArgs(parsed.Select(ToArgument).ToArray());
            handler(this, args);
            return args.ReturnValue;
        }

        private static object ToArgument(object value)
        {
            var dictionary = value as IDictionary<string, object>;
            if (dictionary != null && dictionary.Count == 1 && dictionary.ContainsKey(UndefinedMarker))
            {
                return JSUndefined.Value;
            }

            return value;
        }

        /// <summary>
        /// The object the page reaches as window.external.
        /// </summary>
        [ComVisible(true)]
        public class ScriptBridge
        {
            private readonly WebView owner;

            internal ScriptBridge(WebView owner)
            {
                this.owner = owner;
            }

            public object Invoke(string name, string argumentsJson)
            {
                return owner.Invoke(name, argumentsJson);
            }
        }
    }
}
