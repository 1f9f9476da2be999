/*
 * Keeps an XML record, under metadata\ReferenceMaps\UsedByDoc.xml, of which assemblies use each
 * adapter or BO assembly. Each used assembly is an Assembly element keyed by its type and name,
 * with one UsedBy child per using assembly. The string overload of AddUsedBy classifies both names
 * by their prefixes and passes them to the typed overload, which finds or creates the elements.
 * Save writes the file only if a new UsedBy entry was added.
 */
using System;
using Mvp.Xml.Common.XPath;
using System.Xml;
using System.Xml.XPath;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    ///This is a document that lets us know about what assemblies call into each other. The purpose is for the website to be able to
    ///load up BOs contained in the BO assemblies, even if they were never used in the code before. Used for the client proxies
    ///ado.net paradigm
    ///Each assembly gives a list of all assemblies that refer to one of its types.
    /// </summary>
    internal class UsedByDoc
    {
        /// <summary>
        /// Names are stored as the UsedBy type attribute through Enum.GetName.
        /// </summary>
        public enum UsedByType
        {
            AdapterType,
            AppType
        }

        /// <summary>
        /// None marks an assembly that is not recorded; the string overload only produces
        /// AdapterType or BOType, so LibRef and IFType arrive only through the typed overload.
        /// </summary>
        public enum UsedType
        {
            AdapterType,
            BOType,
            LibRef,
            IFType,
            None
        }

        private XmlDocument document;
        private string docPath;
        private XmlElement root;
        private bool docChanged = false;
        private DynamicContext ctx;

        public UsedByDoc(string vdirFolder)
        {
            ctx = new DynamicContext();
            document = new XmlDocument();
            docPath = vdirFolder + @"\metadata\ReferenceMaps\UsedByDoc.xml";
            if (NORVETRAFileTransfer.FileExists(docPath))
            {
                document = NORVETRAFileTransfer.GetXmlFile(docPath);
                root = (XmlElement)document.SelectSingleNode("DependencyDoc");
                if (root == null)
                {
                    root = document.CreateElement("DependencyDoc");
                    document.AppendChild(root);
                }
            }
            else
            {
                NORVETRAFileTransfer.CreateDirectory(vdirFolder + @"\metadata");
                NORVETRAFileTransfer.CreateDirectory(vdirFolder + @"\metadata\ReferenceMaps");
                root = document.CreateElement("DependencyDoc");
                document.AppendChild(root);
            }
        }

        public void Save()
        {
            if (docChanged)
            {
                NORVETRAFileTransfer.SaveXmlFile(docPath, document);
            }
        }

        public XmlDocument GetDoc()
        {
            return document;
        }

        public void AddUsedBy(string usedAssembly, string usedByAssembly)
        {
            UsedByDoc.UsedType usedByType = UsedByDoc.UsedType.None;
            UsedByDoc.UsedByType usedByTypeBy = UsedByDoc.UsedByType.AdapterType;
            // Report contracts are grouped with BO contracts: "Erp.Contracts.Rpt.X" becomes
            // BOType.
            if (usedAssembly.StartsWith(@"Ice.Adapters.") || usedAssembly.StartsWith(@"Erp.Adapters.") || usedAssembly.StartsWith(@"Csf*.Adapters."))
            {
                usedByType = UsedByDoc.UsedType.AdapterType;
            }
            else if (usedAssembly.StartsWith(@"Ice.Contracts.BO.") || usedAssembly.StartsWith(@"Erp.Contracts.BO.") 
               || usedAssembly.StartsWith(@"Ice.Contracts.Rpt.") || usedAssembly.StartsWith(@"Erp.Contracts.Rpt.")
               || usedAssembly.StartsWith(@"Csf*.Contracts.BO.") || usedAssembly.StartsWith(@"Csf*.Contracts.Rpt."))
            {
                usedByType = UsedByDoc.UsedType.BOType;
            }

            // Assemblies matching none of the prefixes, such as libraries, are not recorded at
            // all.
            if (usedByType == UsedByDoc.UsedType.None)
            {
                return;
            }

            // Any user that is not an adapter assembly is recorded as AppType.
            if (usedByAssembly.StartsWith(@"Ice.Adapters.") || usedByAssembly.StartsWith(@"Erp.Adapters.") || usedByAssembly.StartsWith(@"Csf*.Adapters."))
            {
                usedByTypeBy = UsedByDoc.UsedByType.AdapterType;
            }
            else
            {
                usedByTypeBy = UsedByDoc.UsedByType.AppType;
            }

            AddUsedBy(usedAssembly, usedByType, usedByAssembly, usedByTypeBy);
        }

        public void AddUsedBy(string assemblyName, UsedByDoc.UsedType type, string usedByAssembly, UsedByDoc.UsedByType typeUsedBy)
        {
            string typeStr = Enum.GetName(typeof(UsedByDoc.UsedType), type);
            XmlElement usedBy = null;
            // The type is part of the key, so one assembly name recorded under two types yields
            // two Assembly elements.
            XmlElement assm = (XmlElement)root.SelectSingleNode("Assembly[@type='" + typeStr + @"' and @assemblyName='" + assemblyName + @"']");
            if (assm == null)
            {
                assm = document.CreateElement("Assembly");
                assm.SetAttribute("assemblyName", assemblyName);
                assm.SetAttribute("type", typeStr);
                root.AppendChild(assm);
            }
            else
            {
                // Only an Assembly element that already existed can already hold this user.
                usedBy = (XmlElement)assm.SelectSingleNode("UsedBy[@assemblyName='" + usedByAssembly + @"']");
            }

            if (usedBy == null)
            {
                usedBy = document.CreateElement("UsedBy");
                usedBy.SetAttribute("assemblyName", usedByAssembly);
                usedBy.SetAttribute("type", Enum.GetName(typeof(UsedByDoc.UsedByType), typeUsedBy));
                assm.AppendChild(usedBy);
                // Only a newly appended UsedBy marks the document changed; a new Assembly element
                // always gets one, so creating it counts too.
                docChanged = true;
            }
        }
    }
}
