/*
 * Checks whether the current session's app server has its identity provider enabled and where that
 * provider is, then opens the provider's forgot-password page with the session's external identity
 * as the email query. Both lookups fetch the provider config anew over HTTP, using clients from
 * one static factory shared by every instance. OpenBrironixIdentityResetForm only does something
 * when given the host URI that GetBrironixIdentityUri produces.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;

namespace IceShell
{
	internal class BrironixIdentityPasswordResetOpener : IBrironixIdentityPasswordResetOpener
	{
		private readonly ISessionRetriever sessionRetriever;

		private const string forgotPasswordPath = "user/account/forgotpassword";

		/// <summary>
		/// Built once per process, so all instances draw their clients from the same factory.
		/// </summary>
		private static readonly ServiceProvider ServiceProvider = new ServiceCollection().AddHttpClient().BuildServiceProvider();

		private static readonly IHttpClientFactory HttpClientFactory = ServiceProvider.GetService<IHttpClientFactory>();

		public BrironixIdentityPasswordResetOpener(ISessionRetriever sessionRetriever)
		{
			this.sessionRetriever = sessionRetriever;
		}

		/// <summary>
		/// Returns false for an empty app server, a non-http/https scheme or a missing config;
		/// otherwise it returns the config's Enabled flag.
		/// </summary>
		public bool GetResetBrironixIdentityVisibility()
		{
			string appServerFromCurrentSession = GetAppServerFromCurrentSession();
			bool result = false;
			if (!string.IsNullOrEmpty(appServerFromCurrentSession))
			{
				// A non-empty string that is not an absolute URI makes this constructor throw.
				Uri uri = new Uri(appServerFromCurrentSession);
				if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				{
					using (HttpClient httpClient = HttpClientFactoryExtensions.CreateClient(HttpClientFactory))
					{
						Brironix.ServiceModel.Hosting.Configuration.IdentityProviderConfig identityProviderConfig = Brironix.ServiceModel.Hosting.Configuration.Loader.GetIdentityProviderConfig(httpClient, appServerFromCurrentSession);
						if (identityProviderConfig != null)
						{
							result = identityProviderConfig.Enabled;
						}
					}
				}
			}
			return result;
		}

		public Uri GetBrironixIdentityUri()
		{
			string appServerFromCurrentSession = GetAppServerFromCurrentSession();
			Uri result = null;
			if (!string.IsNullOrEmpty(appServerFromCurrentSession))
			{
				Uri uri = new Uri(appServerFromCurrentSession);
				if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				{
					using (HttpClient httpClient = HttpClientFactoryExtensions.CreateClient(HttpClientFactory))
					{
						Brironix.ServiceModel.Hosting.Configuration.IdentityProviderConfig identityProviderConfig = Brironix.ServiceModel.Hosting.Configuration.Loader.GetIdentityProviderConfig(httpClient, appServerFromCurrentSession);
						if (identityProviderConfig != null && identityProviderConfig.Endpoint != null)
						{
							Uri uri2 = new Uri(identityProviderConfig.Endpoint);
							// Keeps only the endpoint's host and forces https, so an http endpoint
							// with a port and a path becomes an https URI of the bare host.
							result = new Uri(Uri.UriSchemeHttps + "://" + uri2.Host);
						}
					}
				}
			}
			return result;
		}

		public void OpenBrironixIdentityResetForm(Uri brironixIdentityUri)
		{
			if (brironixIdentityUri != null)
			{
				// The relative path resolves against the host-only base; an empty external
				// identity leaves the email parameter with no value.
				Process.Start(new Uri(brironixIdentityUri, "user/account/forgotpassword" + "?email=" + GetExternalIdentity()).ToString());
			}
		}

		/// <summary>
		/// Yields an empty string rather than null when there is no retriever, which callers treat
		/// as no server.
		/// </summary>
		private string GetAppServerFromCurrentSession()
		{
			string appServer = string.Empty;
			if (SessionExists)
			{
				appServer = sessionRetriever.AppServer;
			}
			return appServer;
		}

		public string GetExternalIdentity()
		{
			string externalIdentity = string.Empty;
			if (SessionExists)
			{
				externalIdentity = sessionRetriever.ExternalIdentity;
			}
			return externalIdentity;
		}

		/// <summary>
		/// Only the retriever reference is tested, not whether it holds a live session.
		/// </summary>
		private bool SessionExists => sessionRetriever != null;
	}
}
