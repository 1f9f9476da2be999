using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace AppServer.Tests
{
	/// <summary>
	/// The application-server stand-in started in-process on a free loopback port, seeded from
	/// its users.xml.
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		public const string Binding = "HttpsOffloadBinaryUserNameChannel";

		public ServerFixture()
		{
			this.Url = NewUrl();
			this.Host = new AppServerHost(this.Url, Binding, NewState());
			this.Host.Open();
		}

		public string Url { get; }

		public AppServerHost Host { get; }

		public static ServerState NewState()
		{
			return ServerState.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml"));
		}

		public static string NewUrl()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return "http://127.0.0.1:" + port + "/ERP/";
		}

		public void Dispose()
		{
			this.Host.Dispose();
		}
	}
}
