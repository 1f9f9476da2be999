/*
 * Calls the layout BO through ShellLayoutBOWrapper, using a session for "manager" that is opened
 * per test once the fixture has granted that user a licence, and disposed afterwards. Each test
 * builds a dataset the way the shell's data managers do and sends it with an Update call. It then
 * reads the data back with the matching Get call, passing the current home-page type, subtype and
 * personal layout ID. The result is checked with the same data-manager helpers the shell uses. The
 * last test checks only the logo call's null answer.
 */
using System;
using System.IO;
using System.Linq;

using AppServer.Tests;
using Ice.BO;
using Ice.Core;
using IceShell.Apps.Adapters;
using IceShell.Apps.Home;
using IceShell.Apps.Layout;

using Xunit;

namespace IceShell.Tests
{
	/// <summary>
	/// The shell's layout data through its own BO wrapper and data rules against the
	/// application-server stand-in. The data managers themselves hold the session manager, whose
	/// WPF shell field Mono cannot load, so their server calls are made here as they make them.
	/// </summary>
	public class LayoutTests : IClassFixture<ServerFixture>, IDisposable
	{
		private readonly Session session;
		private readonly ShellLayoutBOWrapper layoutBO;
		/// <summary>
		/// The three layout keys are read once per instance; every update and get in a test passes
		/// the same three, so each read finds what that test wrote.
		/// </summary>
		private readonly string type = HomePageType.GetCurrentHomepageType();
		private readonly string subType = HomePageType.GetCurrentHomepageSubType(false);
		private readonly string personal = HomePageType.GetCurrentPersonalLayoutID(false);

		public LayoutTests(ServerFixture server)
		{
			// The licence is granted before the Session is created for the same user.
			server.GrantLicense("manager", Ice.License.LicensableUserCounts.DefaultUser);
			this.session = new Session("manager", "manager", server.Url, Session.LicenseType.Normal);
			// The wrapper takes a factory that hands back this test's session on each call.
			this.layoutBO = new ShellLayoutBOWrapper(() => this.session);
		}

		public void Dispose()
		{
			this.session.Dispose();
		}

		[Fact]
		public void UserOptions_AreKeptPerCompany_WithTheDefaultRowForOthers()
		{
			var options = new UserOptionsDataSet();
			// The row for the empty company ID acts as the default, as the EPIC07 lookups below
			// show.
			UserOptionsDataManager.GetOrCreateUserOptionsRow(options, "").AppLogoFile = "default.png";
			UserOptionsDataManager.GetOrCreateUserOptionsRow(options, "EPIC06").AppLogoFile = "epic06.png";
			foreach (UserOptionsDataSet.UserOptionsRow row in options.UserOptions.Rows)
			{
				// Every row gets SetUpdatedRowModOnRow before the dataset is sent.
				LayoutManager.SetUpdatedRowModOnRow(row);
			}

			this.layoutBO.CallBOMethod(bo => bo.UpdateUserOptionsForUser(this.type, this.subType, this.personal, options));
			var read = this.layoutBO.CallBOMethod(bo => bo.GetUserOptionsForUser(this.type, this.subType, this.personal));

			Assert.Equal("epic06.png", UserOptionsDataManager.GetUserOptionsRowForSpecifiedOrDefaultCompany(read, "EPIC06").AppLogoFile);
			// EPIC07 has no row of its own (see the next assertion), so the lookup falls back to
			// the row with the empty company.
			Assert.Equal("default.png", UserOptionsDataManager.GetUserOptionsRowForSpecifiedOrDefaultCompany(read, "EPIC07").AppLogoFile);
			Assert.Null(UserOptionsDataManager.GetUserOptionsRow(read, "EPIC07"));

			// Once the EPIC06 row is deleted from the read dataset, the same lookup for EPIC06
			// falls back to the default row.
			UserOptionsDataManager.DeleteUserOptionRowForCompany(read, "EPIC06");
			Assert.Equal("default.png", UserOptionsDataManager.GetUserOptionsRowForSpecifiedOrDefaultCompany(read, "EPIC06").AppLogoFile);
		}

		[Fact]
		public void HomePageTiles_AreUpdatedAndRead_ThenPublishedAndLoadedAsALayout()
		{
			var homePage = new HomePageDataSet();
			var group = homePage.HomeTileGroup.NewHomeTileGroupRow();
			// The group ID comes from the autoincrement helper over the still-empty group table,
			// before the row is added.
			group.GroupID = HomePageDataManager.GetNextAutoincrementValueForHomeTileGroup(homePage.HomeTileGroup, "GroupID");
			group.Title = "Work";
			homePage.HomeTileGroup.Rows.Add(group);
			foreach (string path in new[] { "menu", "help" })
			{
				var tile = homePage.HomeTile.NewHomeTileRow();
				tile.GroupID = group.GroupID;
				// Tile IDs are counted over the whole tile table, while sequences are counted
				// within the group: the first tile gets sequence 0 and the second gets 1.
				tile.TileID = HomePageDataManager.GetNextHomeTileId(homePage.HomeTile);
				tile.Sequence = HomePageDataManager.GetNextHomeTileSequence(homePage.HomeTile, group.GroupID);
				tile.Type = TileType.General;
				tile.Path = path;
				homePage.HomeTile.AddHomeTileRow(tile);
			}

			Assert.Equal(new[] { 0, 1 }, homePage.HomeTile.Cast<HomePageDataSet.HomeTileRow>().Select(t => t.Sequence));

			this.layoutBO.CallBOMethod(bo => bo.UpdateHomePageForUser(this.type, this.subType, this.personal, homePage));
			string warning = null;
			var read = this.layoutBO.CallBOMethod(bo => bo.GetHomePageForUser(this.type, this.subType, this.personal, ref warning));
			// Ordering by sequence means the path order confirms that the sequences survived the
			// round trip.
			Assert.Equal(new[] { "menu", "help" }, read.HomeTile.Cast<HomePageDataSet.HomeTileRow>().OrderBy(t => t.Sequence).Select(t => t.Path));

			// Publishes the personal layout under the ID "Team"; the select call loads it by that
			// ID, and CreateFromShellLayoutDataset turns it into a layout carrying both tiles.
			this.layoutBO.CallBOMethod(bo => bo.PublishLayout(this.personal, "Team", "", this.type, this.subType));
			ShellLayoutData layout = ShellLayoutData.CreateFromShellLayoutDataset(
				this.layoutBO.CallBOMethod(bo => bo.SelectPublishedLayoutForUser("Team", this.type, this.subType, false)));

			Assert.Equal("Team", layout.LayoutID);
			Assert.Equal(2, layout.HomePageData.HomeTile.Rows.Count);
		}

		[Fact]
		public void ADeletedTile_IsGoneWhenTheHomePageIsReadAgain()
		{
			var homePage = new HomePageDataSet();
			var group = homePage.HomeTileGroup.NewHomeTileGroupRow();
			// Unlike the previous test, no group ID, tile group or sequence is set here. TileID 1
			// below belongs to "help", since only "menu" is left after the deletion.
			group.Title = "Work";
			homePage.HomeTileGroup.Rows.Add(group);
			foreach (string path in new[] { "menu", "help" })
			{
				var tile = homePage.HomeTile.NewHomeTileRow();
				tile.TileID = HomePageDataManager.GetNextHomeTileId(homePage.HomeTile);
				tile.Type = TileType.General;
				tile.Path = path;
				homePage.HomeTile.AddHomeTileRow(tile);
			}

			this.layoutBO.CallBOMethod(bo => bo.UpdateHomePageForUser(this.type, this.subType, this.personal, homePage));

			// HomePageAdapter.DeleteTile, then HomePageDataManager.Update: AcceptChanges, every row marked for update, sent.
			homePage.HomeTile.FindByGroupIDTileID(group.GroupID, 1).Delete();
			// AcceptChanges removes the deleted row from the dataset. Every remaining row is then
			// marked and the whole table is sent again, and the read-back holds only "menu".
			homePage.AcceptChanges();
			foreach (HomePageDataSet.HomeTileRow row in homePage.HomeTile.Rows)
			{
				LayoutManager.SetUpdatedRowModOnRow(row);
			}

			this.layoutBO.CallBOMethod(bo => bo.UpdateHomePageForUser(this.type, this.subType, this.personal, homePage));
			string warning = null;
			var read = this.layoutBO.CallBOMethod(bo => bo.GetHomePageForUser(this.type, this.subType, this.personal, ref warning));
			Assert.Equal(new[] { "menu" }, read.HomeTile.Cast<HomePageDataSet.HomeTileRow>().Select(t => t.Path));
		}

		[Fact]
		public void WithoutACompanyOrSiteLogo_TheServerAnswersNone_SoTheShellFallsBackToTheThemesLogo()
		{
			// LayoutManager.GetCurrentCompanySiteLogo's call; SessionManager.LogoImage takes the theme's logo on null.
			Assert.Null(this.layoutBO.CallBOMethod(bo => bo.GetCurrentCompanySiteLogo()));
		}
	}
}
