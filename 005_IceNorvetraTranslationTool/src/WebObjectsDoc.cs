/*
 * Loads xml\JavascriptObjects.xml, if present, and answers whether a client-side object or
 * function is listed there. On the first query the WebObjects/Object elements are parsed into
 * WebFrameworkObject entries in a Hashtable keyed by object name. Members flagged extended are
 * stored with a ~ext suffix and only match when the caller says it is an extended assembly. With
 * no file loaded, every query answers true.
 */
using System;
using System.Xml;
using System.Collections;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// Dead simple XML based span class that will load up an XML DOM that supplies a list of web objects and their
    /// corresponding functions. This is so that we can make sure that we only call client side objects that exist
    /// for that application
    /// </summary>
    internal class WebObjectsDoc
    {
        private XmlDocument document;
        /// <summary>
        /// Null until the first query calls build.
        /// </summary>
        private Hashtable hashObjects;

        public WebObjectsDoc(string vdirFolder)
        {
            // A missing file leaves document null, which makes both queries return true.
            if (NORVETRAFileTransfer.FileExists(vdirFolder + @"\xml\JavascriptObjects.xml"))
            {
                document = NORVETRAFileTransfer.GetXmlFile(vdirFolder + @"\xml\JavascriptObjects.xml");
            }
        }

        private void build()
        {
            if (document != null)
            {
                hashObjects = new Hashtable();
                // Object names must be unique in the file: a second Object with the same name
                // makes Hashtable.Add throw.
                foreach (XmlNode objNode in document.SelectNodes("WebObjects/Object"))
                {
                    WebFrameworkObject wfObject = new WebFrameworkObject(objNode);
                    hashObjects.Add(wfObject.ObjectName, wfObject);
                }
            }
        }

        public bool DoesObjectExist(string objName, bool extendedAssm)
        {
            // Without a document or an object name, the check passes.
            if (document == null || objName == null)
            {
                return true;
            }
            if (hashObjects == null)
            {
                build();
            }
            if (hashObjects.Contains(objName))
            {
                // An object marked extended counts as existing only for extended assemblies.
                if (((WebFrameworkObject)hashObjects[objName]).IsExtension)
                {
                    return extendedAssm;
                }
                return true;
            }
            return false;
        }

        public bool DoesFunctionExist(string objName, string fnName, bool staticFlg, bool extendedAssm)
        {
            if (document == null || objName == null || fnName == null)
            {
                return true;
            }
            if (hashObjects == null)
            {
                build();
            }
            if (hashObjects.Contains(objName))
            {
                // A function is found in either the static or the instance list.
                if (((WebFrameworkObject)hashObjects[objName]).StaticFunctions.Contains(fnName)
                    || ((WebFrameworkObject)hashObjects[objName]).Functions.Contains(fnName))
                {
                    return true;
                }
            }
            // Extended members carry the ~ext suffix: for fnName "Save", a member marked extended
            // is stored as "Save~ext" and only matches here when extendedAssm is true.
            if (extendedAssm && hashObjects.Contains(objName))
            {
                if (((WebFrameworkObject)hashObjects[objName]).StaticFunctions.Contains(fnName + "~ext")
                    || ((WebFrameworkObject)hashObjects[objName]).Functions.Contains(fnName + "~ext"))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Members parsed from one Object element, sorted into lists by element name and the static
    /// flag.
    /// </summary>
    public class WebFrameworkObject
    {
        public string ObjectName;
        public bool IsExtension;
        public ArrayList StaticFunctions = new ArrayList();
        public ArrayList Functions = new ArrayList();
        public ArrayList Fields = new ArrayList();
        public ArrayList StaticFields = new ArrayList();
        public ArrayList Events = new ArrayList();

        public WebFrameworkObject(XmlNode objectNode)
        {
            // The name attribute is required on the object and each child; a missing one throws
            // when read.
            this.ObjectName = objectNode.Attributes["name"].InnerText;
            if (objectNode.Attributes["extended"] != null && objectNode.Attributes["extended"].InnerText == "true")
            {
                this.IsExtension = true;
            }
            // "*" selects only child elements, so text and comments are skipped.
            foreach (XmlNode memberNode in objectNode.SelectNodes("*"))
            {
                string type = memberNode.Name;
                string name = memberNode.Attributes["name"].InnerText;
                bool isStatic = false;
                if (memberNode.Attributes["static"] != null && memberNode.Attributes["static"].InnerText == "true")
                {
                    isStatic = true;
                }
                // The suffix keeps an extended member distinct from a plain member of the same
                // name.
                if (memberNode.Attributes["extended"] != null && memberNode.Attributes["extended"].InnerText == "true")
                {
                    name = name + "~ext";
                }

                // Child elements other than Function, Event and Field are ignored, and events are
                // not split by the static flag.
                switch (type)
                {
                    case "Function":
                        if (isStatic)
                        {
                            if (!StaticFunctions.Contains(name))
                            {
                                StaticFunctions.Add(name);
                            }
                        }
                        else
                        {
                            if (!Functions.Contains(name))
                            {
                                Functions.Add(name);
                            }
                        }
                        break;
                    case "Event":
                        if (!Events.Contains(name))
                        {
                            Events.Add(name);
                        }
                        break;
                    case "Field":
                        if (isStatic)
                        {
                            if (!StaticFields.Contains(name))
                            {
                                StaticFields.Add(name);
                            }
                        }
                        else
                        {
                            if (!Fields.Contains(name))
                            {
                                Fields.Add(name);
                            }
                        }
                        break;
                }
            }
        }
    }
}
