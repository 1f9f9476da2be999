using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media;
using Ice.BO;

namespace IceShell.Apps.Controls
{
    /// <summary>
    /// A colour theme of the shell: named colours (tile colours, backgrounds, bar and highlight
    /// colours) and the font. A theme is predefined, built from the theme presets, or read from
    /// the user's options for a company, where it is stored as the theme name, the colours (JSON)
    /// and the font.
    /// </summary>
    public class ColorTheme
    {
        /// <summary>
        /// Colour the menu (tree and zoom bars) is drawn on.
        /// </summary>
        public const string MenuBgColorName = ColorNames.Background2;

        /// <summary>
        /// Colour of the icon tiles' background.
        /// </summary>
        public const string ColorNameForIconTileBackground = ColorNames.Color1;

        /// <summary>
        /// Name of the predefined (default) theme.
        /// </summary>
        public const string PredefinedThemeName = "Palette1";

        internal const string ThemeNameColumn = "ThemeName";
        internal const string ThemeColorsColumn = "ThemeColors";
        internal const string FontFamilyColumn = "ThemeFontFamily";
        internal const string FontWeightColumn = "ThemeFontWeight";
        internal const string FontSizeColumn = "ThemeFontSize";
        internal const string EddThemeColumn = "EddTheme";

        private readonly Dictionary<string, ColorItem> colors;
        private FontData fontSettings;

        /// <summary>
        /// An empty theme (not defined).
        /// </summary>
        public ColorTheme()
        {
            colors = new Dictionary<string, ColorItem>(StringComparer.OrdinalIgnoreCase);
        }

        public ColorTheme(string name, Dictionary<string, ColorItem> colorItems, FontData fontSettings)
        {
            DefaultPalette = name;
            colors = new Dictionary<string, ColorItem>(colorItems ?? new Dictionary<string, ColorItem>(), StringComparer.OrdinalIgnoreCase);
            this.fontSettings = fontSettings;
        }

        /// <summary>
        /// The name of the theme (the preset it came from).
        /// </summary>
        public string DefaultPalette { get; private set; }

        /// <summary>
        /// The theme's font; a theme without one uses the default font (FontData with no values).
        /// </summary>
        public FontData FontSettings
        {
            get { return fontSettings ?? (fontSettings = new FontData()); }
            set { fontSettings = value; }
        }

        /// <summary>
        /// The logo saved with the user's options for the company, shown when the company has no
        /// logo of its own.
        /// </summary>
        public byte[] AppLogoBlob { get; set; }

        /// <summary>
        /// The data discovery pages' theme that goes with this theme.
        /// </summary>
        public Settings.EddThemes EddTheme { get; set; }

        /// <summary>
        /// True when the theme has colours.
        /// </summary>
        public bool IsDefined
        {
            get { return colors.Count > 0; }
        }

        /// <summary>
        /// The colour with the id, or null.
        /// </summary>
        public ColorItem GetItem(string colorID)
        {
            ColorItem item;
            return colorID != null && colors.TryGetValue(colorID, out item) ? item : null;
        }

        public List<ColorItem> GetColorList()
        {
            return colors.Values.ToList();
        }

        /// <summary>
        /// The text brush for the colour with the name (white when the theme has no such colour).
        /// </summary>
        public Brush GetFgColor(string colorID)
        {
            ColorItem item = GetItem(colorID);
            return item != null && item.TileFg != null ? (Brush)item.TileFg : Brushes.White;
        }

        /// <summary>
        /// A deep copy, so the copy can be edited without changing this theme.
        /// </summary>
        public ColorTheme Copy()
        {
            Dictionary<string, ColorItem> copied = ColorPaletteBuilder.DeserializePalette(ColorPaletteBuilder.SerializePalette(colors))
                ?? new Dictionary<string, ColorItem>();
            var font = new FontData
            {
                CurrentFontFamily = FontSettings.CurrentFontFamily,
                CurrentFontWeight = FontSettings.CurrentFontWeight,
                CurrentFontSize = FontSettings.CurrentFontSize
            };
            return new ColorTheme(DefaultPalette, copied, font) { AppLogoBlob = AppLogoBlob, EddTheme = EddTheme };
        }

        /// <summary>
        /// Writes the theme into a user options row.
        /// </summary>
        public void SaveUserOptionsRow(UserOptionsDataSet.UserOptionsRow row)
        {
            // The theme travels in its own columns of the user's options; a table read without
            // them gets them here.
            EnsureColumn(row.Table, ThemeNameColumn, typeof(string));
            EnsureColumn(row.Table, ThemeColorsColumn, typeof(string));
            EnsureColumn(row.Table, FontFamilyColumn, typeof(string));
            EnsureColumn(row.Table, FontWeightColumn, typeof(string));
            EnsureColumn(row.Table, FontSizeColumn, typeof(decimal));
            EnsureColumn(row.Table, EddThemeColumn, typeof(string));
            row[ThemeNameColumn] = DefaultPalette ?? string.Empty;
            row[ThemeColorsColumn] = ColorPaletteBuilder.SerializePalette(colors);
            row[FontFamilyColumn] = FontSettings.CurrentFontFamily != null ? FontSettings.CurrentFontFamily.Source : string.Empty;
            row[FontWeightColumn] = FontSettings.CurrentFontWeight.HasValue ? FontSettings.CurrentFontWeight.Value.ToString() : string.Empty;
            row[FontSizeColumn] = (decimal)FontSettings.CurrentFontSize;
            row[EddThemeColumn] = EddTheme.ToString();
        }

        /// <summary>
        /// Reads the theme saved in a user options row; a row without colours gives an empty theme.
        /// </summary>
        public static ColorTheme CreateFromUserRow(UserOptionsDataSet.UserOptionsRow row)
        {
            Dictionary<string, ColorItem> palette = ColorPaletteBuilder.DeserializePalette(Text(row, ThemeColorsColumn));
            if (palette == null)
            {
                return new ColorTheme();
            }

            double fontSize = 0;
            if (row.Table.Columns.Contains(FontSizeColumn) && !row.IsNull(FontSizeColumn))
            {
                fontSize = Convert.ToDouble(row[FontSizeColumn]);
            }

            var font = new FontData(Text(row, FontFamilyColumn), Text(row, FontWeightColumn), fontSize);
            Settings.EddThemes eddTheme;
            Enum.TryParse(Text(row, EddThemeColumn), out eddTheme);
            return new ColorTheme(Text(row, ThemeNameColumn), palette, font)
            {
                AppLogoBlob = row.Table.Columns.Contains("AppLogoBlob") && !row.IsNull("AppLogoBlob") ? row.AppLogoBlob : null,
                EddTheme = eddTheme
            };
        }

        /// <summary>
        /// The shell's default theme: blue, green, orange, red and purple tiles on a dark
        /// background with white text.
        /// </summary>
        public static ColorTheme CreateFromPredefinedTheme()
        {
            Dictionary<string, ColorItem> palette = new ColorPaletteBuilder("#FFFFFFFF")
                .WithColorItem(ColorNames.Color1, "#FF1BA1E2")
                .WithColorItem(ColorNames.Color2, "#FF60A917")
                .WithColorItem(ColorNames.Color3, "#FFFA6800")
                .WithColorItem(ColorNames.Color4, "#FFA20025")
                .WithColorItem(ColorNames.Color5, "#FF6A00FF")
                .WithColorItem(ColorNames.Background1, "#FF1D1D1D")
                .WithColorItem(ColorNames.Background2, "#FF2D2D2D")
                .WithColorItem(ColorNames.Background3, "#FF3D3D3D")
                .WithColorItem(ColorNames.Background4, "#FF4D4D4D")
                .WithColorItem(ColorNames.ColorBars, "#FF1D1D1D")
                .WithColorItem(ColorNames.HighlightColor, "#FF1BA1E2")
                .BuildPalette();
            foreach (string id in new[] { ColorNames.Background1, ColorNames.Background2, ColorNames.Background3, ColorNames.Background4, ColorNames.ColorBars })
            {
                palette[id].IsTileColor = false;
            }

            return new ColorTheme(PredefinedThemeName, palette, new FontData());
        }

        /// <summary>
        /// The colours used next to the web home page: its header is blue with white text, so the
        /// bars take that blue; a copy is changed, the user's theme stays as it is.
        /// </summary>
        public static ColorTheme UpdateForWeb(ColorTheme theme)
        {
            ColorTheme webTheme = theme.Copy();
            ColorItem bars = webTheme.GetItem(ColorNames.ColorBars);
            if (bars != null)
            {
                bars.BgColor = ColorUtilities.GetColorFromHex("#FF0064A3");
                bars.FgColor = Colors.White;
                bars.AlternateIconColor = false;
            }

            return webTheme;
        }

        private static void EnsureColumn(DataTable table, string column, Type type)
        {
            if (!table.Columns.Contains(column))
            {
                table.Columns.Add(column, type);
            }
        }

        private static string Text(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return null;
            }

            return Convert.ToString(row[column]);
        }
    }
}
