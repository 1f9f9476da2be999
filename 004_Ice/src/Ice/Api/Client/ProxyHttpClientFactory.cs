/*
 * Hands out HttpClient instances whose primary handler depends on the authentication mode. Windows
 * mode gets a handler that sends the process's default credentials, and every other mode gets one
 * without them. Both handlers decompress GZip responses. One IHttpClientFactory is built from a
 * private service collection when the class is first used, and every CreateClient call draws a
 * fresh client from it.
 */
using Ice.Security;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net;
using System.Net.Http;

namespace Ice.Api.Client
{
    internal static class ProxyHttpClientFactory
    {
        private const string WindowsHttpClientName = nameof(WindowsHttpClientName);
        private const string NonWindowsHttpClientName = nameof(NonWindowsHttpClientName);

        private static readonly IHttpClientFactory httpClientFactory = CreateHttpClientFactory();

        public static HttpClient CreateClient(AuthenticationMode authenticationMode)
        {
            string httpClientName = authenticationMode == AuthenticationMode.Windows
                ? WindowsHttpClientName : NonWindowsHttpClientName;

            HttpClient client = httpClientFactory.CreateClient(httpClientName);
            // Applies only to the returned client, because each CreateClient call yields a new
            // HttpClient instance, so the timeout does not carry over between callers.
            client.Timeout = TimeSpan.FromMinutes(45);
            return client;
        }

        private static IHttpClientFactory CreateHttpClientFactory()
        {
            ServiceCollection serviceCollection = new ServiceCollection();
            serviceCollection.AddHttpClient(WindowsHttpClientName).
                ConfigurePrimaryHttpMessageHandler(() =>
                {
                    return CreateClientHandler(useDefaultCredentials: true);
                });

            serviceCollection.AddHttpClient(NonWindowsHttpClientName).
                ConfigurePrimaryHttpMessageHandler(() => CreateClientHandler(useDefaultCredentials: false));

            IServiceProvider lifetimes = serviceCollection.BuildServiceProvider();

            return lifetimes.GetService<IHttpClientFactory>();
        }

        private static HttpClientHandler CreateClientHandler(bool useDefaultCredentials)
        {
            return new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip,
                UseDefaultCredentials = useDefaultCredentials,
            };
        }
    }
}
