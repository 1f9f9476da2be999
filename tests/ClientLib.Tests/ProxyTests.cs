/*
 * Each test opens its own session as the licensed manager user in the constructor, and xUnit
 * disposes it after the test. Each test then drives a proxy the way the client's data managers do.
 * The calls read menu rows through the session cache, add and remove favourites, save and read the
 * home page, user options and a published layout, and save user settings. Results are read back
 * through the same proxy to confirm the server kept them.
 */
using System;
using System.Data;
using System.Linq;

using AppServer.Tests;
using Ice.BO;
using Ice.Core;
using Ice.Lib.Framework;
using Ice.Lib.UI;
using Ice.Proxy.BO;

using Xunit;

namespace ClientLib.Tests
{
	/// <summary>
	/// The proxies' calls as the shell's data managers make them.
	/// </summary>
	public class ProxyTests : IClassFixture<ServerFixture>, IDisposable
	{
		/// <summary>
		/// Type, subtype and scope passed unchanged to every layout call, so saves and reads
		/// address the same layout.
		/// </summary>
		private const string Type = "Shell";
		private const string SubType = "Classic";
		private const string Personal = "Personal";

		private readonly Session session;

		public ProxyTests(ServerFixture server)
		{
			server.GrantLicense("manager", Ice.License.LicensableUserCounts.DefaultUser);
			this.session = new Session("manager", "manager", server.Url, Session.LicenseType.Normal);
		}

		public void Dispose()
		{
			this.session.Dispose();
		}

		[Fact]
		public void MenuRows_ComeFromTheServer_ForTheSessionsCompany()
		{
			// The factory for opening other sessions returns null; setting CurrentSession directly
			// makes the cache serve only this session's menus.
			var cache = new SessionCache((url, company, plant, reuse) => null) { CurrentSession = this.session };
			var menu = cache.CurrentSessionMenus;

			var row = MenuDSUtility.FindMenuID(menu, "SUMN1130");
			Assert.Equal("EPIC06", row.Company);
			// DataTable.Select with a filter and a sort order; exactly two rows sit directly under
			// SYSMNU.
			Assert.Equal(2, menu.Menu.Select("ParentMenuID = 'SYSMNU'", "Sequence").Length);
		}

		[Fact]
		public void Favourites_AreAddedAndRemoved()
		{
			using (var bo = WCFServiceSupport.CreateImpl<FavoriteImpl>(this.session, FavoriteImpl.UriPath))
			{
				bool morePages;
				// Reading first yields a dataset with the server's schema for GetNewFavFolder to
				// add its row into.
				var ds = bo.GetRows("UserId = 'manager' by yPos", "", 0, 0, out morePages);
				bo.GetNewFavFolder(ds, "manager");
				// The new folder is found as the only row in the Added state.
				var folder = (FavoriteDataSet.FavFolderRow)ds.FavFolder.Select(null, null, DataViewRowState.Added)[0];
				folder.Description = "Favorites";
				bo.Update(ds);
				// AcceptChanges clears the folder's Added state, so the next Update does not send
				// it again and the Added select below finds only the new item.
				ds.AcceptChanges();

				// The item is tied to its folder by the folder's sequence number.
				bo.GetNewFavItems(ds, "manager", folder.FolderSeq);
				var item = (FavoriteDataSet.FavItemsRow)ds.FavItems.Select(null, null, DataViewRowState.Added)[0];
				item.MenuName = "SUMN1130";
				bo.Update(ds);

				var read = bo.GetRows("UserId = 'manager' by yPos", "", 0, 0, out morePages);
				Assert.Equal("SUMN1130", read.FavFolder.FindByUserIDFolderSeq("manager", folder.FolderSeq).GetFavItemsRows().Single().MenuName);

				// Deletion goes through UpdateExt with the row marked [Delete] in RowMod.
				// Constraints are off because only the folder row is imported, without its items.
				var delete = new UpdExtFavoriteDataSet { EnforceConstraints = false };
				var readFolder = read.FavFolder[0];
				readFolder.RowMod = "[Delete]";
				delete.FavFolder.ImportRow(readFolder);
				bool errors;
				bo.UpdateExt(delete, false, true, out errors);

				// Deleting the folder is expected to remove its items as well.
				Assert.Equal(0, bo.GetRows("UserId = 'manager'", "", 0, 0, out morePages).FavItems.Count);
			}
		}

		[Fact]
		public void HomePageAndUserOptions_AreSavedAndReadBack_AndALayoutIsPublishedAndLoaded()
		{
			using (var bo = WCFServiceSupport.CreateImpl<ShellLayoutImpl>(this.session, ShellLayoutImpl.UriPath))
			{
				var home = new HomePageDataSet();
				var group = home.HomeTileGroup.NewHomeTileGroupRow();
				group.GroupID = 1;
				group.Title = "Sales";
				home.HomeTileGroup.Rows.Add(group);
				var tile = home.HomeTile.NewHomeTileRow();
				tile.GroupID = 1;
				tile.TileID = 1;
				tile.Type = "V";
				tile.FavoriteFolderSeq = 1;
				home.HomeTile.AddHomeTileRow(tile);
				bo.UpdateHomePageForUser(Type, SubType, Personal, home);

				var options = new UserOptionsDataSet();
				var row = options.UserOptions.NewUserOptionsRow();
				row.CompanyID = "EPIC06";
				row.AppLogoFile = "logo.png";
				options.UserOptions.AddUserOptionsRow(row);
				bo.UpdateUserOptionsForUser(Type, SubType, Personal, options);

				string warning = null;
				var readHome = bo.GetHomePageForUser(Type, SubType, Personal, ref warning);
				Assert.Equal("Sales", readHome.HomeTileGroup.FindByGroupID(1).Title);
				Assert.Equal(1, readHome.HomeTile.FindByGroupIDTileID(1, 1).FavoriteFolderSeq);
				Assert.Equal("logo.png", bo.GetUserOptionsForUser(Type, SubType, Personal).UserOptions.Cast<UserOptionsDataSet.UserOptionsRow>().Single(r => r.CompanyID == "EPIC06").AppLogoFile);

				bo.PublishLayout(Personal, "SALESLAYOUT", "", Type, SubType);
				Assert.True(bo.IsLayoutPublished("SALESLAYOUT", Type, SubType));
				Assert.Equal("SALESLAYOUT", bo.GetPublishedShellLayouts(Type, SubType, true).ShellLayoutList.Single().LayoutID);

				var layout = bo.SelectPublishedLayoutForUser("SALESLAYOUT", Type, SubType, false);
				var loaded = new HomePageDataSet();
				// The published layout carries the home page as XML text, loaded here into a fresh
				// dataset.
				loaded.ReadXml(new System.IO.StringReader(layout.ShellLayout[0].ShellHomePage));
				Assert.Equal("Sales", loaded.HomeTileGroup.FindByGroupID(1).Title);
				// Once a published layout has been selected, the personal layout is reported
				// read-only.
				Assert.True(bo.IsCurrentPersonalLayoutReadonly(Type, SubType, Personal));
			}
		}

		[Fact]
		public void UserSettings_AreSavedAndReadBack()
		{
			using (var bo = WCFServiceSupport.CreateImpl<UserFileImpl>(this.session, UserFileImpl.UriPath))
			{
				var user = bo.GetByID("manager");
				Assert.Equal(new[] { "EPIC06", "EPIC07" }, user.UserFile[0].GetUserCompRows().Select(r => r.Company));

				bo.SaveSettings("manager", true, "EPIC07", true, true, true, true, false, true, false, true, false, false, 10, 20, 800, 600, 1, "SYSMNU", "MfgSys", "WS1", 1, 3, 4, "Blue", false, "Classic");
				var row = bo.GetByID("manager").UserFile[0];
				Assert.Equal("EPIC07", row.CurComp);
				Assert.Equal(800, row.WinWidth);
				Assert.Equal(2, row.ViewTreeOnly);

				// An unknown user makes GetByID throw; the exception type is left open.
				Assert.ThrowsAny<Exception>(() => bo.GetByID("clerk"));
			}
		}
	}
}
