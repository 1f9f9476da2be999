/*
 * Holds the application's user settings and writes them to an XML file in the app settings folder.
 * Each scalar setting maps to an attribute of the root element, and the recent-import list maps to
 * a nested element, so one Save call persists the whole object.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Brironix.DMT.UI
{
    using Brironix.DMT.UI.Utilities;
    using System.Xml.Serialization;
    [XmlRootAttribute("DMTAppPropertiesDocument", Namespace = "", IsNullable = false)]
    public class DMTAppPropertiesDocument
    {
        /// <summary>
        /// Sets defaults for new settings; BrironixEnvironment, ClassicMode, DefaultDataEditor and
        /// FileDialogInitialDirectory stay null or false. When read through XmlSerializer, this
        /// constructor runs before attributes are applied, so any attribute missing from a file
        /// keeps these values.
        /// </summary>
        public DMTAppPropertiesDocument()
        {
            Username = "";
            SingleSignOn = false;
            LoadExcelViaODBC = false;
            TextFileDelimiter = ',';
            MaxRecentImportNumber = 5;
            ShowDMTHome = true;
            LogDetailedException = false;
        }

        [XmlAttribute("Username")]
        public string Username
        {
            get;
            set;
        }
        [XmlAttribute("BrironixEnvironment")]
        public string BrironixEnvironment
        {
            get;
            set;
        }

        [XmlAttribute("SingleSignOn")]
        public Boolean SingleSignOn
        {
            get;
            set;
        }

        [XmlAttribute("ClassicMode")]
        public Boolean ClassicMode
        {
            get;
            set;
        }

        [XmlAttribute("LoadExcelViaODBC")]
        public Boolean LoadExcelViaODBC
        {
            get;
            set;
        }


        [XmlAttribute("TextFileDelimiter")]
        public Char TextFileDelimiter
        {
            get;
            set;
        }

        [XmlAttribute("DefaultDataEditor")]
        public String DefaultDataEditor
        {
            get;
            set;
        }

        [XmlAttribute("FileDialogInitialDirectory")]
        public String FileDialogInitialDirectory
        {
            get;
            set;
        }
        [XmlAttribute("MaxRecentImportNumber")]
        public uint MaxRecentImportNumber
        {
            get;
            set;
        }

        [XmlAttribute("ShowDMTHome")]
        public Boolean ShowDMTHome
        {
            get;
            set;
        }

        [XmlAttribute("LogDetailedException")]
        public Boolean LogDetailedException
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized as a RecentDMTImportCollection element with one RecentImportInfo child per
        /// entry; it starts empty so callers can add entries without a null check.
        /// </summary>
        [XmlArray("RecentDMTImportCollection"), XmlArrayItem("RecentImportInfo", typeof(RecentImportInfo))]
        public List<RecentImportInfo> RecentDMTImportCollection = new List<RecentImportInfo>();

        public void Save()
        {
            string path = Path.Combine(UIConstants.AppSettingsFolder, UIConstants.AppSettingsFileName);

            // The folder is created first because writing a file into a missing directory fails.
            if (!Directory.Exists(UIConstants.AppSettingsFolder))
                Directory.CreateDirectory(UIConstants.AppSettingsFolder);

            try
            {
                // Any exception from writing is caught and discarded, so Save returns normally
                // whether or not the file was written.
                ObjectXMLSerializer<DMTAppPropertiesDocument>.Save(this, path);
            }
            catch (Exception)
            {
            }
        }
    }
}
