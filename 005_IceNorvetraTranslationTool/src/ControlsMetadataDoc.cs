/*
 * Loads the XML metadata for the controls of one class and answers queries against it. The file is
 * vdirFolder\metadata\<assembly>.<class>.xml, or <assembly>.xml when no class is given.
 * GetControlNode finds a control element by type and name, and optionally by owner type or ID. It
 * can search this document or another class's metadata, which is loaded on demand and cached by
 * class path. Unique matches are cached under a composed key. When a query matches several
 * elements, it drops the first path entry and retries, nesting the earlier query under the next
 * entry's query. When the file is missing, document stays null.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections;

namespace Ice.Norvetra.TranslationTool
{
    class ControlsMetadataDoc
    {
        private string vdirFolder;
        private string assemblyName;
        private string className;
        /// <summary>
        /// Maps a composed control key to its XmlNode. It only holds top-level lookups that found
        /// exactly one element.
        /// </summary>
        private Hashtable hashControlAttributes = new Hashtable();
        /// <summary>
        /// Maps a class path to its loaded XmlDocument. Only files that exist are stored.
        /// </summary>
        private Hashtable hashDocuments = new Hashtable();
        private XmlDocument document;
        private XPathNavigator navdocument;
        private string formName;

        public ControlsMetadataDoc(string vdirFolder, string assmName, string className)
        {
            this.vdirFolder = vdirFolder;
            this.assemblyName = assmName;
            this.className = className;
            string metaFile;
            string classPath = "";
            if (className != null)
            {
                classPath = assmName + "." + className;
            }
            else
            {
                classPath = assmName;
            }
            // For example, vdirFolder "C:\v", assembly "App" and class "Main" give
            // "C:\v\metadata\App.Main.xml".
            metaFile = vdirFolder + @"\metadata\" + classPath + ".xml";

            if (NORVETRAFileTransfer.FileExists(metaFile))
            {
                document = NORVETRAFileTransfer.GetXmlFile(metaFile);
                navdocument = document.CreateNavigator();
                hashDocuments.Add(classPath, document);
            }
        }

        public XmlDocument Document
        {
            get
            {
                return document;
            }
        }

        /// <summary>
        /// The Name attribute of the first element under MetadataDocument/Controls is cached once
        /// found. When no such element exists, the value stays null and the query runs again on the
        /// next call.
        /// </summary>
        public string FormName
        {
            get
            {
                if (formName == null)
                {
                    XmlNode formNode = document.SelectSingleNode("MetadataDocument/Controls/*");
                    if (formNode != null)
                    {
                        formName = formNode.Attributes["Name"].InnerText;
                    }
                }
                return formName;
            }
        }

        /// <summary>
        /// Returns null when the file is neither cached nor present. A missing file is checked
        /// again on each call.
        /// </summary>
        public XmlDocument GetMetaDocument(string classPath)
        {
            if (!hashDocuments.Contains(classPath))
            {
                string metaFile = vdirFolder + @"\metadata\" + classPath + ".xml";
                if (NORVETRAFileTransfer.FileExists(metaFile))
                {
                    XmlDocument metaDocument = NORVETRAFileTransfer.GetXmlFile(metaFile);
                    hashDocuments.Add(classPath, metaDocument);
                }
            }
            return (XmlDocument)hashDocuments[classPath];
        }


        public bool ReferencesClass(string classShortName)
        {
            //special case for using the editor alone with documents other than uidef/xform
            if (this.className == "ConfigurationForm")
            {
                if ((classShortName == "ConfiguratorDockPanel") ||
                    (classShortName == "PcPagePanel") ||
                    (classShortName == "LormevexRadioSet"))
                    return true;
            }
            // Matches any element below Controls whose element name, BaseType or TrueBaseType
            // equals the given short name.
            string xQuery = "MetadataDocument/Controls//*[name()='" + classShortName + "' or @BaseType='" + classShortName + "' or @TrueBaseType='" + classShortName + "']";
            return document.SelectSingleNode(xQuery) != null;
        }

        /// <summary>
        /// Returns an empty string when the node or the attribute is not found.
        /// </summary>
        public string GetControlAttribute(string attrib, ArrayList controlPath, string metaClassName)
        {
            string attribValue = "";
            XmlNode controlNode = GetControlNode(controlPath, metaClassName, null);
            if (controlNode != null && controlNode.Attributes[attrib] != null)
            {
                attribValue = controlNode.Attributes[attrib].InnerText;
            }
            return attribValue;
        }

        public XmlNode GetControlNode(ArrayList controlPath, string metaClassName, string xPathChild)
        {
            XmlNode idNode = null;

            // A null class name means this object's own document.
            if (metaClassName == null)
                metaClassName = this.className;

            XmlDocument controlDocument;
            if (metaClassName != this.className)
                controlDocument = GetMetaDocument(assemblyName + "." + metaClassName);
            else
                controlDocument = document;

            if (controlDocument != null)
            {
                string controlRefKey = "";
                // Each call uses only the first path entry, so controlPath must not be empty.
                ControlRefInfo controlRef = (ControlRefInfo)controlPath[0];
                string parentClass = controlRef.ParentClass;
                string controlName = controlRef.ControlName;
                string controlType = controlRef.ControlClassType;
                string controlID = controlRef.ControlID;
                if (parentClass != null)
                {
                    // For example, class "Main", type "Button", name "ok" and parent "Panel1" give
                    // "Main_Button_ok_Panel1". An ID of "7" then appends "_ID_7".
                    controlRefKey = metaClassName + "_" + controlType + "_" + controlName + "_" + parentClass;
                }
                else
                {
                    controlRefKey = metaClassName + "_" + controlType + "_" + controlName;
                }
                if (controlID != null)
                {
                    controlRefKey += "_ID_" + controlID;
                }

                // The cache is read only at top level. A nested call, which has xPathChild set,
                // always runs its query.
                if (hashControlAttributes.ContainsKey(controlRefKey) && xPathChild == null)
                {
                    idNode = (XmlNode)hashControlAttributes[controlRefKey];
                }
                else
                {
                    string xQuery;
                    if (controlID != null)
                    {
                        //IdeRAD: Use ID attribute on Form in place of form name
                        xQuery = "//*[@ID='{3}']";
                    }
                    else if (parentClass != null)
                    {
                        xQuery = "//{0}[@Name='{1}' and (@OwnerType='{2}' or @OwnerBaseType='{2}')]";
                    }
                    else
                    {
                        xQuery = "//{0}[@Name='{1}']";
                    }
                    // In the format string, {0} is the type, {1} the name, {2} the parent class
                    // and {3} the ID. For example, type "Button" and name "ok" give
                    // "//Button[@Name='ok']".
                    xQuery = String.Format(xQuery, controlType, controlName, parentClass, controlID);
                    if (xPathChild != null)
                    {
                        // On a retry, the earlier query is appended below the next entry's query.
                        // For example, "//Panel[@Name='p1']" plus "//Button[@Name='ok']" selects
                        // only buttons named ok inside panel p1.
                        xQuery += xPathChild;
                    }
                    XmlNodeList nlist = controlDocument.SelectNodes(xQuery);
                    if (nlist.Count > 0)
                    {
                        // The first match is returned even when it is ambiguous and no further
                        // path entries remain.
                        idNode = nlist[0];
                        if (nlist.Count == 1)
                        {
                            if (xPathChild == null)
                            {
                                // Only unique top-level matches are cached. Results found by a
                                // nested retry are not cached.
                                hashControlAttributes.Add(controlRefKey, idNode);
                            }
                        }
                        else
                        {
                            if (controlPath.Count > 1)
                            {
                                // This removes the entry from the caller's list, so controlPath is
                                // shorter after the call returns.
                                controlPath.RemoveAt(0);
                                idNode = GetControlNode(controlPath, metaClassName, xQuery);
                            }
                        }
                    }
                }
            }
            return idNode;
        }
    }
}
