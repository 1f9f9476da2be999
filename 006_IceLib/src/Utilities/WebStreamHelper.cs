/*
 * StreamHelperBase for http, https and ftp URIs, built on WebClient and WebRequest. It cannot
 * prompt for credentials or test existence, and it uses any Credentials set on it when opening or
 * copying. It sorts WebExceptions by FTP or HTTP status into access failures or missing files, and
 * falls back to a probe request when the status does not say the file is missing.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Ice.Lib.Utilities
{
	public class WebStreamHelper : StreamHelperBase
	{
		public override bool CanAskUserForCredentials
		{
			get
			{
				return false;
			}
		}

		public override bool Exists
		{
			get
			{
				throw new NotSupportedException(UtilitiesResources.TestingForExistanceIsNotSupported);
			}
		}

		public WebStreamHelper(Uri uri)
			: base(uri)
		{
			if ((uri.Scheme != Uri.UriSchemeHttps)
				&& (uri.Scheme != Uri.UriSchemeHttp)
				&& (uri.Scheme != Uri.UriSchemeFtp))
			{
				throw new NotSupportedException(UtilitiesResources.UriNotSupported);
			}
		}

		public override DialogResult AskUserForCredentials()
		{
			throw new NotSupportedException(UtilitiesResources.AskCredentialsNotSupported);
		}

		public override void CopyFile(string toFileName)
		{
			// Each copy uses a new WebClient that downloads into the temp file chosen by the base
			// CopyFile.
			CopyFile(
				toFileName,
				fileName => new WebClient { Credentials = this.Credentials }.DownloadFile(Uri, fileName));
		}

		public override bool IsAccessViolationException(Exception exception)
		{
			var webException = exception as WebException;
			if (webException != null)
			{
				var ftpResponse = webException.Response as FtpWebResponse;
				if (ftpResponse != null)
				{
					// FTP replies asking for a login, an account, a password or a secure session
					// count as access failures.
					return (ftpResponse.StatusCode == FtpStatusCode.AccountNeeded)
						|| (ftpResponse.StatusCode == FtpStatusCode.NeedLoginAccount)
						|| (ftpResponse.StatusCode == FtpStatusCode.NotLoggedIn)
						|| (ftpResponse.StatusCode == FtpStatusCode.SendPasswordCommand)
						|| (ftpResponse.StatusCode == FtpStatusCode.SendUserCommand)
						|| (ftpResponse.StatusCode == FtpStatusCode.ServerWantsSecureSession);
				}

				var httpResponse = webException.Response as HttpWebResponse;
				if (httpResponse != null)
				{
					// HTTP 403, 203, 407 and 401 count as access failures.
					return (httpResponse.StatusCode == HttpStatusCode.Forbidden)
						|| (httpResponse.StatusCode == HttpStatusCode.NonAuthoritativeInformation)
						|| (httpResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
						|| (httpResponse.StatusCode == HttpStatusCode.Unauthorized);
				}
			}

			// A non-WebException, or a WebException with no FTP or HTTP response such as a
			// timeout, returns false.
			return false;
		}

		public override bool IsFileNotFoundException(Exception exception)
		{
			bool isFileNotFound = false;
			if (exception is WebException)
			{
				WebException webException = ((WebException)exception);

				if (webException.Response is FtpWebResponse)
				{
					isFileNotFound =
						((FtpWebResponse)webException.Response).StatusCode ==
						FtpStatusCode.ActionNotTakenFileUnavailable;
				}
				else if (webException.Response is HttpWebResponse)
				{
					isFileNotFound =
						((HttpWebResponse)webException.Response).StatusCode ==
						HttpStatusCode.NotFound;
				}

				// When the status does not say the file is missing, a network probe decides, and
				// any WebException from that probe counts as missing.
				if (!isFileNotFound)
				{
					isFileNotFound = !WebResourceExists(this.Uri);
				}
			}

			return isFileNotFound;
		}

		public override Stream OpenReadOnlyStream()
		{
			WebClient client = new WebClient();
			if (this.Credentials != null)
			{
				client.Credentials = this.Credentials;
			}

			// The caller owns the returned stream and must close it.
			return client.OpenRead(Uri);
		}

		public static bool WebResourceExists(Uri resource)
		{
			try
			{
				WebRequest request = WebRequest.Create(resource);
				if (request is HttpWebRequest)
				{
					// HEAD asks only for headers, with no body.
					request.Method = WebRequestMethods.Http.Head;
				}
				else if (request is FtpWebRequest)
				{
					// The FTP probe bypasses any proxy and asks for the file size; a missing file
					// makes the request fail with a WebException.
					request.Proxy = null;
					request.Method = WebRequestMethods.Ftp.GetFileSize;
				}
				else if (request is FileWebRequest)
				{
					request.Method = WebRequestMethods.File.DownloadFile;
				}

				WebResponse response = request.GetResponse();
				if (response != null)
				{
					response.Close();
				}

				// Any response that arrives without a WebException counts as existing;
				// HttpWebRequest throws WebException for error statuses by default, and exceptions
				// other than WebException propagate.
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}
	}
}
