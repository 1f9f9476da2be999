namespace IceShell.Apps.Settings
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Provides access to themes.</summary>
    public class EddThemeHelper
    {
        /// <summary> A list of themes. </summary>
        static Dictionary<EddThemes, string> themes = new Dictionary<EddThemes, string>()
            {
                {EddThemes.Light, "Brironix Light"},
                {EddThemes.Dark, "Brironix Dark"},
            };

        /// <summary>Gets the theme list.</summary>
        /// <returns>IEnumerable&lt;EddThemeComboBoxItem&gt;</returns>
        public static IEnumerable<EddThemeComboBoxItem> GetThemeList()
        {
            // The query is deferred, so each enumeration creates new combo box items.
            return themes.Select(t => new EddThemeComboBoxItem { Theme = t.Key, Value = t.Value });
        }

        /// <summary>Gets the current theme value.</summary>
        /// <returns>System.String.</returns>
        public static string GetCurrentThemeValue() 
        {
            var themeKey = BaseApp.SessionMgr.LastColorPalette.EddTheme;
            // The indexer throws KeyNotFoundException for a theme outside Light and Dark.
            return themes[themeKey];
        }
    }
}
