using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace AppServer.Tests
{
	/// <summary>
	/// The application-server stand-in started in-process on a free loopback port, seeded from
	/// its users.xml, which holds no licence.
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

		/// <summary>
		/// Hands the user a licence of that type (no expiry, no record limit) for the user's
		/// companies: the test's own call, which nothing outside the tests can make.
		/// </summary>
		public void GrantLicense(string userID, Guid licenseTypeID)
		{
			var user = this.Host.State.Users[userID];
			if (!user.Licenses.Contains(licenseTypeID))
			{
				var license = new ServerLicense { LicenseTypeID = licenseTypeID };
				license.Companies.AddRange(user.Companies.Select(c => c.CompanyID));
				this.Host.State.Licenses[licenseTypeID] = license;
				user.Licenses.Add(licenseTypeID);
			}
		}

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
