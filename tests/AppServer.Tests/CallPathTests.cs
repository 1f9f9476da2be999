using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using Brironix.ServiceModel.Channels;
using Brironix.ServiceModel.Trace.ClientTracing;

using Ice.Bpm.Context;
using Ice.Common;
using Ice.Contracts;
using Ice.Diagnostics;
using Ice.License;
using Ice.Proxy.Lib;

using Xunit;

namespace AppServer.Tests
{
	/// <summary>
	/// The fixture's server and its State are shared by every test in this class, so recorded calls
	/// and stored values pile up across tests.
	/// </summary>
	public class CallPathTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture server;

		public CallPathTests(ServerFixture server)
		{
			this.server = server;
			// xUnit builds a new instance for each test, so "manager" holds the DefaultUser
			// licence before every test. "clerk" is never granted one.
			this.server.GrantLicense("manager", LicensableUserCounts.DefaultUser);
		}

		private static TImpl Create<TImpl>(string url, string uriPath, Guid sessionId, string user, string password, Guid licenseTypeId = default(Guid))
			where TImpl : ImplBase
		{
			// A zero licenseTypeId (the default) claims no particular licence.
			// Logon_ClaimingLicenceNotHeld_IsRefused passes one explicitly.
			return ImplFactory.CreateImpl<TImpl>(uriPath, url, null, ServerFixture.Binding, sessionId, user, password, 0, false, null, licenseTypeId);
		}

		private Guid Logon(string user, string password)
		{
			using (var session = Create<SessionModImpl>(this.server.Url, ImplBase<SessionModSvcContract>.UriPath, Guid.Empty, user, password))
			{
				return session.Login();
			}
		}

		[Fact]
		public void CallJob_ReturnsData_AndServerSeesSessionHeader()
		{
			var sessionId = this.Logon("manager", "manager");

			string value;
			Guid correlationId;
			using (var store = Create<CallStoreImpl>(this.server.Url, CallStoreImpl.UriPath, sessionId, "manager", "manager"))
			{
				store.Put("part", "P-100");
				value = store.Get("part");
				correlationId = store.CorrelationId;
			}

			Assert.Equal("P-100", value);
			// Calls also holds calls from earlier tests, so the test takes the last Get rather
			// than a fixed position.
			var get = this.server.Host.State.Calls.Last(c => c.Operation == "Get");
			Assert.Equal(sessionId, get.SessionID);
			Assert.Equal(correlationId, get.CorrelationId);
			Assert.Equal("WcfImplBase", get.CommunicationType);

			using (var session = Create<SessionModImpl>(this.server.Url, SessionModImpl.UriPath, sessionId, "manager", "manager"))
			{
				var info = session.GetSessionInfo();
				Assert.Equal("manager", info.UserID);
				Assert.Equal(new[] { "EPIC06", "EPIC07" }, info.Companies.Select(c => c.CompanyID));
				Assert.Equal(LicensableUserCounts.DefaultUser, info.LicenseTypeID);

				session.Logout();
			}

			Assert.False(this.server.Host.State.Sessions.ContainsKey(sessionId));
		}

		[Fact]
		public void Call_WithDataTrace_WritesPacket()
		{
			var sessionId = this.Logon("manager", "manager");
			// A fresh folder per run means the file read below holds only this test's trace. The
			// folder is deleted after reading.
			var traceFile = Path.Combine(Path.GetTempPath(), "AppServerTests-" + Guid.NewGuid().ToString("N"), "UITrace.txt");
			var previousFile = UserTracer.UITraceFileLocation;
			UserTracer.UITraceFileLocation = traceFile;
			DataTracer.TraceVerbose = true;
			try
			{
				using (var store = Create<CallStoreImpl>(this.server.Url, CallStoreImpl.UriPath, sessionId, "manager", "manager"))
				{
					store.Put("traced", "yes");
				}
			}
			finally
			{
				// These are process-wide statics, so they are restored even when the call throws.
				// The log is closed before the file is read and its folder deleted.
				DataTracer.TraceVerbose = false;
				DataTracer.CloseLog();
				UserTracer.UITraceFileLocation = previousFile;
			}

			var trace = File.ReadAllText(traceFile);
			Directory.Delete(Path.GetDirectoryName(traceFile), true);
			Assert.Contains(typeof(CallStoreImpl).FullName, trace);
			Assert.Contains("Put", trace);
			Assert.Contains(this.server.Url, trace);
		}

		[Fact]
		public void Fault_ComesBackAsTypedException()
		{
			var sessionId = this.Logon("manager", "manager");

			using (var store = Create<CallStoreImpl>(this.server.Url, CallStoreImpl.UriPath, sessionId, "manager", "manager"))
			{
				var ex = Assert.Throws<RecordNotFoundException>(() => store.Get("no such key"));
				Assert.Equal("Record not found: no such key", ex.Message);
				Assert.True(ex.Data.Contains("CorrelationID"));
			}
		}

		[Fact]
		public void Logon_ClaimingLicenceNotHeld_IsRefused()
		{
			using (var session = Create<SessionModImpl>(this.server.Url, SessionModImpl.UriPath, Guid.Empty, "clerk", "clerk", LicensableUserCounts.DefaultUser))
			{
				Assert.Throws<LicenseAccessException>(() => session.Login());
			}
		}

		[Fact]
		public void BpmContext_GoesToServerAndBack_WithInfoMessages()
		{
			var sessionId = this.Logon("manager", "manager");
			// Messages is static and outlives earlier tests, so it is emptied before this call.
			InfoMessageHandler.Messages.Clear();

			using (var store = Create<CallStoreImpl>(this.server.Url, CallStoreImpl.UriPath, sessionId, "manager", "manager"))
			{
				store.BpmContext = new ContextDataSet();
				var row = (ContextDataSet.BpmDataRow)store.BpmContext.BpmData.NewRow();
				row.Character01 = "from client";
				store.BpmContext.BpmData.Rows.Add(row);

				store.Put("bpm", "first");
				// Only this second Put replaces an existing value. The assertion below expects
				// exactly one info message.
				store.Put("bpm", "second");

				// The row set on the client is still there after both round trips.
				Assert.Equal("from client", store.BpmContext.BpmData[0].Character01);
			}

			Assert.Equal("from client", this.server.Host.State.Calls.Last(c => c.Operation == "Put").BpmCharacter01);
			Assert.Equal(new[] { "manager replaced the value of bpm." }, InfoMessageHandler.Messages);
		}

		[Fact]
		public void Call_RetriesUntilServerAnswers()
		{
			var url = ServerFixture.NewUrl();
			// This is a separate host that is not opened yet. The session is seeded straight into
			// its state because no logon can reach it while it is closed.
			var state = ServerFixture.NewState();
			var sessionId = Guid.NewGuid();
			state.Sessions[sessionId] = new ServerSession { SessionID = sessionId, User = state.Users["manager"] };
			state.Values["late"] = "answered";

			using (var late = new AppServerHost(url, ServerFixture.Binding, state))
			using (var store = Create<CallStoreImpl>(url, CallStoreImpl.UriPath, sessionId, "manager", "manager"))
			{
				var opener = new Thread(() =>
				{
					// For the first 300 ms the endpoint is closed, so Get has to retry. With waits
					// of 100 then 400 ms, the second retry comes after the host opens.
					Thread.Sleep(300);
					late.Open();
				});
				opener.Start();

				var value = store.Get("late");
				// Joined before the assertions so Open has finished.
				opener.Join();

				Assert.Equal("answered", value);
				Assert.True(store.RetryCount < store.OperationRetryCount);
			}
		}

		[Fact]
		public void CreateImpl_FromAnotherImpl_CallsTheSameServer()
		{
			var sessionId = this.Logon("manager", "manager");

			using (var session = Create<SessionModImpl>(this.server.Url, SessionModImpl.UriPath, sessionId, "manager", "manager"))
			using (var store = ImplFactory.CreateImpl<CallStoreImpl>(session, CallStoreImpl.UriPath))
			{
				// The clone starts with no session, so the ID is set by hand before calling.
				Assert.Equal(Guid.Empty, store.SessionID);
				store.SessionID = sessionId;
				store.Put("cloned", "ok");
			}

			Assert.Equal("ok", this.server.Host.State.Values["cloned"]);
		}

		[Fact]
		public void AuthToken_OnPlainHttpBinding_IsRefused()
		{
			using (var store = Create<CallStoreImpl>(this.server.Url, CallStoreImpl.UriPath, Guid.Empty, "manager", "manager"))
			{
				Assert.Throws<NotSupportedException>(() => store.SetAuthToken("token"));
			}
		}

		[Fact]
		public void RetryWait_GrowsWithTheSquareAndStopsAtSeven()
		{
			// The wait is 100 × n² ms for n up to 7 and stays at 4900 after that. For example, n=3
			// gives 900 and n=12 gives 4900.
			Assert.Equal(new[] { 100, 400, 900, 4900, 4900 }, new[] { 1, 2, 3, 7, 12 }.Select(ImplBase.CalculateRetryWait));
		}

		[Fact]
		public void OnlyCommunicationFailuresAreRetried()
		{
			Assert.True(ImplBase.IsRetryableException(new EndpointNotFoundException("down")));
			Assert.False(ImplBase.IsRetryableException(new FaultException<BrironixFaultDetail>(new BrironixFaultDetail("x"))));
			// Service faults and timeouts are not retried; only failures to reach the endpoint
			// are.
			Assert.False(ImplBase.IsRetryableException(new TimeoutException()));
		}
	}

	/// <summary>
	/// The client handler the BPM call context names for info messages; keeps their texts.
	/// </summary>
	public class InfoMessageHandler : ICallContextHandler
	{
		/// <summary>
		/// This is static because the context creates the handler itself, so the test holds no
		/// instance to read from.
		/// </summary>
		public static readonly List<string> Messages = new List<string>();

		public bool Handle(ContextDataSet contextData)
		{
			foreach (ContextDataSet.InfoMessageRow row in contextData.InfoMessage.Rows)
			{
				Messages.Add(row.MessageText);
			}

			return false;
		}

		public void Dispose()
		{
		}
	}
}
