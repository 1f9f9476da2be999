using System;
using System.Collections.Generic;
using System.Linq;

using Ice.Core;
using Ice.Lib.Framework.Bridge.ClientBehavior;
using Ice.Lib.Framework.Bridge.Launch;
using Ice.Lib.Framework.Bridge.TokenAndContext;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ice.Lib.Framework.Bridge
{
	/// <summary>
	/// The client's side of its web pages: one communicator per page (channel), told of session
	/// value changes, and providers of session values and program launches for pages without one.
	/// </summary>
	public static class AppCommunicator
	{
		private static readonly List<WebBridgeCommunicator> communicators = new List<WebBridgeCommunicator>();

		/// <summary>
		/// A communicator for a page shown in webControl, working in session.
		/// </summary>
		public static WebBridgeCommunicator CreateWebBridgeCommunicator(Session session, LormevexEOBrowserControl webControl, bool receiveGlobalMessages, bool provideContext)
		{
			var communicator = new WebBridgeCommunicator(session, webControl, receiveGlobalMessages, provideContext);
			lock (communicators)
			{
				communicators.Add(communicator);
			}

			communicator.Disposed += (sender, e) =>
			{
				lock (communicators)
				{
					communicators.Remove(communicator);
				}
			};
			return communicator;
		}

		/// <summary>
		/// Session values and program launches for session, without a page.
		/// </summary>
		public static SessionlessProvider CreateSessionlessProvider(Session session)
		{
			return new SessionlessProvider(session);
		}

		/// <summary>
		/// Tells the pages of session which session values changed.
		/// </summary>
		public static void OnContextItemsChanged(Session session, ContextItemsChanged args)
		{
			string json = JsonConvert.SerializeObject(args);
			foreach (var communicator in Current().Where(c => ReferenceEquals(c.Session, session)))
			{
				communicator.PostMessageToApp("contextItemsChanged", json, "shell");
			}
		}

		/// <summary>
		/// The pages of communicator work in session from now on.
		/// </summary>
		public static void UpdateProvidersForNewSession(WebBridgeCommunicator communicator, Session session)
		{
			communicator.Session = session;
		}

		/// <summary>
		/// Forgets the access tokens the pages were given; they ask again.
		/// </summary>
		public static void ResetAllTokenProviders()
		{
			foreach (var communicator in Current())
			{
				communicator.ResetToken();
			}
		}

		private static WebBridgeCommunicator[] Current()
		{
			lock (communicators)
			{
				return communicators.ToArray();
			}
		}
	}

	/// <summary>
	/// Session values and program launches for a session.
	/// </summary>
	public class SessionlessProvider
	{
		public SessionlessProvider(Session session)
		{
			this.ContextProvider = new SessionContextProvider(session);
			this.LaunchProvider = new SessionLaunchProvider(session);
		}

		public IContextProvider ContextProvider { get; }

		public ILaunchProvider LaunchProvider { get; }
	}

	/// <summary>
	/// The channel between the client and one web page. The page calls the JavaScript function
	/// "shellBridgePost" with a message (JSON: action, args, source; a data request also sets
	/// "request": true) and gets the client's answer back; the client posts to the page through
	/// "window.postMessage".
	/// </summary>
	public class WebBridgeCommunicator : IDisposable
	{
		private readonly LormevexEOBrowserControl webControl;
		private readonly ClientBehaviorProvider behaviorProvider = new ClientBehaviorProvider();
		private readonly bool receiveGlobalMessages;

		internal WebBridgeCommunicator(Session session, LormevexEOBrowserControl webControl, bool receiveGlobalMessages, bool provideContext)
		{
			this.Session = session;
			this.webControl = webControl;
			this.receiveGlobalMessages = receiveGlobalMessages;
			this.ChannelId = Guid.NewGuid().ToString("N");
			this.webControl.EOBrowserControl.WebView.RegisterJSExtensionFunction("shellBridgePost", (sender, e) =>
			{
				var text = (e.Arguments as object[])?.FirstOrDefault() as string;
				e.ReturnValue = this.Receive(text);
			});
		}

		internal event EventHandler Disposed;

		public string ChannelId { get; }

		public Session Session { get; internal set; }

		public IClientBehaviorProvider ClientBehaviorProvider
		{
			get { return this.behaviorProvider; }
		}

		/// <summary>
		/// Posts a message to the page; args (script: JSON or an object literal) reaches the page as
		/// the object it builds.
		/// </summary>
		public void PostMessageToApp(string action, string args, string source)
		{
			var message = JsonConvert.SerializeObject(new { action, args = new JRaw(args ?? "null"), source, channelId = this.ChannelId });
			this.webControl.EOBrowserControl.WebView.EvalScript("window.postMessage(" + message + ", '*');");
		}

		/// <summary>
		/// The session values of the page's session, as JSON.
		/// </summary>
		public string BuildSessionValuesJson()
		{
			return JsonConvert.SerializeObject(new SessionContextProvider(this.Session).GetInitialContext());
		}

		internal void ResetToken()
		{
			this.PostMessageToApp("resetToken", null, "shell");
		}

		public void Dispose()
		{
			this.Disposed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A message the page sent: actions go to the behaviour provider's handlers, a data
		/// request returns the handlers' answer as JSON.
		/// </summary>
		private object Receive(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}

			var envelope = JsonConvert.DeserializeObject<BridgeEnvelope>(text);
			var message = new ActionMessage { action = envelope.action, args = ToArguments(envelope.action, envelope.args), source = envelope.source };
			if (envelope.global && !this.receiveGlobalMessages)
			{
				return null;
			}

			var answer = this.behaviorProvider.Receive(message, envelope.global, envelope.request);
			return envelope.request ? JsonConvert.SerializeObject(answer) : null;
		}

		/// <summary>
		/// The arguments as the handlers cast them: the action's argument type where it has one,
		/// else the plain value.
		/// </summary>
		private static object ToArguments(string action, object args)
		{
			Type type;
			if (args is JToken token && argumentTypes.TryGetValue(action ?? string.Empty, out type))
			{
				return token.ToObject(type);
			}

			return args is JValue value ? value.Value : args;
		}

		private static readonly Dictionary<string, Type> argumentTypes = new Dictionary<string, Type>
		{
			{ "homeshell.ChangeSession", typeof(ChangeSessionArgs) },
			{ "homeshell.ChangeWorkstation", typeof(ChangeWorkstationArgs) },
			{ "homeshell.ChangeSpecificUser", typeof(ChangeSpecificUserArgs) },
			{ "homeshell.LoadWpfApp", typeof(LoadWpfAppArgs) },
		};

		private class BridgeEnvelope
		{
			public string action { get; set; }

			public object args { get; set; }

			public string source { get; set; }

			public bool request { get; set; }

			public bool global { get; set; }
		}
	}
}
