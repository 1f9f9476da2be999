/*
 * Holds the shell's per-user settings, one shared instance reached through Default. Each property
 * reads and writes its value through the ApplicationSettingsBase indexer under its own name and
 * casts it to the property's type. When nothing is stored, the DefaultSettingValue text is used,
 * converted to that type. ResetDefault puts every value back to those defaults.
 */
using System.Configuration;

namespace IceShell.Properties
{
    /// <summary>
    /// The shell's user settings, kept per user between sessions.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so it can be used from several threads; every caller
        /// shares this one object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Puts the settings back to their defaults (for a user who just logged on).
        /// </summary>
        public static void ResetDefault()
        {
            // Reset acts on the shared instance, so readers of Default see the default values from
            // then on.
            defaultInstance.Reset();
        }

        /// <summary>
        /// The default "1" is converted to the double 1.0; the getter's cast needs the stored value
        /// to be a double.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double MenuTreeZoomLevel
        {
            get { return (double)this["MenuTreeZoomLevel"]; }
            set { this["MenuTreeZoomLevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastMenuFolderOpened
        {
            get { return (string)this["LastMenuFolderOpened"]; }
            set { this["LastMenuFolderOpened"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastViewDisplayed
        {
            get { return (string)this["LastViewDisplayed"]; }
            set { this["LastViewDisplayed"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ContentsView
        {
            get { return (string)this["ContentsView"]; }
            set { this["ContentsView"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowLoadingFormAnnimation
        {
            get { return (bool)this["ShowLoadingFormAnnimation"]; }
            set { this["ShowLoadingFormAnnimation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowMenuAnimation
        {
            get { return (bool)this["ShowMenuAnimation"]; }
            set { this["ShowMenuAnimation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public int HomePageTileDepth
        {
            // The default text "3" becomes the int 3 here.
            get { return (int)this["HomePageTileDepth"]; }
            set { this["HomePageTileDepth"] = value; }
        }

        /// <summary>
        /// Unlike the other settings this one has no DefaultSettingValue attribute.
        /// </summary>
        [UserScopedSetting]
        public string SearchProviders
        {
            get { return (string)this["SearchProviders"]; }
            set { this["SearchProviders"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LaunchClassicMenu
        {
            get { return (bool)this["LaunchClassicMenu"]; }
            set { this["LaunchClassicMenu"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowActiveHomePage
        {
            get { return (bool)this["ShowActiveHomePage"]; }
            set { this["ShowActiveHomePage"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ShellWindowBounds
        {
            // The bounds are kept as a string; its format is whatever the code that writes it
            // uses, and nothing here parses it.
            get { return (string)this["ShellWindowBounds"]; }
            set { this["ShellWindowBounds"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ShellWindowState
        {
            get { return (string)this["ShellWindowState"]; }
            set { this["ShellWindowState"] = value; }
        }
    }
}
