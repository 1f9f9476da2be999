using System;
using System.Configuration;
using System.Runtime.Serialization;
using Brironix.ServiceModel.Headers;

namespace Brironix.Hosting
{
    [DataContract]
	public class CallSettings : ICallHeader, ICloneable
	{
		/// <summary>
		/// These are assigned in the static constructor, before any instance or DefaultCallSettings
		/// exists.
		/// </summary>
		public static string HeaderName;
		public static string HeaderNamespace;

        public string Name
        {
            get
            {
                return CallSettings.HeaderName;
            }
        }

        public string Namespace
        {
            get
            {
                return CallSettings.HeaderNamespace;
            }
        }

        /// <summary>
        /// Default <see cref="CallSettings"/> based upon the settings in the application configuration file for the current
        /// execution domain.
        /// </summary>
        public static CallSettings DefaultCallSettings { get; private set; }

		/// <summary>
		/// This runs once per AppDomain, so later edits to the configuration value are not seen.
		/// The value is split on ';' and then on the first '='. For example, "Company=C1;Plant=P1"
		/// sets Company to "C1"; Plant is ignored because only "company" is read.
		/// </summary>
		static CallSettings()
        {
            HeaderName = "CallSettings";
			HeaderNamespace = "urn:epic:headers:CallSettings";

            DefaultCallSettings = new CallSettings();
            var settings = ConfigurationManager.AppSettings.Get("DefaultCallSettings");
            if (!string.IsNullOrEmpty(settings))
            {
                var splitSettings = settings.Split(';');
                foreach (var setting in splitSettings)
                {
                    // Entries with no '=' are skipped. The value keeps any further '=' characters.
                    int equalPos = setting.IndexOf('=');
                    if (equalPos >= 0)
                    {
                        string name = setting.Substring(0, equalPos);
                        string value = setting.Substring(equalPos + 1);
                        // The name is not trimmed, so " company=C1" does not match. A later
                        // company entry overwrites an earlier one.
                        if (name.Equals("company", StringComparison.OrdinalIgnoreCase))
                        {
                            DefaultCallSettings.Company = value;
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Leaves every member null. Only the static constructor uses it, to build the default.
		/// </summary>
		internal CallSettings()
		{
		}

        /// <summary>
        /// Constructs a CallSettings object with the specified values for the defined members.
        /// </summary>
        /// <param name="company">Company to set for the call.</param>
        /// <param name="plant">Plant to set for the call.</param>
        /// <param name="language">Language to set for the call.</param>
        /// <param name="formatCulture">Format culture to use to the call.</param>
        public CallSettings(string company, string plant, string language, string formatCulture)
        {
            Company = company;
            Plant = plant;
            Language = language;
            FormatCulture = formatCulture;
        }

        /// <summary>
        /// Gets or sets the company for the call.
        /// </summary>
        [DataMember]
		public string Company { get; set; }

        /// <summary>
        /// Gets or sets the plant for the call.
        /// </summary>
        [DataMember]
        public string Plant { get; set; }

        /// <summary>
        /// Gets or sets the language for the call.
        /// </summary>
        [DataMember]
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the format culture for the call.
        /// </summary>
        [DataMember]
        public string FormatCulture { get; set; }

        /// <summary>
        /// Gets or sets the timezone offset included with the call.
        /// The value is the number of minutes to add/substract to
        /// the current UTC time to get to client timezone.
        /// i.e.  For EST TimeZoneOffset will be -300
        /// </summary>
        [DataMember]
        public short? TimezoneOffset { get; set; }

		/// <summary>
		/// Copies all five data members, including TimezoneOffset, which the public constructor
		/// does not take.
		/// </summary>
		public object Clone()
		{
			return new CallSettings(Company, Plant, Language, FormatCulture)
			{
				TimezoneOffset = this.TimezoneOffset
			};
		}
    }
}
