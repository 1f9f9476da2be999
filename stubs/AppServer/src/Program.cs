// Stand-in for the application server (not available here). Start:
//   mono AppServer.exe [-Config=<file>.sysconfig] [-Url=http://127.0.0.1:8301/ERP/] [-Binding=<binding name>] [-Users=<seed file>]
// The address and binding come from the app config (AppServerURL, EndpointBinding), replaced by
// the sysconfig's AppServerURL/EndpointBinding and then by -Url/-Binding. It runs until Ctrl+C.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace AppServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string url = ConfigurationManager.AppSettings["AppServerURL"];
			string binding = ConfigurationManager.AppSettings["EndpointBinding"];
			string users = ConfigurationManager.AppSettings["UsersFile"];

			string config = GetArgument(args, "Config");
			if (config != null)
			{
				var document = new XmlDocument { XmlResolver = null };
				document.Load(config);
				url = LastValue(document, "AppServerURL") ?? url;
				binding = LastValue(document, "EndpointBinding") ?? binding;
			}

			url = GetArgument(args, "Url") ?? url;
			binding = GetArgument(args, "Binding") ?? binding;
			users = GetArgument(args, "Users") ?? users;

			if (!Path.IsPathRooted(users))
			{
				users = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, users);
			}

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};

			using (var host = new AppServerHost(url, binding, ServerState.Load(users)))
			{
				host.Open();
				foreach (var endpoint in host.Endpoints)
				{
					Console.WriteLine("Listening on " + endpoint + " (" + binding + ")");
				}

				stop.WaitOne();
			}

			return 0;
		}

		/// <summary>
		/// The value of -Name=value or /Name=value, or null.
		/// </summary>
		private static string GetArgument(string[] args, string name)
		{
			return args.Where(a => a.Length > name.Length + 2 && (a[0] == '-' || a[0] == '/')
					&& a.Substring(1, name.Length + 1).Equals(name + "=", StringComparison.OrdinalIgnoreCase))
				.Select(a => a.Substring(name.Length + 2))
				.LastOrDefault();
		}

		/// <summary>
		/// The value attribute of the last element of that name in the sysconfig (userSettings
		/// come after appSettings, so they win).
		/// </summary>
		private static string LastValue(XmlDocument document, string elementName)
		{
			var nodes = document.GetElementsByTagName(elementName);
			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				var value = ((XmlElement)nodes[i]).GetAttribute("value");
				if (!string.IsNullOrEmpty(value))
				{
					return value;
				}
			}

			return null;
		}
	}
}
