/*
 * Logs on to the fixture's in-process server and checks three things the menu window relies on.
 * Closing every session runs the given save action and leaves no sessions behind. History is
 * stored in the newline-led form it is read back in. Message-box string IDs resolve to texts. The
 * constructor grants the manager user a licence before each test.
 */
using System;

using AppServer.Tests;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.Framework;
using Ice.Lib.UI;
using Ice.Proxy.BO;

using Xunit;

namespace ClientLib.Tests
{
	/// <summary>
	/// The menu window's closing and history, and the texts of the shell's message boxes.
	/// </summary>
	public class MenuFormTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture server;

		public MenuFormTests(ServerFixture server)
		{
			this.server = server;
			this.server.GrantLicense("manager", Ice.License.LicensableUserCounts.DefaultUser);
		}

		[Fact]
		public void ClosingAllSessions_SavesTheUsersSettingsBeforeLoggingOff()
		{
			var session = new Session("manager", "manager", this.server.Url, Session.LicenseType.Normal);
			SessionCollection.Current.Add(session);

			// The shell's save on exit, as SessionManager.saveUserSettings calls the server.
			Assert.True(MenuForm.CloseAllSessions(() =>
			{
				using (var bo = WCFServiceSupport.CreateImpl<UserFileImpl>(session, UserFileImpl.UriPath))
				{
					bo.SaveSettings("manager", true, "EPIC07", true, true, true, true, false, true, false, true, false, false, 10, 20, 800, 600, 1, "SYSMNU", "MfgSys", "WS1", 1, 3, 4, "Blue", false, "Classic");
				}
			}));

			// The setting is read back through a fresh session because the closed one has left the
			// shared collection.
			Assert.Empty(SessionCollection.Current);
			using (var next = new Session("manager", "manager", this.server.Url, Session.LicenseType.Normal))
			using (var bo = WCFServiceSupport.CreateImpl<UserFileImpl>(next, UserFileImpl.UriPath))
			{
				Assert.Equal("EPIC07", bo.GetByID("manager").UserFile[0].CurComp);
			}
		}

		[Fact]
		public void History_IsSavedAsTheShellReadsIt()
		{
			using (var session = new Session("manager", "manager", this.server.Url, Session.LicenseType.Normal))
			{
				MenuForm.SaveHistory(new[] { "SUMN1130", "SUMN1000" }, session, "manager");
				// Read by ID as stored, so the text still carries the leading newline the
				// assertion strips.
				string text = FormFunctions.GetDechunkedStringByIDWithCompany(session, string.Empty, session.ProductCode, "MainMenuHistory", "manager", string.Empty, string.Empty);

				// SessionManager.loadHistory drops the leading "\n" and splits at "\n".
				Assert.Equal(new[] { "SUMN1130", "SUMN1000" }, text.Substring(1).Split('\n'));
			}
		}

		[Fact]
		public void HomePageMessageBoxes_ShowTexts_NotStringIDs()
		{
			foreach (string id in new[] { "SureDeleteTile", "SureDeleteTileGroup", "AreYouSure", "FavGroupMissing" })
			{
				// Get returning the ID unchanged would mean the text lookup missed.
				Assert.NotEqual(id, ClientStrings.Get(id));
			}
		}
	}
}
