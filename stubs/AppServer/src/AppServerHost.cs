// Stand-in for the application server (not available here): hosts the stand-in services over
// WCF at <AppServerURL><service path>.svc with the binding the client's binding name gives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using Ice.Shared.Wcf;
using Ice.Shared.Wcf.Channels;

namespace AppServer
{
	public sealed class AppServerHost : IDisposable
	{
		/// <summary>
		/// The services the stand-in hosts. Each has a constructor taking the ServerState and
		/// implements one or more [ServiceContract] interfaces.
		/// </summary>
		public static readonly List<Type> Services = new List<Type>
		{
			typeof(SessionModSvc),
			typeof(CallStoreSvc),
			typeof(ShellSvc),
			typeof(DMTSvc),
		};

		private readonly List<ServiceHost> hosts = new List<ServiceHost>();

		public AppServerHost(string appServerUrl, string bindingName, ServerState state)
		{
			this.AppServerUrl = appServerUrl;
			this.BindingName = bindingName;
			this.State = state;
		}

		public string AppServerUrl { get; }

		public string BindingName { get; }

		public ServerState State { get; }

		/// <summary>
		/// The addresses the services listen on.
		/// </summary>
		public IEnumerable<Uri> Endpoints
		{
			get { return this.hosts.SelectMany(h => h.Description.Endpoints).Select(e => e.Address.Uri); }
		}

		public void Open()
		{
			// Mono's HTTP channel keeps one pool thread waiting for requests per endpoint; the pool
			// must start with more threads than that, or each call waits while the pool grows.
			int endpoints = Services.Sum(t => t.GetInterfaces().Count(i => i.IsDefined(typeof(ServiceContractAttribute), false)));
			int workers, ports;
			ThreadPool.GetMinThreads(out workers, out ports);
			ThreadPool.SetMinThreads(Math.Max(workers, 2 * endpoints + 8), Math.Max(ports, 2 * endpoints + 8));

			foreach (var serviceType in Services)
			{
				var service = Activator.CreateInstance(serviceType, this.State);
				var host = new ServiceHost(service);

				foreach (var contract in serviceType.GetInterfaces().Where(i => i.IsDefined(typeof(ServiceContractAttribute), false)))
				{
					var address = ImplFactoryHelper.GetImplUri(this.AppServerUrl, WcfHelper.GetUriPath(contract));
					var binding = ImplFactoryHelper.CreateCustomBinding(this.AppServerUrl, this.BindingName, null);
					host.AddServiceEndpoint(contract, binding, address);
				}

				host.Open();
				this.hosts.Add(host);
			}
		}

		public void Dispose()
		{
			foreach (var host in this.hosts)
			{
				try
				{
					host.Close();
				}
				catch (Exception)
				{
					host.Abort();
				}
			}

			this.hosts.Clear();
		}
	}
}
