/*
 * Builds a MenuManager holding a few UD01-backed menu entries under its first folder and checks
 * menu search, favourites and the template builder's field selection. A static constructor
 * redirects the configuration home before any test runs. The settings file path, resolved once
 * into SettingsFile, therefore lands in a temporary folder. The favourites test reads that file
 * back with the XML serializer to see what AddRemoveFavorite saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Brironix.DMT.Lib;
using Brironix.DMT.Lib.Imports;
using Brironix.DMT.UI;
using Xunit;

namespace DMT.UI.Tests
{
    /// <summary>
    /// The DMT window's view-model logic that runs without WPF: menu search and favourites,
    /// the saved settings, and the template builder's field choice.
    /// </summary>
    public class ViewModelTests
    {
        /// <summary>
        /// Full path of the saved settings file, fixed once for all tests by the static
        /// constructor.
        /// </summary>
        private static readonly string SettingsFile;

        static ViewModelTests()
        {
            // The settings file lives in the user's application data folder: point that at a
            // folder of the test's own before the program first asks for it.
            string home = Path.Combine(Path.GetTempPath(), "dmt-ui-tests-" + Guid.NewGuid().ToString("N"));
            // The Guid suffix gives each run its own settings folder.
            Directory.CreateDirectory(home);
            // On Unix the runtime resolves SpecialFolder.ApplicationData from XDG_CONFIG_HOME, so
            // the path built on the next line falls under home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brironix DMT", "DMT.ConfigAppSettings");
        }

        /// <summary>
        /// Each description becomes an entry for the same import type under the manager's first
        /// folder; only the descriptions differ, so searches can tell the entries apart.
        /// </summary>
        private static MenuManager NewMenu(params string[] imports)
        {
            var menuManager = new MenuManager(new DMTSession(), new Arguments(new string[0]));
            FolderMenuItem folder = menuManager.MenuItems.First();
            foreach (string description in imports)
            {
                menuManager.AllImports.Add(new ImportMenuItem(description, 10, typeof(UD01Import), null, "Management/UD Tables", folder, true));
            }

            return menuManager;
        }

        [Fact]
        public void MenuSearchFindsByTextAndByCapitalInitials()
        {
            var menu = new ModernMenuViewModel(NewMenu("Orders for Customers", "Customer Orders Export", "Part"), null, null);

            menu.SearchString = "orders";
            Assert.True(menu.InSearchMode);
            // Both matches come back in alphabetical order rather than the order they were added,
            // and "Part" is left out.
            Assert.Equal(new[] { "Customer Orders Export", "Orders for Customers" }, menu.FilteredMenuItems.Select(x => x.Description));

            // Initials count only in capitals: "CO" is Customer Orders, "Co" finds nothing.
            menu.SearchString = "CO";
            // Neither description contains the text "co", so the single hit comes from the
            // capitals C and O of Customer Orders; Orders for Customers has those capitals in the
            // other order.
            Assert.Equal(new[] { "Customer Orders Export" }, menu.FilteredMenuItems.Select(x => x.Description));
            menu.SearchString = "Co";
            Assert.Empty(menu.FilteredMenuItems);

            menu.ClearSearch();
            Assert.False(menu.InSearchMode);
        }

        [Fact]
        public void FavouritesComeFromTheSettingsAndAreToggledAndSaved()
        {
            MenuManager menuManager = NewMenu("UD01", "Part");
            var properties = new DMTAppPropertiesDocument();
            properties.RecentDMTImportCollection.Add(new RecentImportInfo("Part"));
            menuManager.PopulateFavoriteImportsMenu(properties);
            var menu = new ModernMenuViewModel(menuManager, null, null);
            // Found by its description "Favorites"; PopulateFavoriteImportsMenu filled it from
            // RecentDMTImportCollection before the view-model was built.
            FolderMenuItem favourites = menu.MenuItems.Single(x => x.Description == "Favorites");
            Assert.Equal(new[] { "Part" }, favourites.Children.Select(x => x.Description));

            // Toggling an entry that is not yet a favourite appends it and writes the settings
            // file at once, which the line after next reads back.
            menu.AddRemoveFavorite(menuManager.AllImports.Single(x => x.Description == "UD01"));
            Assert.Equal(new[] { "Part", "UD01" }, favourites.Children.Select(x => x.Description));
            Assert.Equal(new[] { "Part", "UD01" }, ObjectXMLSerializer<DMTAppPropertiesDocument>.Load(SettingsFile).RecentDMTImportCollection.Select(x => x.ImportName));

            // Toggling an existing favourite removes it from both the folder and the saved list.
            menu.AddRemoveFavorite(menuManager.AllImports.Single(x => x.Description == "Part"));
            Assert.Equal(new[] { "UD01" }, favourites.Children.Select(x => x.Description));
            Assert.Equal(new[] { "UD01" }, ObjectXMLSerializer<DMTAppPropertiesDocument>.Load(SettingsFile).RecentDMTImportCollection.Select(x => x.ImportName));
        }

        [Fact]
        public void TemplateBuilderPreselectsTheLoadedColumnsKeepsRequiredOnesAndFilters()
        {
            var data = new DataTable();
            data.Columns.Add("Key2");
            data.Columns.Add("Number01");
            var builder = new TemplateBuilderViewModel(null, new UD01Import(new DMTSession()), data, new DMTAppPropertiesDocument());
            // Returns the Name of each row in the builder's view whose Selected flag is set, in
            // view order; it is called again after each change.
            Func<string[]> selected = () => builder.TemplateView.Cast<DataRowView>().Where(x => (bool)x["Selected"]).Select(x => (string)x["Name"]).ToArray();

            // Only the columns present in the loaded DataTable start out selected.
            Assert.Equal(new[] { "Key2", "Number01" }, selected());

            // Unselecting keeps the required Key1.
            builder.UnselectAll();
            Assert.Equal(new[] { "Key1" }, selected());

            builder.SelectAll();
            builder.SearchText = "Key";
            // SearchText narrows the view to names containing "Key". After SelectAll, all five key
            // fields show as selected and Number01 is filtered out of the view.
            Assert.Equal(new[] { "Key1", "Key2", "Key3", "Key4", "Key5" }, selected());
        }
    }
}
