/*
 * Builds, saves and reads an XML reference map for one assembly, stored as
 * vdirFolder\metadata\ReferenceMaps\Ref.<assembly>.xml, listing the assembly classes, methods,
 * datasets, libraries and dialogs that the assembly uses. The writable constructor starts an empty
 * ReferenceMap/References tree, and the Add methods fill it while also recording each dependency
 * in a UsedByDoc; Save writes both documents. ExplodeRefs then grows the recorded adapter method
 * references transitively, using the AdapterMethods catalogue of a ReferencesDoc and the maps of
 * any referenced libraries. BuildAdapterRefScript joins the JavaScript of the referenced adapter
 * and contract assemblies and fills boClassList and dsList as it goes, so it has to run before
 * BuildClassAttributesScript, which embeds those two strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Linq;
using Ice.Norvetra;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// Holds one reference map in memory; the instance fields root, referencesElem and usedByDoc
    /// are set only by the writable constructor.
    /// </summary>
    internal class AssemblyReferencesDoc
    {
        /// <summary>
        /// The in-memory reference map; the read-only constructor sets it to null before rethrowing
        /// when the file cannot be loaded.
        /// </summary>
        private XmlDocument document;


        #region public constructor
        /// <summary>
        /// Starts a fresh map in memory and does not load the existing file, so Save replaces
        /// whatever Ref.&lt;assmName&gt;.xml held before.
        /// </summary>
        public AssemblyReferencesDoc(string vdirFolder, string assmName)
        {
            this.vdirFolder = vdirFolder;
            document = new XmlDocument();
            this.assembly = assmName;
            // For example, vdirFolder "C:\site" and assmName "Erp.UI.X" give
            // "C:\site\metadata\ReferenceMaps\Ref.Erp.UI.X.xml".
            this.docPath = vdirFolder + "\\metadata\\ReferenceMaps\\Ref." + assmName + ".xml";

            // Make sure the folders exist
            NORVETRAFileTransfer.CreateDirectory(vdirFolder + "\\metadata");
            // The metadata folder is created before its ReferenceMaps subfolder.
            NORVETRAFileTransfer.CreateDirectory(vdirFolder + "\\metadata\\ReferenceMaps");

            // All other sections (DialogRefs, LibraryRefs, DataSets) are appended under this root
            // later, on first use.
            root = document.CreateElement("ReferenceMap");
            document.AppendChild((XmlNode)root);

            referencesElem = document.CreateElement("References");
            root.AppendChild((XmlNode)referencesElem);

            // The used-by index is kept beside this map and saved together with it in Save.
            this.usedByDoc = new UsedByDoc(vdirFolder);
        }
        #endregion

        #region public constructor (readOnly)
        /// <summary>
        /// Loads an existing map for reading; root, referencesElem and usedByDoc stay unset, so the
        /// Add methods, findClassElem and Save can only be used on an instance made by the other
        /// constructor.
        /// </summary>
        public AssemblyReferencesDoc(string vdirFolder, string assmName, bool readOnly)
        {
            this.vdirFolder = vdirFolder;
            document = new XmlDocument();
            this.assembly = assmName;
            this.docPath = vdirFolder + "\\metadata\\ReferenceMaps\\Ref." + assmName + ".xml";
            try
            {
                document.Load(this.docPath);
            }
            catch (Exception ex)
            {
                document = null;
                // The load failure reaches the caller, so no read-only instance is created for a
                // missing or malformed file.
                throw ex;
            }
        }
        #endregion


        public XmlDocument Document
        {
            get
            {
                return document;
            }
        }

        /// <summary>
        /// Writes the map to docPath first and then saves the used-by index.
        /// </summary>
        public void Save()
        {
            NORVETRAFileTransfer.SaveXmlFile(docPath, document);
            usedByDoc.Save();
        }

        /// <summary>
        /// Replaces the whole DialogRefs section with the given list, creating the section if it is
        /// absent; a name given twice, e.g. ["A","B","A"], yields only two DialogRef elements.
        /// </summary>
        public void AddDialogRefs(List<string> dialogRefs)
        {
            XmlElement dialogRefsElem = (XmlElement)root.SelectSingleNode("DialogRefs");
            if (dialogRefsElem == null)
            {
                dialogRefsElem = document.CreateElement("DialogRefs");
                root.AppendChild((XmlNode)dialogRefsElem);
            }
            else
            {
                // Child nodes are removed one at a time from index 0 until none remain.
                while (dialogRefsElem.ChildNodes.Count > 0)
                {
                    dialogRefsElem.RemoveChild(dialogRefsElem.ChildNodes[0]);
                }
            }
            foreach (string dialogRef in dialogRefs)
            {
                // The lookup inside the freshly emptied section only catches duplicates within the
                // same input list.
                XmlElement dialogRefElem = (XmlElement)dialogRefsElem.SelectSingleNode("DialogRef[@fullname='" + dialogRef + "']");
                if (dialogRefElem == null)
                {
                    dialogRefElem = this.document.CreateElement("DialogRef");
                    dialogRefElem.SetAttribute("fullname", dialogRef);
                    dialogRefsElem.AppendChild((XmlNode)dialogRefElem);
                }
            }
        }


        /// <summary>
        /// Adds a Library entry once per name, but the used-by index is told about the library on
        /// every call.
        /// </summary>
        public void AddLibRef(string libName)
        {
            XmlElement libRefsElem = (XmlElement)root.SelectSingleNode("LibraryRefs");
            if (libRefsElem == null)
            {
                libRefsElem = document.CreateElement("LibraryRefs");
                root.AppendChild((XmlNode)libRefsElem);
            }

            XmlElement libElem = (XmlElement)libRefsElem.SelectSingleNode("Library[@name='" + libName + "']");
            if (libElem == null)
            {
                libElem = document.CreateElement("Library");
                libElem.SetAttribute("name", libName);
                libRefsElem.AppendChild((XmlNode)libElem);
            }
            this.usedByDoc.AddUsedBy(libName, UsedByDoc.UsedType.LibRef,assembly, UsedByDoc.UsedByType.AppType);
        }

        #region Utility methods

        /// <summary>
        /// Returns the Class element for assmName/className under References, creating the Assembly
        /// and Class elements when missing; a newly created class always gets a ctor method
        /// reference.
        /// </summary>
        private XmlElement findClassElem(string assmName, string className)
        {
            XmlElement assmElem = (XmlElement)this.referencesElem.SelectSingleNode("Assembly[@name='" + assmName + "']");
            if (assmElem == null)
            {
                assmElem = document.CreateElement("Assembly");
                assmElem.SetAttribute("name", assmName);
                this.referencesElem.AppendChild((XmlNode)assmElem);
            }
            XmlElement classElem = (XmlElement)assmElem.SelectSingleNode("Class[@name='" + className + "']");

            if (classElem == null)
            {
                classElem = document.CreateElement("Class");
                classElem.SetAttribute("name", className);
                // The class element is appended before the AddRefToCurrent calls below; those
                // calls come back into findClassElem, which now finds the class and returns it
                // instead of creating it again.
                assmElem.AppendChild((XmlNode)classElem);
                AddRefToCurrent(assmName, className, "ctor", ReferencesDoc.RefType.AdapterMethodRef);

                // Adapter classes under these three namespace prefixes also get the two
                // primary-table property getters recorded on creation.
                if (className.StartsWith("Ice.UI.Adapters.") || className.StartsWith("Erp.UI.Adapters.") || className.StartsWith("Csf.UI.Adapters."))
                {
                    AddRefToCurrent(assmName, className, "get_PrimaryTableName", ReferencesDoc.RefType.AdapterMethodRef);
                    AddRefToCurrent(assmName, className, "get_PrimaryColumnName", ReferencesDoc.RefType.AdapterMethodRef);
                }
            }
            return classElem;
        }


        // Add an assembly/class or datasetname element to the current references file.
        // Return true if the element added was not already there.
        public bool AddRefToCurrent(string assmName, string objectName, ReferencesDoc.RefType type)
        {
            // Stays false for the create reference types even when their class element was newly
            // created.
            bool added = false;
            // The used-by index is updated for every reference type, including the create types
            // that return early.
            usedByDoc.AddUsedBy(assmName, this.assembly);
            // Create assembly element
            XmlElement refsElem = this.referencesElem;

            // Create references only make sure the class element (with its ctor reference) exists;
            // no element named after the type is written.
            if (type == ReferencesDoc.RefType.AdapterCreateRef || type == ReferencesDoc.RefType.BOCreateRef)
            {
                // m.ctor was being called from each adapter when processing the UI.Proc's
                //  Doing findClassElem creates the ctor entry.
                findClassElem(assmName, objectName);
                return (added);
            }
            else if (type == ReferencesDoc.RefType.DataSetRef)
            {
                // Dataset references live in a separate ReferenceMap/DataSets section; every other
                // type falls through to the References element.
                refsElem = (XmlElement)document.SelectSingleNode("ReferenceMap/DataSets");
                if (refsElem == null)
                {
                    refsElem = document.CreateElement("DataSets");
                    root.AppendChild((XmlNode)refsElem);
                }
            }

            // The element name is the enum name, e.g. a DataSetRef reference becomes <DataSetRef
            // name=".." assm=".."/>; an existing element is matched by name alone, whatever its
            // assm.
            XmlElement objectElem = (XmlElement)refsElem.SelectSingleNode(type.ToString() + "[@name='" + objectName + "']");

            if (objectElem == null)
            {
                objectElem = document.CreateElement(type.ToString());
                objectElem.SetAttribute("name", objectName);
                objectElem.SetAttribute("assm", assmName);
                refsElem.AppendChild((XmlNode)objectElem);
                added = true;
            }
            return (added);
        }


        // Add an assembly/class/method element to the current references file.
        // Return true if the element added was not already there.
        public bool AddRefToCurrent(string assmName, string className, string methodName, ReferencesDoc.RefType type)
        {
            bool added = false;
            XmlElement classElem = this.findClassElem(assmName, className);

            // Duplicates are detected per class, per element type and per method name.
            if (classElem.SelectSingleNode(type.ToString() + "[@name='" + methodName + "']") == null)
            {
                XmlElement methodElem = document.CreateElement(type.ToString());
                methodElem.SetAttribute("name", methodName);
                classElem.AppendChild((XmlNode)methodElem);
                added = true;
            }
            return (added);
        }

        #endregion


        /// <summary>
        /// Runs in two phases: first every class already in References gets its catalogue-marked
        /// methods and each of its method references exploded, then the adapter method and dataset
        /// references of each referenced library map are merged in.
        /// </summary>
        public void ExplodeRefs(ReferencesDoc referencesDoc)
        {
            XmlDocument refDoc = referencesDoc.GetDoc();

            // refDoc is the shared catalogue from the ReferencesDoc; only this document is
            // changed.
            foreach (XmlNode refs in document.SelectNodes("ReferenceMap/References"))
            {
                foreach (XmlNode classNode in refs.SelectNodes("Assembly/Class"))
                {
                    string className = classNode.Attributes["name"].InnerText;
                    string assm = classNode.ParentNode.Attributes["name"].InnerText;

                    // Add any 'always' tagged method refs
                    foreach (XmlNode method in refDoc.SelectNodes("ReferenceMap/AdapterMethods/Class[@assm='" + assm + "' and @name='" + className + "']/Method[@always='true']"))
                    {
                        string methodName = method.Attributes["name"].InnerText;
                        // An 'always' method already referenced for the class is not added a
                        // second time.
                        if (classNode.SelectSingleNode("AdapterMethodRef[@name='" + methodName + "']") == null)
                        {
                            XmlElement methodElem = document.CreateElement("AdapterMethodRef");
                            methodElem.SetAttribute("name", methodName);
                            classNode.AppendChild((XmlNode)methodElem);
                        }
                    }
                    
                    // Running after the 'always' step means the methods just added are exploded
                    // too.
                    foreach (XmlNode method in classNode.SelectNodes("AdapterMethodRef"))
                    {
                        string methodName = method.Attributes["name"].InnerText;
                        this.explodeMethod(refDoc, assm, className, methodName);
                    }
                }
            }

            // Add references from included libraries
            foreach (XmlNode library in document.SelectNodes("ReferenceMap/LibraryRefs/Library"))
            {
                string libName = library.Attributes["name"].InnerText;
                // A library without a map file of its own is skipped without error.
                if (NORVETRAFileTransfer.FileExists(vdirFolder + "\\metadata\\ReferenceMaps\\Ref." + libName + ".xml"))
                {
                    XmlDocument libDoc = NORVETRAFileTransfer.GetXmlFile(vdirFolder + "\\metadata\\ReferenceMaps\\Ref." + libName + ".xml");
                    // The XPath matches method references at any depth; a match's parent is its
                    // Class and its grandparent its Assembly, which is how class and assembly
                    // names are recovered.
                    foreach (XmlNode classNode in libDoc.SelectNodes("//Class/AdapterMethodRef"))
                    {
                        string className = classNode.ParentNode.Attributes["name"].InnerText;
                        string assm = classNode.ParentNode.ParentNode.Attributes["name"].InnerText;
                        string methodName = classNode.Attributes["name"].InnerText;

                        // Only methods new to this map are exploded, so a method already present
                        // is not walked again.
                        if(AddRefToCurrent(assm, className, methodName, ReferencesDoc.RefType.AdapterMethodRef))
                        {
                            this.explodeMethod(refDoc, assm, className, methodName);
                        }
                    }

                    // Library dataset references are copied under this map's DataSets section;
                    // AddRefToCurrent ignores names already present.
                    foreach (XmlNode ds in libDoc.SelectNodes("ReferenceMap/DataSets/DataSetRef"))
                    {
                        string dsName = ds.Attributes["name"].InnerText;
                        string assm = ds.Attributes["assm"].InnerText;
                        this.AddRefToCurrent(assm, dsName, ReferencesDoc.RefType.DataSetRef);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the method in the catalogue's AdapterMethods section and copies what it
        /// references into this map; a method not found in the catalogue adds nothing.
        /// </summary>
        public void explodeMethod(XmlDocument refDoc, string assm, string className, string methodName)
        {
            XmlNode node = refDoc.SelectSingleNode("ReferenceMap/AdapterMethods/Class[@assm='" + assm + "' and @name='" + className + "']/Method[@name='" + methodName + "']");
            if (node != null)
            {
                foreach (XmlNode boRef in node.SelectNodes("BOCreateRef"))
                {
                    string className2 = boRef.Attributes["class"].InnerText;
                    // The class attribute is passed as both assembly and class name, so the
                    // business object gets an Assembly and Class of the same name with a ctor
                    // reference.
                    this.AddRefToCurrent(className2, className2, ReferencesDoc.RefType.BOCreateRef);
                }
                foreach (XmlNode methodRef in node.SelectNodes("AdapterMethodRef"))
                {
                    string assm2 = methodRef.Attributes["assm"].InnerText;
                    string className2 = methodRef.Attributes["class"].InnerText;
                    string methodName2 = methodRef.Attributes["name"].InnerText;
                    // Recursion follows only newly added methods; because a method already present
                    // returns false, cycles in the catalogue end after each method has been added
                    // once.
                    if (this.AddRefToCurrent(assm2, className2, methodName2, ReferencesDoc.RefType.AdapterMethodRef))
                    {
                        this.explodeMethod(refDoc, assm2, className2, methodName2);
                    }
                    // When the method being exploded is InvokeSearch, every adapter it references
                    // also gets this fixed list of search methods, each exploded when new.
                    if(methodName == "InvokeSearch")
                    {
                        string[] searchMethods = { "LoadUserResults", "GetList", "GetRows", "GetCurrentDataSet", "get_TableNames", "get_Like", "GetRowsFromSelectedKeys", "GetListFromSelectedKeys" };
                        foreach (string searchMethodName in searchMethods)
                        {
                            if (this.AddRefToCurrent(assm2, className2, searchMethodName, ReferencesDoc.RefType.AdapterMethodRef))
                            {
                                this.explodeMethod(refDoc, assm2, className2, searchMethodName);
                            }
                        }
                    }
                }
                foreach (XmlNode methodRef in node.SelectNodes("DataSetRef"))
                {
                    // Dataset entries in the catalogue carry the dataset name in their class
                    // attribute.
                    string dsName = methodRef.Attributes["class"].InnerText;
                    string assm2 = methodRef.Attributes["assm"].InnerText;
                    this.AddRefToCurrent(assm2, dsName, ReferencesDoc.RefType.DataSetRef);
                }
                foreach (XmlNode boRef in node.SelectNodes("BOMethodRef"))
                {
                    string assm2 = boRef.Attributes["assm"].InnerText;
                    string className2 = boRef.Attributes["class"].InnerText;
                    string methodName2 = boRef.Attributes["name"].InnerText;
                    // Business object method references are recorded but not exploded further.
                    this.AddRefToCurrent(assm2, className2, methodName2, ReferencesDoc.RefType.BOMethodRef);
                }

            }
        }

        /// <summary>
        /// Comma-separated business object class names, appended to by BuildAdapterRefScript and
        /// never cleared, then embedded by BuildClassAttributesScript.
        /// </summary>
        private string boClassList = "";
        /// <summary>
        /// Space-separated "boClass.dataset" entries, built the same way as boClassList.
        /// </summary>
        private string dsList = "";
        /// <summary>
        /// Localized strings gathered by Localization.RegisterGetStrings while the adapter scripts
        /// are built; cleared at the start of each BuildAdapterRefScript call.
        /// </summary>
        private StringDictionary listAdapterRefsStrings = new StringDictionary();
        private string vdirFolder;
        private string docPath;
        private XmlElement root;
        private XmlElement referencesElem;
        private string assembly;
        private UsedByDoc usedByDoc;
        /// <summary>
        /// Cache of dialog references read from other assemblies' maps, keyed by assembly name.
        /// </summary>
        Dictionary<string, List<string>> dialogRefsForAssembly = new Dictionary<string, List<string>>();

        /// <summary>
        /// Returns the live dictionary, so its contents change on the next BuildAdapterRefScript
        /// call.
        /// </summary>
        public StringDictionary GetAdapterRefStrings()
        {
            return (this.listAdapterRefsStrings);
        }

        /// <summary>
        /// Returns the concatenated script of every referenced adapter, UIProc and contract
        /// assembly that has a script file, and as a side effect appends to boClassList and dsList
        /// from the DataSets section.
        /// </summary>
        public StringBuilder BuildAdapterRefScript(DatasetsRefDoc datasetsDoc, XmlDocument refDoc, string currentAssm, string assemblyFolder)
        {
            this.listAdapterRefsStrings.Clear();
            StringBuilder adapterRefStrBld = new StringBuilder();
            ArrayList boClasses = new ArrayList();
            string adapterFileStr;
            string comma;
            ArrayList items;

            // Ice assemblies include all localized strings returned by 'GetString' when included.
            // Other assemblies need to Use the strings and gather them to include in the GetString calls.
            foreach (XmlNode assmRef in document.SelectNodes("ReferenceMap/References/Assembly"))
            {
                string assmName = (assmRef.Attributes["name"].InnerText);
                // Make sure file exists.
                string shortname = assmName.Replace("Ice.", "").Replace("Erp.", "").Replace("Csf*", "");
                // UIProc assemblies are included only when the recorded classes under them mention
                // an adapter namespace.
                if ((assmName.StartsWith("Erp.UIProc.") || assmName.StartsWith("Csf*.UIProc."))
                    && (assmRef.InnerXml.Contains("Erp.Adapters.") || assmRef.InnerXml.Contains("Csf*.Adapters.")))
                {
                        {
                            // Per-assembly script path: vdirFolder\script\<assm>\<assm>.js; a
                            // missing file adds nothing.
                            string downloadFileName = vdirFolder + "\\script\\" + assmName + "\\" + assmName + ".js";
                            if (NORVETRAFileTransfer.FileExists(downloadFileName))
                            {
                                adapterFileStr = NORVETRAFileTransfer.GetStringFromFile(downloadFileName);

                            // Each DataSet declared in the script, e.g.
                            // window.PartDataSet=Erp.BO.PartDataSet=function giving "PartDataSet",
                            // has its external table definitions moved into place, and the name is
                            // then passed to datasetsDoc.Remove.
                            if (datasetsDoc != null)
                            {
                                Regex rxBO = new Regex("window.(\\w*DataSet)=Ice.BO.\\w*DataSet=function");
                                foreach (Match m in rxBO.Matches(adapterFileStr))
                                {
                                    adapterFileStr = this.AdjustAdapterScriptForExtTableDefs(adapterFileStr, datasetsDoc, m.Groups[1].Value); ;
                                    datasetsDoc.Remove(m.Groups[1].Value);
                                }
                                Regex rxErpBO = new Regex("window.(\\w*DataSet)=Erp.BO.\\w*DataSet=function");
                                foreach (Match m in rxErpBO.Matches(adapterFileStr))
                                {
                                    adapterFileStr = this.AdjustAdapterScriptForExtTableDefs(adapterFileStr, datasetsDoc, m.Groups[1].Value); ;
                                    datasetsDoc.Remove(m.Groups[1].Value);
                                }
                                Regex rxCsfBO = new Regex("window.(\\w*DataSet)=Csf*.BO.\\w*DataSet=function");
                                foreach (Match m in rxCsfBO.Matches(adapterFileStr))
                                {
                                    adapterFileStr = this.AdjustAdapterScriptForExtTableDefs(adapterFileStr, datasetsDoc, m.Groups[1].Value); ;
                                    datasetsDoc.Remove(m.Groups[1].Value);
                                }
                            }
                            // The script is passed through RegisterGetStrings, which also feeds
                            // listAdapterRefsStrings, before being appended.
                            adapterFileStr = Localization.RegisterGetStrings(assmName, adapterFileStr, assemblyFolder, this.listAdapterRefsStrings);
                                adapterRefStrBld.AppendLine(adapterFileStr);
                            }
                        }
                }
                // This test is separate from the UIProc block above, and here only the Ice and Erp
                // DataSet patterns are applied.
                if (shortname.StartsWith("Adapters") || shortname.StartsWith(".Adapters."))
                {
                        {
                            string downloadFileName = vdirFolder + "\\script\\" + assmName + "\\" + assmName + ".js";
                            if (NORVETRAFileTransfer.FileExists(downloadFileName))
                            {
                                adapterFileStr = NORVETRAFileTransfer.GetStringFromFile(downloadFileName);

                            if (datasetsDoc != null)
                            {
                                Regex rxBO = new Regex("window.(\\w*DataSet)=Ice.BO.\\w*DataSet=function");
                                foreach (Match m in rxBO.Matches(adapterFileStr))
                                {
                                    adapterFileStr = this.AdjustAdapterScriptForExtTableDefs(adapterFileStr, datasetsDoc, m.Groups[1].Value); ;
                                    datasetsDoc.Remove(m.Groups[1].Value);
                                }
                                Regex rxErpBO = new Regex("window.(\\w*DataSet)=Erp.BO.\\w*DataSet=function");
                                foreach (Match m in rxErpBO.Matches(adapterFileStr))
                                {
                                    adapterFileStr = this.AdjustAdapterScriptForExtTableDefs(adapterFileStr, datasetsDoc, m.Groups[1].Value); ;
                                    datasetsDoc.Remove(m.Groups[1].Value);
                                }
                            }
                            adapterFileStr = Localization.RegisterGetStrings(assmName, adapterFileStr, assemblyFolder, this.listAdapterRefsStrings);
                                adapterRefStrBld.AppendLine(adapterFileStr);
                            }
                        }
                }
                else if (shortname.StartsWith("Contracts.BO.") || shortname.StartsWith("Contracts.Rpt."))
                {
                    // This assm is really a Contracts Bo assembly. Add it to the ImplService script.
                    string boBaseName = assmName.Replace(".Contracts", "").Replace(".", "_");
                    string downloadFileName = vdirFolder + "\\script\\Client" + boBaseName + "ImplServiceProxies.js";
                    if (NORVETRAFileTransfer.FileExists(downloadFileName))
                    {
                        adapterFileStr = NORVETRAFileTransfer.GetStringFromFile(downloadFileName);

                        string functionPrefix = "function ";
                        // Text before the first "function " is dropped; the file must contain that
                        // text, otherwise IndexOf returns -1 and Substring throws.
                        adapterFileStr = adapterFileStr.Substring(adapterFileStr.IndexOf(functionPrefix));
                        adapterFileStr = "//------------------------------" + Environment.NewLine +
                            "// " + boBaseName + "Service " + Environment.NewLine +
                            "//------------------------------" + Environment.NewLine +
                            adapterFileStr;
                        functionPrefix = boBaseName + "ImplService.prototype.";
                        adapterRefStrBld.AppendLine(adapterFileStr);
                    }
                }
            }

            // Second pass: builds the class and dataset lists that BuildClassAttributesScript
            // needs.
            comma = "";
            items = new ArrayList();
            foreach (XmlNode dataSetRef in document.SelectNodes("ReferenceMap/DataSets/DataSetRef"))
            {
                string dsName = dataSetRef.Attributes["name"].InnerText;
                string assm = dataSetRef.Attributes["assm"].InnerText;
                dsName = dsName.Replace("Ice.BO.", "").Replace("Erp.BO.", "").Replace("Csf*.BO.", "");
                dsName = dsName.Replace("Ice.Rpt.", "").Replace("Erp.Rpt.", "").Replace("Csf*.Rpt.", "");
                dsName = dsName.Replace("Ice.Proc.", "").Replace("Erp.Proc.", "").Replace("Csf*.Proc.", "");
                dsName = dsName.Replace("Ice.UI.", "").Replace("Erp.UI.", "").Replace("Csf*.UI.", "");
                // For example "Erp.BO.PartDataSet" is stripped to "PartDataSet" and then to "Part"
                // by removing the 7-character suffix.
                if (dsName.EndsWith("DataSet"))
                    dsName = dsName.Substring(0, dsName.Length - 7);
                // Each assignment builds on the previous one, so every prefix strip applies to
                // boClass.
                string boClass = assm.Replace("Ice.Contracts.BO", "").Replace("Erp.Contracts.BO", "").Replace("Csf*.Contracts.BO", "");
                boClass = boClass.Replace("Ice.Contracts.Rpt", "").Replace("Erp.Contracts.Rpt", "").Replace("Csf*.Contracts.Rpt", "");
                boClass = boClass.Replace("Ice.Contracts.Proc", "").Replace("Erp.Contracts.Proc", "").Replace("Csf*.Contracts.Proc", "");
                boClass = boClass.Replace("Ice.UI", "").Replace("Erp.UI", "").Replace("Csf*.UI", "");
                // boClassList keeps each class once, while dsList gets one entry per DataSetRef.
                if (!items.Contains(boClass))
                {
                    this.boClassList += comma + boClass;
                    comma = ",";
                    items.Add(boClass);
                }
                this.dsList += " " + boClass + "." + dsName;
            }
            // The list starts and ends with a space, e.g. " A.X B.Y ", so every entry is bounded
            // by spaces on both sides.
            this.dsList = this.dsList + " ";
            return (adapterRefStrBld);
        }


        /// <summary>
        /// Calls AdjustAdapterScript once per external table that datasetsDoc lists for the
        /// DataSet, using each table element's Name attribute; a null or empty list leaves the
        /// script unchanged.
        /// </summary>
        public string AdjustAdapterScriptForExtTableDefs(string adapterFileStr, DatasetsRefDoc datasetsDoc, string currentDS)
        {
            XmlNodeList tables = datasetsDoc.GetGenExternalTables(currentDS);
            if (tables != null && tables.Count > 0)
            {
                foreach (XmlElement tableElem in tables)
                {
                    string toTable = tableElem.GetAttribute("Name");
                    adapterFileStr = this.AdjustAdapterScript(adapterFileStr, currentDS, toTable);
                }
            }
            return (adapterFileStr);
        }

        /// <summary>
        /// Moves the table definition running from "window.&lt;tbl&gt;Table=" through
        /// "&lt;tbl&gt;Table.prototype=new DataTable();" to just after the "&lt;ds&gt;.prototype =
        /// new DataSet();" line found at or after the definition's start; if either end marker is
        /// missing the script is returned unchanged.
        /// </summary>
        public string AdjustAdapterScript(string adapterFileStr, string currentDS, string tblName)
        {
            string endDef;
            string startDef;
            int startIdx = adapterFileStr.IndexOf("window." + tblName + "Table=");
            endDef = tblName + "Table.prototype=new DataTable();";
            int endIdx = adapterFileStr.IndexOf(endDef);
            if (startIdx >= 0 && endIdx >= 0)
            {
                startDef = currentDS + ".prototype = new DataSet();";
                int startInsertIdx = adapterFileStr.IndexOf(startDef, startIdx) + startDef.Length;
                endIdx += endDef.Length;
                // endDef is reused here to hold the whole table definition text being moved.
                endDef = adapterFileStr.Substring(startIdx, endIdx - startIdx);
                //insert
                adapterFileStr = adapterFileStr.Insert(startInsertIdx, System.Environment.NewLine + endDef);
                adapterFileStr = adapterFileStr.Remove(startIdx, endIdx - startIdx);
            }
            return (adapterFileStr);
        }

        /// <summary>
        /// Writes a server tag &lt;%= ... %&gt; that passes boClassList and dsList, so it needs
        /// BuildAdapterRefScript to have run first.
        /// </summary>
        public StringBuilder BuildClassAttributesScript()
        {
            StringBuilder classAttrScript = new StringBuilder();
            classAttrScript.AppendLine("Global.ClassAttributes=<%= GetClassAttributesJSON(\"" + this.boClassList + "\",\"" + this.dsList + "\") %>;");
            return (classAttrScript);
        }

        /// <summary>
        /// Emits up to three license sections, each only when its list is non-empty, with values
        /// joined by commas, e.g. modules ["A","B"] give GetErpLicensableModules("A,B").
        /// </summary>
        public StringBuilder BuildModuleRefScript(List<string> modules, List<string> iceModules, List<string> editions)
        {
            StringBuilder moduleScript = new StringBuilder();
            if (modules.Count > 0)
            {
                moduleScript.Append("Global.Using('Erp.License');");
                moduleScript.AppendLine("");
                moduleScript.Append("var ErpLicensableModules=Erp.License.ErpLicensableModules=License.ErpLicensableModules=<%= GetErpLicensableModules(\"");
                string comma = "";
                foreach (string module in modules)
                {
                    moduleScript.Append(comma + module);
                    comma = ",";
                }
                moduleScript.Append("\") %>;");
                moduleScript.AppendLine("");
            }
            if (iceModules.Count > 0)
            {
                moduleScript.Append("Global.Using('Ice.License');");
                moduleScript.AppendLine("");
                moduleScript.Append("var LicensableModules=Ice.License.LicensableModules=License.LicensableModules=<%= GetErpLicensableModules(\"");
                string comma = "";
                foreach (string module in iceModules)
                {
                    moduleScript.Append(comma + module);
                    comma = ",";
                }
                moduleScript.Append("\") %>;");
                moduleScript.AppendLine("");
            }
            if (editions.Count > 0)
            {
                moduleScript.Append("Global.Using('Ice.License');");
                moduleScript.AppendLine("");
                moduleScript.Append("Ice.License.Edition=License.Edition=<%= GetLicenseEditions(\"");
                string comma = "";
                foreach (string edition in editions)
                {
                    moduleScript.Append(comma + edition);
                    comma = ",";
                }
                moduleScript.Append("\") %>;");
                moduleScript.AppendLine("");
            }
            return (moduleScript);
        }

        /// <summary>
        /// Removes one function definition from script text: it starts at srchStr when given,
        /// otherwise at "&lt;class&gt;.prototype.&lt;method&gt;=" or, failing that,
        /// "&lt;class&gt;.&lt;method&gt;=", and ends where the braces opened after it balance
        /// again.
        /// </summary>
        public string removeMethod(string scriptStr, string className, string methodName, string srchStr)
        {
            int methodIdx = -1;
            if (srchStr != null)
            {
                methodIdx = scriptStr.IndexOf(srchStr);
            }
            else
            {
                methodIdx = scriptStr.IndexOf(className + ".prototype." + methodName + "=");
                if (methodIdx == -1)
                {
                    methodIdx = scriptStr.IndexOf(className + "." + methodName + "=");
                }
            }

            bool foundOpenBrace = false;
            int braceHangingOpen = 0;
            string removedStr = "";
            //walk to end of method
            while ((!foundOpenBrace || braceHangingOpen > 0) && (methodIdx < scriptStr.Length && methodIdx > -1))
            {
                string thisChar = scriptStr.Substring(methodIdx, 1);
                removedStr = removedStr + thisChar;
                if (thisChar == "{")
                {
                    if (!foundOpenBrace)
                    {
                        foundOpenBrace = true;
                    }
                    braceHangingOpen++;
                }
                else if (thisChar == "}")
                {
                    braceHangingOpen--;
                }
                methodIdx++;
            }
            // now remove the CR lt's after
            if (methodIdx < scriptStr.Length && methodIdx > -1)
            {
                string thisChar = scriptStr.Substring(methodIdx, 1);
                while (thisChar.Trim() == "" && methodIdx < scriptStr.Length)
                {
                    removedStr = removedStr + thisChar;
                    methodIdx++;
                    if (methodIdx < scriptStr.Length)
                    {
                        thisChar = scriptStr.Substring(methodIdx, 1);
                    }
                }

            }
            if (removedStr.Length > 0)
            {
                // Replace removes every occurrence of the collected text, not only the one found
                // at methodIdx.
                scriptStr = scriptStr.Replace(removedStr, "");
            }
            return (scriptStr);
        }

        /// <summary>
        /// Returns the DialogRef full names in another assembly's map, reading the file only on the
        /// first request for that name.
        /// </summary>
        public List<string> GetDialogRefsForAssembly(string assmName)
        {
            if(!dialogRefsForAssembly.ContainsKey(assmName))
            {
                // The empty list is cached before loading, so an assembly whose map cannot be read
                // keeps returning an empty list without another read.
                dialogRefsForAssembly.Add(assmName, new List<string>());
                string refmapFileName = this.vdirFolder + "\\metadata\\ReferenceMaps\\Ref." + assmName + ".xml";
                try
                {
                    // Any failure while reading or parsing, such as a missing map file, is
                    // swallowed and leaves the list empty.
                    XmlDocument refMapDoc = NORVETRAFileTransfer.GetXmlFile(refmapFileName);
                    foreach (XmlNode dialogRef in refMapDoc.SelectNodes("ReferenceMap/DialogRefs/DialogRef"))
                    {
                        string fullname = dialogRef.Attributes["fullname"].InnerText;
                        if (!dialogRefsForAssembly[assmName].Contains(fullname))
                        {
                            dialogRefsForAssembly[assmName].Add(fullname);
                        }
                    }
                }
                catch (Exception)
                {
                    // assm doesn't have dialog refs
                }
            }
            return dialogRefsForAssembly[assmName];
        }
    }
}
