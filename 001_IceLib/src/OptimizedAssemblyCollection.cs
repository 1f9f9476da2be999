/*
 * Keeps the record of optimized assemblies, keyed case-insensitively by simple assembly name. It
 * reads and writes this record as XML, with an OptimizedAssemblies root and one Assembly element
 * per entry. Add and Remove set the Changed flag, and loading and Save clear it, so callers can
 * write only when something changed.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Ice.Lib
{
    public class OptimizedAssemblyCollection : IEnumerable
    {
        private readonly SortedList assemblies = new SortedList(System.StringComparer.OrdinalIgnoreCase);
        private bool changed;

        public OptimizedAssemblyCollection()
        {
        }

        /// <summary>
        /// Child nodes that are not Assembly elements are skipped. Two elements with the same
        /// simple name make Add throw, and a missing file makes Load throw, so callers check that
        /// the file exists first.
        /// </summary>
        public OptimizedAssemblyCollection(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);

            foreach (XmlNode node in doc.DocumentElement)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "Assembly")
                {
                    OptimizedAssemblyInformation assemblyInfo = new OptimizedAssemblyInformation((XmlElement)node);
                    Add(assemblyInfo);
                }
            }

            // Add set the flag while loading, so it is cleared again; a freshly loaded record
            // counts as unchanged.
            changed = false;
        }

        public bool Changed
        {
            get { return changed; }
        }

        public int Count
        {
            get { return assemblies.Count; }
        }

        /// <summary>
        /// Accepts either a full or a simple name, and returns null when no entry has that simple
        /// name.
        /// </summary>
        public OptimizedAssemblyInformation this[string assemblyName]
        {
            get
            {
                string name = GetNameFromAssemblyName(assemblyName);
                return (OptimizedAssemblyInformation)assemblies[name];
            }
        }

        public static string GetNameFromAssemblyName(string assemblyName)
        {
            AssemblyName an = new AssemblyName(assemblyName);
            return an.Name;
        }

        public void Add(OptimizedAssemblyInformation assemblyInfo)
        {
            if (assemblyInfo == null)
                throw new System.ArgumentNullException("assemblyInfo");

            string name = GetNameFromAssemblyName(assemblyInfo.AssemblyName);
            // Throws ArgumentException if an entry with the same simple name already exists, so
            // callers remove the old entry first.
            assemblies.Add(name, assemblyInfo);
            changed = true;
        }

        public OptimizedAssemblyInformation GetByIndex(int index)
        {
            return (OptimizedAssemblyInformation)assemblies.GetByIndex(index);
        }

        /// <summary>
        /// Yields DictionaryEntry items in key order, with the record in Value, not the records
        /// themselves.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return assemblies.GetEnumerator();
        }

        public void Remove(OptimizedAssemblyInformation assemblyInfo)
        {
            if (assemblyInfo == null)
                throw new System.ArgumentNullException("assemblyInfo");

            string name = GetNameFromAssemblyName(assemblyInfo.AssemblyName);
            // Any entry with the same simple name is dropped even if its full name differs. A
            // missing key is ignored, but Changed is still set.
            assemblies.Remove(name);
            changed = true;
        }

        public void Save(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("OptimizedAssemblies");
            doc.AppendChild(root);

            foreach (DictionaryEntry entry in assemblies)
            {
                OptimizedAssemblyInformation assemblyInfo = (OptimizedAssemblyInformation)entry.Value;

                XmlElement assemblyElement = doc.CreateElement("Assembly");
                root.AppendChild(assemblyElement);

                assemblyInfo.WriteToElement(assemblyElement);
            }

            // An existing file is passed to IOHelper.MakeWritable before XmlDocument.Save
            // overwrites it.
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists)
                IOHelper.MakeWritable(fileInfo);

            doc.Save(fileName);
            changed = false;
        }
    }
}
