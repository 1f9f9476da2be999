/*
 * Holds the colour theme being edited on a settings page, together with a fixed table of preset
 * themes built from that page's palette resources. The constructor builds five dark-background
 * presets and two light-background presets in a case-insensitive dictionary, then copies the
 * starting theme into CurrentTheme. Selecting a preset or a saved palette replaces CurrentTheme
 * with a copy and drops the cached ColorItems list. It then pushes ten of the theme's colours into
 * the page's two palette controls. ColorItems is rebuilt from CurrentTheme on its next read.
 */
using Infragistics.Controls.Editors;
using IceShell.Apps.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace IceShell
{
    internal class ThemeSelector
    {
        /// <summary>
        /// The page whose palette controls SetPaletteControlsToCurrentTheme writes to, and whose
        /// resources the presets are built from.
        /// </summary>
        SettingsApp _settingsPage;
        /// <summary>
        /// Cache behind ColorItems; null means the next read rebuilds it.
        /// </summary>
        ObservableCollection<ColorItem> _colorItems;

        public ColorTheme CurrentTheme { get; private set; }
        /// <summary>
        /// Filled only in the constructor; a second preset with the same key, compared
        /// case-insensitively, would make Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, ColorTheme> ThemePresets { get; } = new Dictionary<string, ColorTheme>(StringComparer.OrdinalIgnoreCase);

        public ThemeSelector(SettingsApp settings, ColorTheme currentTheme)
        {
            _settingsPage = settings;
            // The presets must exist before any selection, since SelectPredefinedTheme only looks
            // them up and never builds one.
            CreateDarkBgPresets(settings);
            CreateLightBgPresets(settings);

            SetCurrentTheme(currentTheme);
        }

        /// <summary>
        /// Every theme change passes through here, so CurrentTheme and the ColorItems cache are
        /// always replaced together.
        /// </summary>
        void SetCurrentTheme(ColorTheme currentTheme)
        {
            CurrentTheme = currentTheme.Copy();
            // Drops the cached list so ColorItems rebuilds it from this theme on its next read.
            _colorItems = null;
        }

        internal void SelectCurrentTheme(ColorTheme lastColorPalette)
        {
            // Restores a given palette, such as a previously saved one, and refreshes the
            // controls; unlike SelectPredefinedTheme it does not need a matching preset.
            SetCurrentTheme(lastColorPalette);

            SetPaletteControlsToCurrentTheme();
        }

        internal bool SelectPredefinedTheme(ColorPaletteControl newPalette)
        {
            // Looks up the palette control's Name without regard to case; a name with no preset
            // returns false and leaves CurrentTheme and the controls as they were. Presets are
            // keyed by the theme's DefaultPalette, so that value must match the control name.
            if (ThemePresets.TryGetValue(newPalette.Name, out ColorTheme theme) == false)
                return false;

            // A copy, so that edits on the settings page leave the stored preset as it was.
            SetCurrentTheme(theme);
            SetPaletteControlsToCurrentTheme();
            return true;
        }
        public void SetPaletteControlsToCurrentTheme()
        {
            // The five tile colours come from FaveColor1 to FaveColor5, and the five background
            // colours from MainBackground, Background2 to Background4, and ShellBarsColor.
            // HighlightColor is not shown in either control.
            _settingsPage.MainTileColorPalette.Color1 = CurrentTheme.GetItem("FaveColor1").TileBg;
            _settingsPage.MainTileColorPalette.Color2 = CurrentTheme.GetItem("FaveColor2").TileBg;
            _settingsPage.MainTileColorPalette.Color3 = CurrentTheme.GetItem("FaveColor3").TileBg;
            _settingsPage.MainTileColorPalette.Color4 = CurrentTheme.GetItem("FaveColor4").TileBg;
            _settingsPage.MainTileColorPalette.Color5 = CurrentTheme.GetItem("FaveColor5").TileBg;

            _settingsPage.MainBgColorPalette.Color1 = CurrentTheme.GetItem("MainBackground").TileBg;
            _settingsPage.MainBgColorPalette.Color2 = CurrentTheme.GetItem("Background2").TileBg;
            _settingsPage.MainBgColorPalette.Color3 = CurrentTheme.GetItem("Background3").TileBg;
            _settingsPage.MainBgColorPalette.Color4 = CurrentTheme.GetItem("Background4").TileBg;
            _settingsPage.MainBgColorPalette.Color5 = CurrentTheme.GetItem("ShellBarsColor").TileBg;
        }

        /// <summary>
        /// Built lazily from CurrentTheme and cached until another theme is selected.
        /// </summary>
        public ObservableCollection<ColorItem> ColorItems
        {
            get
            {
                // Callers holding the old collection keep it after a theme change; only a fresh
                // read of this property returns the rebuilt list.
                if (_colorItems == null)
                {
                    var colorItems = CurrentTheme.GetColorList();
                    _colorItems = new ObservableCollection<ColorItem>(colorItems);
                }
                return _colorItems;
            }
        }
        #region ColorPresets
        void CreateLightBgPresets(SettingsApp settings)
        {
            // FindResource throws when a key is missing. The light presets pair tile palettes 5
            // and 6 with background palettes 1 and 2, so those collections need at least seven and
            // three entries.
            var tilePalettes = (ColorPaletteCollection)settings.LayoutRoot.FindResource("palettes");
            var bgPalettes = (ColorPaletteCollection)settings.LayoutRoot.FindResource("BgPalettes");

            CreateLightBgPreset(settings.LightPalette1, GetLightBgColorItems1(tilePalettes[5], bgPalettes[1]));

            CreateLightBgPreset(settings.LightPalette2, GetLightBgColorItems2(tilePalettes[6], bgPalettes[2]));
        }

        void CreateDarkBgPresets(SettingsApp settings)
        {
            var tilePalettes = (ColorPaletteCollection)settings.LayoutRoot.FindResource("palettes");
            // All five dark presets share background palette 0; only the tile palette changes,
            // running from index 0 to 4.
            var bgPalette = ((ColorPaletteCollection)settings.LayoutRoot.FindResource("BgPalettes"))[0];

            CreateDarkBgPreset(settings.Palette1, GetDarkBgColorItems(tilePalettes[0], bgPalette));

            CreateDarkBgPreset(settings.Palette2, GetDarkBgColorItems(tilePalettes[1], bgPalette));

            CreateDarkBgPreset(settings.Palette3, GetDarkBgColorItems(tilePalettes[2], bgPalette));

            CreateDarkBgPreset(settings.Palette4, GetDarkBgColorItems(tilePalettes[3], bgPalette));

            CreateDarkBgPreset(settings.Palette5, GetDarkBgColorItems(tilePalettes[4], bgPalette));
        }

        void CreateDarkBgPreset(ColorPaletteControl paletteCtrl, List<ColorItem> colorItems)
        {
            // Each ColorID may appear only once; a duplicate in the list makes Add throw
            // ArgumentException.
            var dict = new Dictionary<string, ColorItem>(StringComparer.OrdinalIgnoreCase);
            foreach (var ci in colorItems)
                dict.Add(ci.ColorID, ci);

            // Dark presets pass null as the font data, while light presets pass a FontData built
            // with "Normal".
            ColorTheme theme = new ColorTheme(paletteCtrl.Name, dict, null);
            // The key is the theme's DefaultPalette, which SelectPredefinedTheme later matches
            // against a palette control's Name.
            ThemePresets.Add(theme.DefaultPalette, theme);
        }

        List<ColorItem> GetDarkBgColorItems(ColorPalette presetTilePalette, ColorPalette presetBgPalette)
        {
            // Every entry gets white text. The tile palette needs at least five colours and the
            // background palette at least four.
            var fgColor = Colors.White;
            var colorItems = new List<ColorItem>()
            {
                new ColorItem("FaveColor1", true)
                {
                    // FaveColor1 to FaveColor5 take tile colours 0 to 4 and are marked true; the
                    // background entries take background colours 0 to 3 and are marked false.
                    BgColor = presetTilePalette.Colors[0].Color,
                    FgColor = fgColor,
                },
                new ColorItem("FaveColor2", true)
                {
                    BgColor = presetTilePalette.Colors[1].Color,
                    FgColor = fgColor,
                },
                new ColorItem("FaveColor3", true)
                {
                    BgColor = presetTilePalette.Colors[2].Color,
                    FgColor = fgColor,
                },
                new ColorItem("FaveColor4", true)
                {
                    BgColor = presetTilePalette.Colors[3].Color,
                    FgColor = fgColor,
                },
                new ColorItem("FaveColor5", true)
                {
                    BgColor = presetTilePalette.Colors[4].Color,
                    FgColor = fgColor,
                },
                new ColorItem("MainBackground", false)
                {
                    BgColor = presetBgPalette.Colors[0].Color,
                    FgColor = fgColor,
                },
                new ColorItem("Background2", false)
                {
                    BgColor = presetBgPalette.Colors[1].Color,
                    FgColor = fgColor,
                },
                new ColorItem("Background3", false)
                {
                    BgColor = presetBgPalette.Colors[2].Color,
                    FgColor = fgColor,
                },
                new ColorItem("Background4", false)
                {
                    BgColor = presetBgPalette.Colors[3].Color,
                    FgColor = fgColor,
                },
                new ColorItem("ShellBarsColor", false)
                {
                    BgColor = presetBgPalette.Colors[3].Color,
                    FgColor = fgColor,
                },
                new ColorItem("HighlightColor", true)
                {
                    BgColor = presetTilePalette.Colors[0].Color,
                    FgColor = fgColor,
                },
            };
            // ShellBarsColor repeats background colour 3, the same as Background4, and
            // HighlightColor repeats tile colour 0, the same as FaveColor1.
            return colorItems;
        }

        void CreateLightBgPreset(ColorPaletteControl paletteCtrl, List<ColorItem> colorItems)
        {
            var dict = new Dictionary<string, ColorItem>(StringComparer.OrdinalIgnoreCase);
            foreach (var ci in colorItems)
                dict.Add(ci.ColorID, ci);

            // Only the FontData argument differs from the dark presets; the dictionary and the key
            // are built the same way.
            ColorTheme theme = new ColorTheme(paletteCtrl.Name, dict, new FontData(null, "Normal", 0));
            ThemePresets.Add(theme.DefaultPalette, theme);
        }

        List<ColorItem> GetLightBgColorItems1(ColorPalette presetTilePalette, ColorPalette presetBgPalette)
        {
            // fgtile is used for white text and fgbg for black text; a few entries use a fixed hex
            // colour instead of either.
            var fgtile = Colors.White;
            var fgbg = Colors.Black;
            var colorItems = new List<ColorItem>()
            {
                new ColorItem("FaveColor1", true)
                {
                    // Unlike the dark set, ShellBarsColor takes background colour 4 here, so the
                    // background palette needs five colours. FaveColor5 gets black text with
                    // AlternateIconColor, and MainBackground and Background4 use fixed hex
                    // foregrounds.
                    BgColor = presetTilePalette.Colors[0].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor2", true)
                {
                    BgColor = presetTilePalette.Colors[1].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor3", true)
                {
                    BgColor = presetTilePalette.Colors[2].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor4", true)
                {
                    BgColor = presetTilePalette.Colors[3].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor5", true)
                {
                    BgColor = presetTilePalette.Colors[4].Color,
                    FgColor = fgbg,
                    AlternateIconColor = true,
                },
                new ColorItem("MainBackground", false)
                {
                    BgColor = presetBgPalette.Colors[0].Color,
                    FgColor = ColorUtilities.GetColorFromHex("#FF464646"),
                    AlternateIconColor = true,
                },
                new ColorItem("Background2", false)
                {
                    BgColor = presetBgPalette.Colors[1].Color,
                    FgColor = fgtile,
                },
                new ColorItem("Background3", false)
                {
                    BgColor = presetBgPalette.Colors[2].Color,
                    FgColor = fgtile,
                },
                new ColorItem("Background4", false)
                {
                    BgColor = presetBgPalette.Colors[3].Color,
                    FgColor = ColorUtilities.GetColorFromHex("#FFF68E4B"),
                },
                new ColorItem("ShellBarsColor", false)
                {
                    BgColor = presetBgPalette.Colors[4].Color,
                    FgColor = fgbg,
                },
                new ColorItem("HighlightColor", true)
                {
                    BgColor = presetTilePalette.Colors[0].Color,
                    FgColor = fgtile,
                },
            };
            // HighlightColor again repeats tile colour 0, the same as FaveColor1.
            return colorItems;
        }
        
        List<ColorItem> GetLightBgColorItems2(ColorPalette presetTilePalette, ColorPalette presetBgPalette)
        {
            // Uses the same white and black text colours as the first light set, but assigns them
            // to different entries.
            var fgtile = Colors.White;
            var fgbg = Colors.Black;
            var colorItems = new List<ColorItem>()
            {
                new ColorItem("FaveColor1", true)
                {
                    // FaveColor4 and FaveColor5 also get a fixed header background colour. Only
                    // FaveColor4 sets TileHeaderOpacity, so FaveColor5 keeps the ColorItem
                    // default. Most background entries use black text with AlternateIconColor;
                    // Background3 is the one that uses white.
                    BgColor = presetTilePalette.Colors[0].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor2", true)
                {
                    BgColor = presetTilePalette.Colors[1].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor3", true)
                {
                    BgColor = presetTilePalette.Colors[2].Color,
                    FgColor = fgtile,
                },
                new ColorItem("FaveColor4", true)
                {
                    BgColor = presetTilePalette.Colors[3].Color,
                    FgColor = fgbg,
                    AlternateIconColor = true,
                    TileHeaderBgColor=ColorUtilities.GetColorFromHex("#FF355772"),
                    TileHeaderOpacity=1.0,
                },
                new ColorItem("FaveColor5", true)
                {
                    BgColor = presetTilePalette.Colors[4].Color,
                    FgColor = fgtile,
                     TileHeaderBgColor=ColorUtilities.GetColorFromHex("#FF355772"),
                },
                new ColorItem("MainBackground", false)
                {
                    BgColor = presetBgPalette.Colors[0].Color,
                    FgColor = fgbg,
                    AlternateIconColor = true,
                },
                new ColorItem("Background2", false)
                {
                    BgColor = presetBgPalette.Colors[1].Color,
                    FgColor = fgbg,
                    AlternateIconColor = true,
                },
                new ColorItem("Background3", false)
                {
                    BgColor = presetBgPalette.Colors[2].Color,
                    FgColor = fgtile,
                },
                new ColorItem("Background4", false)
                {
                    BgColor = presetBgPalette.Colors[3].Color,
                    FgColor = fgbg,
                    AlternateIconColor = true,
                },
                new ColorItem("ShellBarsColor", false)
                {
                    BgColor = presetBgPalette.Colors[4].Color,
                    FgColor = fgbg,
                    AlternateIconColor = true,
                },
                new ColorItem("HighlightColor", true)
                {
                    BgColor = presetTilePalette.Colors[0].Color,
                    FgColor = fgtile,
                },
            };
            // As in the first light set, ShellBarsColor takes background colour 4 and
            // HighlightColor repeats tile colour 0.
            return colorItems;
        }
        #endregion
    }
}
