using System;
using System.Windows.Forms;

using EO.WebBrowser;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The client's web browser control: the EO browser control in a Windows Forms control (WPF
	/// pages host it in a WindowsFormsHost), with its page events passed on.
	/// </summary>
	public class LormevexEOBrowserControl : UserControl
	{
		public LormevexEOBrowserControl()
		{
			this.EOBrowserControl = new EO.WinForm.WebControl { Dock = DockStyle.Fill };
			this.Controls.Add(this.EOBrowserControl);

			var view = this.EOBrowserControl.WebView;
			view.LoadCompleted += (sender, e) => this.LoadCompleted?.Invoke(this, e);
			view.LoadFailed += (sender, e) => this.LoadFailed?.Invoke(this, e);
			view.NeedClientCertificate += (sender, e) => this.NeedClientCertificate?.Invoke(this, e);
			view.NewWindow += (sender, e) => this.NewWindowOpened?.Invoke(this, e);
		}

		public event EventHandler<LoadCompletedEventArgs> LoadCompleted;

		public event EventHandler<LoadFailedEventArgs> LoadFailed;

		public event EventHandler<NeedClientCertificateEventArgs> NeedClientCertificate;

		public event EventHandler<NewWindowEventArgs> NewWindowOpened;

		/// <summary>
		/// The browser control shown.
		/// </summary>
		public EO.WinForm.WebControl EOBrowserControl { get; }

		/// <summary>
		/// When false the client's user agent is not sent in a request header.
		/// </summary>
		public bool SetUserAgentInHeader { get; set; } = true;

		/// <summary>
		/// The page shown; setting it loads the page.
		/// </summary>
		public string URL
		{
			get { return this.EOBrowserControl.WebView.Url; }
			set { this.EOBrowserControl.WebView.LoadUrl(value); }
		}
	}
}
