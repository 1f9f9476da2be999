/*
 * Keeps an XML map of adapter classes, their methods and what each method refers to, stored under
 * metadata\ReferenceMaps\AdapterMapDoc.xml as ReferenceMap/AdapterMethods/Class/Method elements.
 * EnterClass and EnterAdapterMethod find or create the matching element and make it the current
 * target. The AddRefToCurrent overloads then hang reference elements, named after RefType, under
 * that target. Refresh clears the method target between passes, and Save writes the file only
 * after some call has marked the document changed.
 */
using System.Xml;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// If the client is going to use adapters to load data instead of BOs, we need to know when
    /// an adapter is actually called, so we can call all BOs that could be called from that adapter method.
    /// </summary>
    internal class ReferencesDoc
    {
        private XmlDocument document;
        private string docPath;
        private XmlElement root;
        private XmlElement adapterMethodsElem;
        private XmlElement currentAdapterMethod;
        private XmlElement currentClass;
        /// <summary>
        /// Set by every Enter, AlwaysInclude or Add call that gets past its early returns; Save
        /// relies on it to decide whether to write.
        /// </summary>
        private bool docChanged = false;

        /// <summary>
        /// Class name of the adapter method last entered; empty after Refresh, and used to skip
        /// references an adapter makes to itself.
        /// </summary>
        private string currentAdapter = "";

        /// <summary>
        /// Member names are written verbatim as XML element names through ToString and are also
        /// used in the XPath lookups, so renaming a member stops existing files from matching.
        /// </summary>
        public enum RefType
        {
            AdapterMethodRef,
            AdapterCreateRef,
            BOMethodRef,
            BOCreateRef,
            DataSetRef
        }

        public ReferencesDoc(string vdirFolder)
        {
            document = new XmlDocument();

            docPath = vdirFolder + @"\metadata\ReferenceMaps\AdapterMapDoc.xml";
            // An existing file is reused, but the ReferenceMap root and AdapterMethods element are
            // recreated if either is absent, so later XPath lookups always have a parent.
            if (NORVETRAFileTransfer.FileExists(docPath))
            {
                document = NORVETRAFileTransfer.GetXmlFile(docPath);
                root = (XmlElement)document.SelectSingleNode("ReferenceMap");
                if (root == null)
                {
                    root = document.CreateElement("ReferenceMap");
                    document.AppendChild(root);
                }
                adapterMethodsElem = (XmlElement)root.SelectSingleNode("AdapterMethods");
                if (adapterMethodsElem == null)
                {
                    adapterMethodsElem = document.CreateElement("AdapterMethods");
                    root.AppendChild(adapterMethodsElem);
                }
            }
            else
            {
                // A brand-new document is not marked changed, so it is not written until some
                // Enter or Add call modifies it.
                NORVETRAFileTransfer.CreateDirectory(vdirFolder + @"\metadata");
                NORVETRAFileTransfer.CreateDirectory(vdirFolder + @"\metadata\ReferenceMaps");
                root = document.CreateElement("ReferenceMap");
                document.AppendChild(root);
                adapterMethodsElem = document.CreateElement("AdapterMethods");
                root.AppendChild(adapterMethodsElem);
            }
        }

        public void Save()
        {
            if (docChanged)
            {
                NORVETRAFileTransfer.SaveXmlFile(docPath, document);
            }
        }

        public void Refresh()
        {
            // currentClass is left as is, so the class-level AddRefToCurrent can still attach to
            // the last class entered after a Refresh.
            currentAdapter = "";
            currentAdapterMethod = null;
        }

        public XmlDocument GetDoc()
        {
            return document;
        }

        public void EnterClass(string assmName, string className, bool isArgsClass)
        {
            // Classes are keyed by the assm and name attribute pair; the same class name in two
            // assemblies gets two elements.
            XmlElement node = (XmlElement)root.SelectSingleNode("AdapterMethods/Class[@assm='" + assmName + @"' and @name='" + className + @"']");
            if (node == null)
            {
                node = document.CreateElement("Class");
                node.SetAttribute("assm", assmName);
                node.SetAttribute("name", className);
                node.SetAttribute("isArgs", isArgsClass.ToString());
                adapterMethodsElem.AppendChild(node);
            }
            // isArgs can only be raised to True here, never lowered: a class entered once with
            // true and later with false keeps True.
            if (isArgsClass)
            {
                node.SetAttribute("isArgs", "True");
            }
            // currentAdapterMethod is not reset, so if a method was entered earlier, references
            // still go to that method rather than to this class.
            currentClass = (XmlElement)node;
            docChanged = true;
        }

        public void AlwaysIncludeMethod(string classAssmName, string className, string methodName)
        {
            // A class created here gets no isArgs attribute, unlike one created by EnterClass.
            XmlElement node = (XmlElement)root.SelectSingleNode("AdapterMethods/Class[@assm='" + classAssmName + @"' and @name='" + className + @"']");
            if (node == null)
            {
                node = document.CreateElement("Class");
                node.SetAttribute("name", className);
                node.SetAttribute("assm", classAssmName);
                adapterMethodsElem.AppendChild(node);
            }

            XmlElement child = (XmlElement)node.SelectSingleNode(@"Method[@name='" + methodName + @"']");
            if (child == null)
            {
                child = document.CreateElement("Method");
                child.SetAttribute("name", methodName);
                node.AppendChild(child);
            }
            // The always flag is only ever set to true by this class, never cleared.
            child.SetAttribute("always", "true");
            docChanged = true;
        }

        public void EnterAdapterMethod(string classAssmName, string className, string methodName, bool clearChildren)
        {
            XmlElement classElem = (XmlElement)root.SelectSingleNode("AdapterMethods/Class[@assm='" + classAssmName + @"' and @name='" + className + @"']");
            if (classElem == null)
            {
                classElem = document.CreateElement("Class");
                classElem.SetAttribute("name", className);
                classElem.SetAttribute("assm", classAssmName);
                adapterMethodsElem.AppendChild(classElem);
            }

            XmlElement methodElem = (XmlElement)classElem.SelectSingleNode(@"Method[@name='" + methodName + @"']");
            if (methodElem == null)
            {
                methodElem = document.CreateElement("Method");
                methodElem.SetAttribute("name", methodName);
                classElem.AppendChild(methodElem);
            }
            else if (clearChildren)
            {
                // Removes every existing reference of the method so a rescan rebuilds them from
                // scratch; the name and always attributes survive because they are attributes, not
                // children.
                while (methodElem.ChildNodes.Count > 0)
                {
                    methodElem.RemoveChild(methodElem.ChildNodes[0]);
                }
            }
            currentAdapter = className;
            currentAdapterMethod = methodElem;
            docChanged = true;
        }

        public void AddRefToCurrent(string assmName, string objectName, RefType type)
        {
            XmlElement currentElem = null;
            // A reference to the current adapter class itself is ignored.
            if (currentAdapter == objectName)
            {
                return;
            }
            // The method target wins over the class target; with neither set, nothing is recorded.
            if (currentAdapterMethod != null)
            {
                currentElem = currentAdapterMethod;
            }
            else if (currentClass != null)
            {
                currentElem = currentClass;
            }
            else
            {
                return;
            }

            // Duplicates are detected by element name plus assm and class, so the same object
            // referenced twice produces one element.
            XmlNode adapterRef = currentElem.SelectSingleNode(type.ToString() + "[@assm='" + assmName + @"' and @class='" + objectName + @"']");
            if (adapterRef == null)
            {
                adapterRef = document.CreateElement(type.ToString());
                ((XmlElement)adapterRef).SetAttribute("assm", assmName);
                ((XmlElement)adapterRef).SetAttribute("class", objectName);
                currentElem.AppendChild(adapterRef);
            }

            // Marked changed even when the reference already existed.
            docChanged = true;
        }

        public void AddRefToCurrent(string assmName, string className, string methodName, RefType type)
        {
            // Needs an entered method, and skips a call to that same method: inside Foo.GetList a
            // call to Foo.GetList is dropped while Foo.Update is recorded.
            if (currentAdapterMethod == null || (currentAdapter == className && currentAdapterMethod.GetAttribute("name") == methodName))
            {
                return;
            }
            XmlElement currentElem = currentAdapterMethod;

            // Unlike the class-level overload, the method name is part of the duplicate check.
            XmlNode adapterRef = currentElem.SelectSingleNode(type.ToString() + "[@assm='" + assmName + @"' and @class='" + className + @"' and @name='" + methodName + @"']");
            if (adapterRef == null)
            {
                adapterRef = document.CreateElement(type.ToString());
                ((XmlElement)adapterRef).SetAttribute("assm", assmName);
                ((XmlElement)adapterRef).SetAttribute("class", className);
                ((XmlElement)adapterRef).SetAttribute("name", methodName);
                currentElem.AppendChild(adapterRef);
            }

            docChanged = true;
        }
    }
}
