/*
 * Checks logon against the fixture's server: the session it returns, the order in which the
 * session cache raises its events when the first session is set, and company switching. It also
 * checks that unlicensed logons and modules are refused. The refusal test builds a second fixture
 * without GrantLicense, so even the manager holds no licence there.
 */
using System;
using System.Linq;

using AppServer.Tests;
using Ice.Common;
using Ice.Core;
using Ice.License;
using Ice.Lib.Framework;
using Ice.Lib.UI;

using Xunit;
using Xunit.Abstractions;

namespace ClientLib.Tests
{
	public class SessionTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture server;
		private readonly ITestOutputHelper output;

		public SessionTests(ServerFixture server, ITestOutputHelper output)
		{
			this.server = server;
			this.server.GrantLicense("manager", LicensableUserCounts.DefaultUser);
			this.output = output;
		}

		[Fact]
		public void LogOn_ReturnsTheServersSession_AndChangesCompany()
		{
			using (var session = LogOn.CreateSession("manager", "manager", this.server.Url, Session.LicenseType.Normal, SessionTokenType.None, null))
			{
				this.output.WriteLine("Logon: session {0}, user {1}, company {2} ({3}), site {4}, language {5}, licence {6}, companies {7}",
					session.SessionID, session.UserID, session.CompanyID, session.CompanyName, session.PlantID, session.LanguageID, session.LicenseTypeID,
					string.Join(",", session.Companies.Select(c => c.CompanyID)));

				Assert.NotEqual(Guid.Empty, session.SessionID);
				Assert.Equal("EPIC06", session.CompanyID);
				Assert.Equal(LicensableUserCounts.DefaultUser, session.LicenseTypeID);

				var cache = new SessionCache((url, company, plant, reuse) => null);
				Session changed = null, currentWhenInitialSet = null;
				// The initial-session handler records CurrentSession at the moment it fires. The
				// assertion below needs the current session to be set before that event is raised.
				cache.CurrentSessionChanged += (sender, e) => changed = e.NewSession;
				cache.InitialSessionChanged += (sender, e) => currentWhenInitialSet = cache.CurrentSession;
				cache.CurrentSession = session;
				Assert.Same(session, cache.InitialSession);
				Assert.Same(session, changed);
				Assert.Same(session, currentWhenInitialSet);

				session.CompanyID = "EPIC07";
				Assert.Equal("Epic Second Company", session.CompanyName);
				// The switch reaches the server: its state for this session ID must show the new
				// company.
				Assert.Equal("EPIC07", this.server.Host.State.Sessions[session.SessionID].Company.CompanyID);
				// A company outside the user's list is refused with UnauthorizedAccessException.
				Assert.Throws<UnauthorizedAccessException>(() => session.CompanyID = "NOPE");
			}
		}

		[Fact]
		public void LicenceAndModules_TheServerDoesNotGrant_StayRefused()
		{
			// The stand-in as shipped grants no licence: the shell's logon claim is refused.
			using (var shipped = new ServerFixture())
			{
				Assert.Throws<LicenseAccessException>(() => LogOn.CreateSession("manager", "manager", shipped.Url, Session.LicenseType.Normal, SessionTokenType.None, null));
			}

			// The constructor granted a licence only to the manager, so the clerk is refused.
			Assert.Throws<LicenseAccessException>(() => new Session("clerk", "clerk", this.server.Url, Session.LicenseType.Normal));

			using (var session = new Session("manager", "manager", this.server.Url, Session.LicenseType.Normal))
			{
				Assert.False(session.ModuleLicensed(LicensableModules.MultiTenant));
			}
		}
	}
}
