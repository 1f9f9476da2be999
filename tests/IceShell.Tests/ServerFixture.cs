using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using AppServer;

namespace IceShell.Tests
{
	/// <summary>
	/// The application-server stand-in started in-process on a free loopback port, seeded from
	/// its users.xml.
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		public ServerFixture()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			this.Url = "http://127.0.0.1:" + port + "/ERP/";
			this.Host = new AppServerHost(this.Url, Ice.Core.Session.BindingName, ServerState.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml")));
			this.Host.Open();
		}

		public string Url { get; }

		public AppServerHost Host { get; }

		public void Dispose()
		{
			this.Host.Dispose();
		}
	}
}
