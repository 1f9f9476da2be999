/*
 * The settings page of the shell, built entirely in code and opened by Shell under KEY. The
 * constructor lays out the theme palettes, preset swatches, animation check boxes, tile depth list
 * and session buttons. Nothing theme-related works until OnLoaded creates the ThemeSelector from
 * the user's colour palette, so every theme handler checks it for null first. Preset clicks and
 * the colour window change the selector's current theme. ApplyTheme saves a copy for the current
 * company and makes it the shell's palette, while ResetTheme deletes the company theme and reloads
 * the default. The animation and tile-depth controls write straight to SessionMgr as soon as they
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Controls.Editors;
using IceShell.Apps.Controls;
using IceShell.Apps.Settings;
using IceShell.Resources;

namespace IceShell
{
    /// <summary>
    /// The shell's settings page: the colour theme (dark and light presets, editing the tile and
    /// background colours and the font, applying the theme to the current company, going back to the default), menu animations and home page tile depth, and the
    /// session settings (user, language, workstation, preferences).
    /// </summary>
    public class SettingsApp : BaseApp
    {
        /// <summary>
        /// App key that Shell.CreateApp switches on to build this page.
        /// </summary>
        public const string KEY = "settings";

        private readonly FontPropertySettings fontSettings = new FontPropertySettings();
        private readonly CheckBox menuAnimationCheck = new CheckBox();
        private readonly CheckBox loadingAnimationCheck = new CheckBox();
        private readonly ComboBox tileDepthCombo = new ComboBox();
        private ThemeSelector themeSelector;

        public SettingsApp()
        {
            // Built in code, so without a XAML name scope: BaseApp registers and finds its header
            // by name in this one.
            NameScope.SetNameScope(this, new NameScope());
            // Row 0 is sized to its content and nothing here adds to it; the scrolling page is
            // placed in row 1.
            LayoutRoot = new Grid();
            LayoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            LayoutRoot.RowDefinitions.Add(new RowDefinition());

            var page = new StackPanel { Margin = new Thickness(44, 8, 25, 8) };
            var scroller = new ScrollViewer { Content = page, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Grid.SetRow(scroller, 1);
            LayoutRoot.Children.Add(scroller);

            page.Children.Add(Heading(Strings.SettingsTileColors));
            // The palette controls get names such as "MainTileColorPalette" so they can be looked
            // up by name.
            MainTileColorPalette = new ColorPaletteControl { Name = "MainTileColorPalette", Margin = new Thickness(0, 4, 0, 4) };
            page.Children.Add(MainTileColorPalette);
            page.Children.Add(ActionButton(Strings.SettingsTileColors, (s, e) => EditColors(false)));

            page.Children.Add(Heading(Strings.SettingsBgColors));
            MainBgColorPalette = new ColorPaletteControl { Name = "MainBgColorPalette", Margin = new Thickness(0, 4, 0, 4) };
            page.Children.Add(MainBgColorPalette);
            page.Children.Add(ActionButton(Strings.SettingsBgColors, (s, e) => EditColors(true)));

            page.Children.Add(Heading(Strings.SelectColorsForDarkBg));
            var darkPresets = new WrapPanel();
            // Indexes 0 to 4 of the "palettes" resource are the dark-background presets and 5 to 6
            // the light ones, so that collection needs at least seven palettes of five colours
            // each.
            Palette1 = Preset(darkPresets, "Palette1", 0);
            Palette2 = Preset(darkPresets, "Palette2", 1);
            Palette3 = Preset(darkPresets, "Palette3", 2);
            Palette4 = Preset(darkPresets, "Palette4", 3);
            Palette5 = Preset(darkPresets, "Palette5", 4);
            page.Children.Add(darkPresets);

            page.Children.Add(Heading(Strings.SelectColorsForLightBg));
            var lightPresets = new WrapPanel();
            LightPalette1 = Preset(lightPresets, "LightPalette1", 5);
            LightPalette2 = Preset(lightPresets, "LightPalette2", 6);
            page.Children.Add(lightPresets);

            var themeButtons = new WrapPanel();
            themeButtons.Children.Add(ActionButton(Strings.App_Settings_Styling_LoadScheme, (s, e) => ApplyTheme()));
            themeButtons.Children.Add(ActionButton(Strings.App_Settings_Styling_UnloadTheme, (s, e) => ResetTheme()));
            page.Children.Add(themeButtons);

            page.Children.Add(Heading(Strings.App_Common_Settings));
            menuAnimationCheck.Content = Strings.App_Settings_ShowMenuAnimation;
            // Written to the session manager on every click, with no separate save step.
            menuAnimationCheck.Click += (s, e) => SessionMgr.ShowMenuAnimation = menuAnimationCheck.IsChecked == true;
            page.Children.Add(menuAnimationCheck);
            loadingAnimationCheck.Content = Strings.App_Settings_ShowLoadFormAnimation;
            loadingAnimationCheck.Click += (s, e) => SessionMgr.ShowLoadingFormAnimation = loadingAnimationCheck.IsChecked == true;
            page.Children.Add(loadingAnimationCheck);
            // The items are boxed ints 1 to 5, which the selection handler's int pattern and
            // OnLoaded's SelectedItem assignment both rely on.
            for (int depth = 1; depth <= 5; depth++)
            {
                tileDepthCombo.Items.Add(depth);
            }

            tileDepthCombo.Width = 80;
            tileDepthCombo.HorizontalAlignment = HorizontalAlignment.Left;
            tileDepthCombo.SelectionChanged += (s, e) =>
            {
                // The comparison keeps OnLoaded's initial selection of the stored depth from being
                // written back.
                if (tileDepthCombo.SelectedItem is int depth && depth != SessionMgr.HomePageTileDepth)
                {
                    SessionMgr.HomePageTileDepth = depth;
                    // The home page's static tile height limit changes along with the stored
                    // setting.
                    Apps.Home.Tile.MAX_TILE_HEIGHT = depth;
                }
            };
            page.Children.Add(new TextBlock { Text = Strings.App_Settings_HowManyTilesInVerticalHomePage, Margin = new Thickness(0, 8, 0, 2) });
            page.Children.Add(tileDepthCombo);

            var sessionButtons = new WrapPanel { Margin = new Thickness(0, 12, 0, 0) };
            sessionButtons.Children.Add(ActionButton(Strings.AppBar_ChangeUser, (s, e) => SessionMgr.ChangeUser()));
            sessionButtons.Children.Add(ActionButton(Strings.App_Settings_ChangeLanguage, (s, e) => SessionMgr.ChangeLanguage()));
            sessionButtons.Children.Add(ActionButton(Strings.App_Settings_ChangeWorkstation, (s, e) => SessionMgr.ChangeWorkstation()));
            sessionButtons.Children.Add(ActionButton(Strings.App_Settings_Preferences, (s, e) => SessionMgr.ShowPreferences()));
            page.Children.Add(sessionButtons);

            Content = LayoutRoot;
        }

        public override string Key
        {
            get { return KEY; }
        }

        public override string Title
        {
            get { return Strings.App_Common_Settings; }
        }

        /// <summary>
        /// The page's root; the theme palettes ("palettes", "BgPalettes") are found from it.
        /// </summary>
        public Grid LayoutRoot { get; }

        public ColorPaletteControl MainTileColorPalette { get; }

        public ColorPaletteControl MainBgColorPalette { get; }

        public ColorPaletteControl Palette1 { get; }

        public ColorPaletteControl Palette2 { get; }

        public ColorPaletteControl Palette3 { get; }

        public ColorPaletteControl Palette4 { get; }

        public ColorPaletteControl Palette5 { get; }

        public ColorPaletteControl LightPalette1 { get; }

        public ColorPaletteControl LightPalette2 { get; }

        protected override void OnLoaded()
        {
            // The selector is created only here, so theme buttons and presets clicked before the
            // page loads do nothing.
            themeSelector = new ThemeSelector(this, SessionMgr.UserColorPalette);
            themeSelector.SetPaletteControlsToCurrentTheme();
            fontSettings.ApplyCurrentTheme(themeSelector.CurrentTheme, this);
            // Only an explicit false leaves the box unchecked.
            menuAnimationCheck.IsChecked = SessionMgr.ShowMenuAnimation != false;
            loadingAnimationCheck.IsChecked = SessionMgr.ShowLoadingFormAnimation != false;
            // A stored depth outside 1 to 5 matches no item, so nothing is selected.
            tileDepthCombo.SelectedItem = SessionMgr.HomePageTileDepth;
        }

        public override void OnColorPaletteChanged()
        {
            base.OnColorPaletteChanged();
            // A palette change before the page has loaded has no selector to update yet.
            if (themeSelector != null)
            {
                themeSelector.SelectCurrentTheme(SessionMgr.UserColorPalette);
            }
        }

        /// <summary>
        /// A preset shows the colours of the tile palette ("palettes") ThemeSelector builds its theme from.
        /// </summary>
        private ColorPaletteControl Preset(Panel panel, string name, int palette)
        {
            // FindResource throws when "palettes" is not found, and too short a list or palette
            // makes the indexing fail.
            var colors = ((ColorPaletteCollection)FindResource("palettes"))[palette].Colors;
            var control = new ColorPaletteControl { Name = name, Margin = new Thickness(0, 4, 12, 4), Cursor = System.Windows.Input.Cursors.Hand,
                Color1 = colors[0], Color2 = colors[1], Color3 = colors[2], Color4 = colors[3], Color5 = colors[4] };
            control.MouseLeftButtonUp += (s, e) =>
            {
                // The font is reapplied only when the selector reports that the preset was taken.
                if (themeSelector != null && themeSelector.SelectPredefinedTheme(control))
                {
                    fontSettings.ApplyCurrentTheme(themeSelector.CurrentTheme, this);
                }
            };
            panel.Children.Add(control);
            return control;
        }

        /// <summary>
        /// Lets the user change the tile (or background) colours and the font of the theme being
        /// edited.
        /// </summary>
        private void EditColors(bool backgroundColors)
        {
            if (themeSelector == null)
            {
                return;
            }

            var window = new ColorSettingsWindow();
            // The window gets the selector's colour items, the tile-or-background flag and the
            // shared fontSettings.
            window.SetCurrentColorList(themeSelector.ColorItems, backgroundColors, fontSettings);
            if (window.ShowDialog() == true)
            {
                // Only on OK is the font state left in fontSettings stored in the theme; a missing
                // family is stored as a null family name.
                themeSelector.CurrentTheme.FontSettings = new FontData(
                    fontSettings.CurrentFontFamily != null ? fontSettings.CurrentFontFamily.Source : null,
                    fontSettings.CurrentFontWeight.ToString(),
                    fontSettings.CurrentFontSize);
                // Brings the palette swatches on the page in line with the theme after the edit.
                themeSelector.SetPaletteControlsToCurrentTheme();
            }
        }

        /// <summary>
        /// Saves the theme for the current company and shows it.
        /// </summary>
        private void ApplyTheme()
        {
            if (themeSelector == null)
            {
                return;
            }

            // The copy, not CurrentTheme itself, is the object that gets saved and applied.
            ColorTheme theme = themeSelector.CurrentTheme.Copy();
            // The theme is saved for the company before it is made the active palette.
            SessionMgr.SaveShellUserSettingsForCompany(SessionMgr.CurrentCompanyID, theme);
            SessionMgr.SetColorPalette(theme, SessionMgr.CurrentCompanyID);
        }

        /// <summary>
        /// Drops the company's own theme and goes back to the default theme.
        /// </summary>
        private void ResetTheme()
        {
            string companyID = SessionMgr.CurrentCompanyID;
            // The company's settings are deleted only when a company-specific theme exists.
            if (SessionMgr.CompanySpecificThemeExists(companyID))
            {
                SessionMgr.DeleteShellUserSettingsForCompany(companyID);
            }

            // Resets the last palette, reloads the company's palette and then shows it in the
            // selector if the page has loaded.
            SessionMgr.LastColorPaletteReset();
            SessionMgr.ReloadColorPalette(companyID);
            themeSelector?.SelectCurrentTheme(SessionMgr.UserColorPalette);
        }

        private static TextBlock Heading(string text)
        {
            return new TextBlock { Text = text, FontSize = 20, Margin = new Thickness(0, 12, 0, 4) };
        }

        private static Button ActionButton(string text, RoutedEventHandler click)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 4, 8, 4), Padding = new Thickness(8, 2, 8, 2), HorizontalAlignment = HorizontalAlignment.Left };
            button.Click += click;
            return button;
        }
    }
}
