namespace IceShell.Apps.Settings
{
    /// <summary>An entry of the theme selection list.</summary>
    public class EddThemeComboBoxItem
    {
        /// <summary>Gets or sets the theme.</summary>
        public EddThemes Theme { get; set; }

        /// <summary>Gets or sets the display name of the theme.</summary>
        public string Value { get; set; }
    }
}
