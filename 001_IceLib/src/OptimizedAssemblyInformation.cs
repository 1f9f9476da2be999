/*
 * Immutable record of one optimized assembly: its full name, its file path, and whether it was
 * placed in the GAC and in the native cache. WriteToElement and the XmlElement constructor use the
 * same four attribute names, so a saved element loads back into an equal record.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Ice.Lib
{
    public class OptimizedAssemblyInformation
    {
        private readonly string assemblyName;
        private readonly string fileName;
        private readonly bool inGac;
        private readonly bool inNativeCache;

        public OptimizedAssemblyInformation(string assemblyName, string fileName, bool inGac, bool inNativeCache)
        {
            this.assemblyName = assemblyName;
            this.fileName = fileName;
            this.inGac = inGac;
            this.inNativeCache = inNativeCache;
        }

        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute. bool.Parse then throws
        /// FormatException, so each element needs InGac and InNativeCache set to true or false, in
        /// any letter case.
        /// </summary>
        public OptimizedAssemblyInformation(XmlElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            assemblyName = element.GetAttribute("AssemblyName");
            fileName = element.GetAttribute("FileName");
            inGac = bool.Parse(element.GetAttribute("InGac"));
            inNativeCache = bool.Parse(element.GetAttribute("InNativeCache"));
        }

        public string AssemblyName
        {
            get { return assemblyName; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public bool InGac
        {
            get { return inGac; }
        }

        public bool InNativeCache
        {
            get { return inNativeCache; }
        }

        /// <summary>
        /// The element must belong to a document, because the attributes are created through its
        /// OwnerDocument.
        /// </summary>
        public void WriteToElement(XmlElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            XmlAttribute attribute = element.OwnerDocument.CreateAttribute("AssemblyName");
            attribute.Value = AssemblyName;
            element.Attributes.Append(attribute);

            attribute = element.OwnerDocument.CreateAttribute("FileName");
            attribute.Value = FileName;
            element.Attributes.Append(attribute);

            attribute = element.OwnerDocument.CreateAttribute("InGac");
            // bool.ToString gives "True" or "False", which bool.Parse in the XML constructor reads
            // back.
            attribute.Value = InGac.ToString(CultureInfo.InvariantCulture);
            element.Attributes.Append(attribute);

            attribute = element.OwnerDocument.CreateAttribute("InNativeCache");
            attribute.Value = InNativeCache.ToString(CultureInfo.InvariantCulture);
            element.Attributes.Append(attribute);
        }
    }
}
