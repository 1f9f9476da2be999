/*
 * Stores the name of one recently used import as an element with an ImportName attribute; the
 * parameterless constructor lets XmlSerializer create instances when reading.
 */
using System.Xml.Serialization;

namespace Brironix.DMT.UI
{
    [XmlRootAttribute("RecentImportInfo", Namespace = "", IsNullable = false)]
    public class RecentImportInfo
    {
        private string _importName;

        [XmlAttribute("ImportName")]
        public string ImportName
        {
            get
            {
                return _importName;
            }
            set
            {
                _importName = value;
            }
        }

        public RecentImportInfo()
        {   }

        public RecentImportInfo(string importName)
        {
            this.ImportName = importName;
        }
    }
}
