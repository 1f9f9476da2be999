/*
 * Keeps the build\WinToWebErrors.xml document under a deployment folder, which lists unsupported
 * objects, their functions and the places that call them. The constructor loads the existing file
 * or starts an empty WinToWebErrors/Unsupported tree; AddUnsupportedFunction and
 * AddUnsupportedClass add Object, Function and CalledFrom entries without duplicating them,
 * EnterClass prunes the entries that point at a given calling class, and SaveIt writes the file
 * back.
 */
using System;
using System.Linq;
using System.Xml;
using Ice.Norvetra;

namespace Ice.Norvetra.TranslationTool
{
    internal class ErrorsDoc
    {
        /// <summary>
        /// An existing file is loaded as is; otherwise a new document with an empty Unsupported
        /// section is created in memory.
        /// </summary>
        public ErrorsDoc(string deploymentFolder)
        {
            vdirFolder = deploymentFolder;
            if (NORVETRAFileTransfer.FileExists(deploymentFolder + "\\build\\WinToWebErrors.xml"))
            {
                document = NORVETRAFileTransfer.GetXmlFile(deploymentFolder + "\\build\\WinToWebErrors.xml");
            }
            else
            {
                document = new XmlDocument();
                document.LoadXml("<WinToWebErrors><Unsupported /></WinToWebErrors>");
            }
            // A loaded file without an Unsupported section gets one appended to its root element,
            // so unsupportedNode is set after construction.
            unsupportedNode = document.SelectSingleNode("WinToWebErrors/Unsupported");
            if (unsupportedNode == null)
            {
                unsupportedNode = document.CreateElement("Unsupported");
                document.DocumentElement.AppendChild(unsupportedNode);
            }
        }

        /// <summary>
        /// Does nothing when the deployment folder itself is missing; otherwise the build folder is
        /// created and the file overwritten.
        /// </summary>
        public void SaveIt()
        {
            if (NORVETRAFileTransfer.DirectoryExists(vdirFolder))
            {
                NORVETRAFileTransfer.CreateDirectory(vdirFolder + "\\build");
                NORVETRAFileTransfer.SaveXmlFile(vdirFolder + "\\build\\WinToWebErrors.xml", document);
            }
        }

        public void EnterClass(string assmName, string fullClassName)
        {
            // Walk all the elements and find references to the className entered.  We know it is now in the Proxies.
            // We need to remove all the references to this class
            try
            {
                // The child function elements
                XmlNodeList nodes = unsupportedNode.SelectNodes("//CalledFrom[@assm='" + assmName + "' and @class='" + fullClassName + "']");
                XmlNode parent;
                // Matches are copied to a list first so removing nodes does not disturb the
                // iteration.
                foreach (XmlNode node in nodes.Cast<XmlNode>().ToList())
                {
                    parent = node.ParentNode;
                    if (parent != null)
                    {
                        parent.RemoveChild(node);
                        // An emptied parent is removed too; for a function-level CalledFrom that
                        // is the Function, and an Object left without functions is removed as
                        // well.
                        if (parent.ChildNodes.Count == 0)
                        {
                            // Remove the function
                            XmlNode objNode = parent.ParentNode;
                            if (objNode != null)
                            {
                                objNode.RemoveChild(parent);
                                // For class-level CalledFrom entries objNode is the Unsupported
                                // section, whose name is not "Object", so it is never removed.
                                if (objNode.Name == "Object" && objNode.ChildNodes.Count == 0 && objNode.ParentNode != null)
                                {
                                    objNode.ParentNode.RemoveChild(objNode);
                                }
                            }
                        }
                    }
                }
                // Remove any childless class elements
                nodes = unsupportedNode.SelectNodes("Object[not(*)]");
                foreach (XmlNode node in nodes.Cast<XmlNode>().ToList())
                {
                    XmlNode parentNode = node.ParentNode;
                    if (parentNode != null)
                    {
                        parentNode.RemoveChild(node);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds Object, Function and CalledFrom entries as needed; the exists flag is overwritten
        /// by the most recent call for the object.
        /// </summary>
        public void AddUnsupportedFunction(string className, string fnName, string calledFromAssm, string calledFromClass, string calledFromFn, bool webObjExists, string filePath, int line, int col)
        {
            XmlElement objElem = (XmlElement)unsupportedNode.SelectSingleNode("Object[@name='" + className + "']");
            if (objElem == null)
            {
                objElem = document.CreateElement("Object");
                objElem.SetAttribute("name", className);
                unsupportedNode.AppendChild((XmlNode)objElem);
            }
            if (webObjExists)
                objElem.SetAttribute("exists", "true");
            else
                objElem.SetAttribute("exists", "false");

            XmlElement funcElem = (XmlElement)objElem.SelectSingleNode("Function[@name='" + fnName + "']");
            if (funcElem == null)
            {
                funcElem = document.CreateElement("Function");
                funcElem.SetAttribute("name", fnName);
                objElem.AppendChild((XmlNode)funcElem);
            }
            // A caller is identified by assembly, class and function together; file, line and
            // column are written only when the entry is first created, so a later call from a
            // different position does not update them.
            XmlElement refElem = (XmlElement)funcElem.SelectSingleNode("CalledFrom[@assm='" + calledFromAssm + "' and @class='" + calledFromClass + "' and @function='" + calledFromFn + "']");
            if (refElem == null)
            {
                refElem = document.CreateElement("CalledFrom");
                refElem.SetAttribute("assm", calledFromAssm);
                refElem.SetAttribute("class", calledFromClass);
                refElem.SetAttribute("function", calledFromFn);
                // Without a file path, no source location is recorded at all.
                if (filePath != null)
                {
                    refElem.SetAttribute("file", filePath);
                    refElem.SetAttribute("line", line.ToString());
                    refElem.SetAttribute("col", col.ToString());
                }
                funcElem.AppendChild((XmlNode)refElem);
            }
        }


        /// <summary>
        /// Records a caller of a whole unsupported object, with the CalledFrom placed directly
        /// under Object rather than under a Function.
        /// </summary>
        public void AddUnsupportedClass(string className, string calledFromAssm, string calledFromClass, string calledFromFn, string filePath, int line, int col)
        {
            XmlElement objElem = (XmlElement)unsupportedNode.SelectSingleNode("Object[@name='" + className + "']");
            if (objElem == null)
            {
                objElem = document.CreateElement("Object");
                objElem.SetAttribute("name", className);
                unsupportedNode.AppendChild((XmlNode)objElem);
            }
            // Marks the object as not existing, even if an earlier AddUnsupportedFunction set it
            // to "true".
            objElem.SetAttribute("exists", "false");

            XmlElement refElem = (XmlElement)objElem.SelectSingleNode("CalledFrom[@assm='" + calledFromAssm + "' and @class='" + calledFromClass + "' and @function='" + calledFromFn + "']");
            if (refElem == null)
            {
                refElem = document.CreateElement("CalledFrom");
                refElem.SetAttribute("assm", calledFromAssm);
                refElem.SetAttribute("class", calledFromClass);
                refElem.SetAttribute("function", calledFromFn);
                if (filePath != null)
                {
                    refElem.SetAttribute("file", filePath);
                    refElem.SetAttribute("line", line.ToString());
                    refElem.SetAttribute("col", col.ToString());
                }
                objElem.AppendChild((XmlNode)refElem);
            }
        }

        private XmlDocument document;
        /// <summary>
        /// The Unsupported section that every Add and prune operation works under.
        /// </summary>
        private XmlNode unsupportedNode;
        private string vdirFolder;
    }
}
