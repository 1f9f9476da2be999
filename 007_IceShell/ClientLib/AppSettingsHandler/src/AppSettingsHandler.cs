using System;
using System.IO;
using System.Xml;

namespace Ice.Lib
{
	/// <summary>
	/// The client's settings: the sysconfig file named on the command line (-Config=, looked up
	/// in the client's config folder when it has no folder). A setting is an element
	/// &lt;Name value="..."/&gt; in a section element; a value under userSettings replaces the one
	/// in the section asked, and the values the client writes go to userSettings.
	/// </summary>
	public static class AppSettingsHandler
	{
		private const string UserSettings = "userSettings";
		private const string ConfigFolder = "config";
		private const string DefaultConfigurationFileName = "default.sysconfig";

		private static readonly object sync = new object();
		private static XmlDocument document;
		private static string documentPath;

		/// <summary>
		/// The path of the sysconfig file.
		/// </summary>
		private static string ConfigurationPath
		{
			get
			{
				if (documentPath == null)
				{
					string name = CommandArguments.Current.ConfigurationFileName;
					if (string.IsNullOrEmpty(name))
					{
						name = DefaultConfigurationFileName;
					}

					documentPath = Path.IsPathRooted(name) || File.Exists(name) ? Path.GetFullPath(name) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFolder, name);
				}

				return documentPath;
			}
		}

		public static string AuthenticationMode
		{
			get { return GetValue("AuthenticationMode", "Basic"); }
		}

		public static string HelpAboutTitleText
		{
			get { return GetValue("HelpAboutTitleText", string.Empty); }
		}

		public static string SplashImage
		{
			get { return GetValue("SplashImage", string.Empty); }
		}

		public static bool SetFormToScreenSize
		{
			get { return GetBoolean(AppSettingsSections.General, "SetFormToScreenSize", false); }
		}

		public static string GetValue(string key, string defaultValue)
		{
			return GetValue(AppSettingsSections.General, key, defaultValue);
		}

		/// <summary>
		/// The value of key in section; null when the sysconfig has no such setting.
		/// </summary>
		public static string GetValue(AppSettingsSections section, string key)
		{
			return GetValue(section, key, null);
		}

		public static string GetValue(AppSettingsSections section, string key, string defaultValue)
		{
			return GetValueOfElement(SectionElement(section), key, defaultValue);
		}

		/// <summary>
		/// A value of any element of the sysconfig (userSettings first).
		/// </summary>
		public static string GetValueOfElement(string elementName, string key, string defaultValue)
		{
			lock (sync)
			{
				var root = Load().DocumentElement;
				return Find(root, UserSettings, key) ?? Find(root, elementName, key) ?? defaultValue;
			}
		}

		public static bool GetBoolean(AppSettingsSections section, string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(GetValue(section, key, null), out value) ? value : defaultValue;
		}

		/// <summary>
		/// Writes the value under userSettings and saves the file.
		/// </summary>
		public static void SetValue(string key, string value)
		{
			lock (sync)
			{
				var doc = Load();
				var section = doc.DocumentElement[UserSettings] ?? (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(UserSettings));
				var element = section[key] ?? (XmlElement)section.AppendChild(doc.CreateElement(key));
				element.SetAttribute("value", value ?? string.Empty);
				Save(doc);
			}
		}

		/// <summary>
		/// Forgets the user name and password the client kept for an automatic logon.
		/// </summary>
		public static void ClearCredentials()
		{
			lock (sync)
			{
				var doc = Load();
				var section = doc.DocumentElement[UserSettings];
				if (section == null)
				{
					return;
				}

				bool changed = false;
				foreach (var name in new[] { "UserID", "Password" })
				{
					var element = section[name];
					if (element != null)
					{
						section.RemoveChild(element);
						changed = true;
					}
				}

				if (changed)
				{
					Save(doc);
				}
			}
		}

		private static string SectionElement(AppSettingsSections section)
		{
			return section == AppSettingsSections.General ? "appSettings" : section.ToString();
		}

		private static string Find(XmlElement root, string section, string key)
		{
			var element = root?[section]?[key];
			return element != null && element.HasAttribute("value") ? element.GetAttribute("value") : null;
		}

		private static XmlDocument Load()
		{
			if (document == null)
			{
				var doc = new XmlDocument { XmlResolver = null };
				if (File.Exists(ConfigurationPath))
				{
					doc.Load(ConfigurationPath);
				}
				else
				{
					doc.LoadXml("<configuration><appSettings /></configuration>");
				}

				document = doc;
			}

			return document;
		}

		private static void Save(XmlDocument doc)
		{
			if (File.Exists(ConfigurationPath))
			{
				doc.Save(ConfigurationPath);
			}
		}
	}
}
