namespace Ice.Norvetra.TranslationTool.Properties
{
    using System.Collections.Specialized;
    using System.Configuration;

    /// <summary>
    /// The user's last choices on the translation form, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so the one shared Default can be read and written from
        /// more than one thread.
        /// </summary>
        private static Settings defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string VDirPath
        {
            get { return (string)this["VDirPath"]; }
            set { this["VDirPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string VantgPath
        {
            get { return (string)this["VantgPath"]; }
            set { this["VantgPath"] = value; }
        }

        /// <summary>
        /// The default text "0" is converted to an int when the setting is first read, so the cast
        /// in the getter holds on a fresh profile.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Mode
        {
            get { return (int)this["Mode"]; }
            set { this["Mode"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FolderPath
        {
            get { return (string)this["FolderPath"]; }
            set { this["FolderPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SelectFolder
        {
            get { return (bool)this["SelectFolder"]; }
            set { this["SelectFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool StrictVersionCheck
        {
            get { return (bool)this["StrictVersionCheck"]; }
            set { this["StrictVersionCheck"] = value; }
        }

        /// <summary>
        /// This setting has no DefaultSettingValue, so it is null until first assigned. The same
        /// holds for UncheckedProjectList. Callers must check for null before adding names.
        /// </summary>
        [UserScopedSetting]
        public StringCollection CheckedProjectList
        {
            get { return (StringCollection)this["CheckedProjectList"]; }
            set { this["CheckedProjectList"] = value; }
        }

        [UserScopedSetting]
        public StringCollection UncheckedProjectList
        {
            get { return (StringCollection)this["UncheckedProjectList"]; }
            set { this["UncheckedProjectList"] = value; }
        }
    }
}
