/*
 * Reads vdirFolder\xml\ObjectHierarchy.xml once, at construction, and exposes its sections as
 * lists and lookup tables. Each property builds its collection on first access by iterating an
 * XPath selection, then caches it and returns the same instance from then on. The two lookup
 * methods map a source class name, short or fully qualified, to a web object name through
 * WebObject/SrcObjects entries. When no entry matches, they fall back to the name they were given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// One DialogReferences/Ref entry: the obj attribute, the fn attribute, and whether its special
    /// attribute is "true".
    /// </summary>
    struct DialogRefItem
    {
        public string ClassIs;
        public string Function;
        public bool AddUnderscore;

        public DialogRefItem(string classIs, string fn, bool addUnderscore)
        {
            this.ClassIs = classIs;
            this.Function = fn;
            this.AddUnderscore = addUnderscore;
        }
    }

    class ObjectHeirarchyDoc
    {
        private XmlDocument document;
        /// <summary>
        /// Each collection field stays null until its property is first read.
        /// </summary>
        private List<DialogRefItem> dialogRefList;
        private ArrayList libraryList;
        private ArrayList appsNamespacesList;
        private ArrayList excludeAssembliesList;
        private ArrayList extendedAssembliesList;
        private Hashtable unsupportedObjectsList;
        private Hashtable unsupportedFunctionsList;

        public ObjectHeirarchyDoc(string vdirFolder)
        {
            document = NORVETRAFileTransfer.GetXmlFile(vdirFolder + @"\xml\ObjectHierarchy.xml");
        }

        public List<DialogRefItem> DialogRefList
        {
            get
            {
                if (dialogRefList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    dialogRefList = new List<DialogRefItem>();
                    XPathNodeIterator libIter = docNav.Select(@"//DialogReferences/Ref");
                    while (libIter.MoveNext())
                    {
                        bool addUnderscore = false;
                        // XPathNavigator.GetAttribute returns an empty string for a missing
                        // attribute, so only an exact, case-sensitive "true" sets the flag.
                        string special = libIter.Current.GetAttribute("special", "");
                        if (special != null && special == "true")
                        {
                            addUnderscore = true;
                        }
                        // A Ref with no obj or fn attribute is stored with empty strings.
                        dialogRefList.Add(new DialogRefItem(libIter.Current.GetAttribute("obj", ""), libIter.Current.GetAttribute("fn", ""), addUnderscore));
                    }
                }
                return dialogRefList;
            }
        }

        public ArrayList LibraryList
        {
            get
            {
                if (libraryList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    libraryList = new ArrayList();
                    XPathNodeIterator libIter = docNav.Select(@"//Libraries/Library");
                    while (libIter.MoveNext())
                    {
                        // Duplicate names are kept, and a Library without a name attribute adds an
                        // empty string.
                        libraryList.Add(libIter.Current.GetAttribute("name", ""));
                    }
                }
                return libraryList;
            }
        }

        public ArrayList AppsNamespacesList
        {
            get
            {
                if (appsNamespacesList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    appsNamespacesList = new ArrayList();
                    XPathNodeIterator libIter = docNav.Select(@"//AppsNamespaces/Namespace");
                    while (libIter.MoveNext())
                    {
                        appsNamespacesList.Add(libIter.Current.GetAttribute("name", ""));
                    }
                }
                return appsNamespacesList;
            }
        }

        public ArrayList ExcludeAssembliesList
        {
            get
            {
                if (excludeAssembliesList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    excludeAssembliesList = new ArrayList();
                    XPathNodeIterator libIter = docNav.Select(@"//ExcludeList/Assembly");
                    while (libIter.MoveNext())
                    {
                        excludeAssembliesList.Add(libIter.Current.GetAttribute("name", ""));
                    }
                }
                return excludeAssembliesList;
            }
        }

        public ArrayList ExtendedAssembliesList
        {
            get
            {
                if (extendedAssembliesList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    extendedAssembliesList = new ArrayList();
                    XPathNodeIterator libIter = docNav.Select(@"//ExtendedAssemblyList/Assembly");
                    while (libIter.MoveNext())
                    {
                        extendedAssembliesList.Add(libIter.Current.GetAttribute("name", ""));
                    }
                }
                return extendedAssembliesList;
            }
        }

        public Hashtable UnsupportedObjectsList
        {
            get
            {
                if (unsupportedObjectsList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    unsupportedObjectsList = new Hashtable();
                    // Selects only entries that have obj but no fn; entries that have both go to
                    // UnsupportedFunctionsList.
                    XPathNodeIterator unsupportedIter = docNav.Select(@"//UnsupportedFrameworkList/Unsupported[@obj and not(@fn)]");
                    while (unsupportedIter.MoveNext())
                    {
                        bool suppress = false;
                        string suppressAtt = unsupportedIter.Current.GetAttribute("suppress", "");
                        if (suppressAtt != null && suppressAtt == "true")
                        {
                            suppress = true;
                        }
                        // Maps the object name to its suppress flag. Hashtable.Add throws when the
                        // same obj appears twice.
                        unsupportedObjectsList.Add(unsupportedIter.Current.GetAttribute("obj", ""), suppress);
                    }
                }
                return unsupportedObjectsList;
            }
        }

        public Hashtable UnsupportedFunctionsList
        {
            get
            {
                if (unsupportedFunctionsList == null)
                {
                    XPathNavigator docNav = document.CreateNavigator();
                    unsupportedFunctionsList = new Hashtable();
                    // The selection is the complement of the one in UnsupportedObjectsList: it
                    // takes entries that have both obj and fn.
                    XPathNodeIterator unsupportedIter = docNav.Select(@"//UnsupportedFrameworkList/Unsupported[@obj and @fn]");
                    while (unsupportedIter.MoveNext())
                    {
                        bool suppress = false;
                        string suppressAtt = unsupportedIter.Current.GetAttribute("suppress", "");
                        if (suppressAtt != null && suppressAtt == "true")
                        {
                            suppress = true;
                        }
                        string objName = unsupportedIter.Current.GetAttribute("obj", "");
                        string fnName = unsupportedIter.Current.GetAttribute("fn", "");
                        // The key joins object and function with a tilde, so obj "X" and fn "Y"
                        // give "X~Y". A repeated pair makes Add throw.
                        unsupportedFunctionsList.Add(objName + "~" + fnName, suppress);
                    }
                }
                return unsupportedFunctionsList;
            }
        }

        public string GetWebObjectForClass(string className)
        {
            if (className.Contains("."))
            {
                // Keeps only the text after the last dot, so "A.B.C" becomes "C".
                className = className.Substring(className.LastIndexOf('.') + 1);
            }
            string webObject = className;
            // Takes the first WebObject in document order that lists a SrcObject with this short
            // name.
            XmlNode objectNameNode = document.SelectSingleNode("//WebObject[SrcObjects/SrcObject[@name='" + className + "']]");
            if (objectNameNode != null)
            {
                webObject = objectNameNode.Attributes["name"].InnerText;
            }

            // When nothing matches, this returns the stripped short name, not the name passed in.
            return webObject;
        }

        /// <summary>
        /// Matches on the full attribute, with no stripping. The WebObject's own full attribute is
        /// preferred, then its name, and the input comes back unchanged when nothing matches.
        /// </summary>
        public string GetFullWebObjectForClass(string fullClassName)
        {
            string webObject = fullClassName;
            XmlNode objectNameNode = document.SelectSingleNode("//WebObject[SrcObjects/SrcObject[@full='" + fullClassName + "']]");
            if (objectNameNode != null)
            {
                if (objectNameNode.Attributes["full"] != null)
                {
                    webObject = objectNameNode.Attributes["full"].InnerText;
                }
                else
                {
                    webObject = objectNameNode.Attributes["name"].InnerText;
                }
            }

            return webObject;
        }



    }
}
