// Stand-in for the HTML parser of the HTML-to-XAML converter (namespace HTMLConverter) that the
// shell's social feed uses, handing on to HtmlAgilityPack: HTML text, well formed or not, is
// read into an XML tree under one "html" element.
using System.Xml;
using HtmlAgilityPack;

namespace HTMLConverter
{
    /// <summary>
    /// Parses HTML into XML.
    /// </summary>
    public static class HtmlParser
    {
        /// <summary>
        /// Returns an "html" element holding the parsed content in document order: elements
        /// (names in lower case, attributes with their names as written), and text with
        /// character references decoded. Comments are left out.
        /// </summary>
        public static XmlElement ParseHtml(string htmlString)
        {
            var html = new HtmlDocument();
            html.LoadHtml(htmlString ?? string.Empty);

            var xml = new XmlDocument();
            XmlElement root = xml.CreateElement("html");
            xml.AppendChild(root);
            AppendChildren(root, html.DocumentNode);
            return root;
        }

        private static void AppendChildren(XmlElement parent, HtmlNode htmlNode)
        {
            XmlDocument xml = parent.OwnerDocument;
            foreach (HtmlNode child in htmlNode.ChildNodes)
            {
                switch (child.NodeType)
                {
                    case HtmlNodeType.Element:
                        XmlElement element = xml.CreateElement(XmlConvert.EncodeLocalName(child.Name.ToLowerInvariant()));
                        foreach (HtmlAttribute attribute in child.Attributes)
                        {
                            element.SetAttribute(XmlConvert.EncodeLocalName(attribute.OriginalName), HtmlEntity.DeEntitize(attribute.Value ?? string.Empty));
                        }

                        AppendChildren(element, child);
                        parent.AppendChild(element);
                        break;

                    case HtmlNodeType.Text:
                        parent.AppendChild(xml.CreateTextNode(HtmlEntity.DeEntitize(((HtmlTextNode)child).Text)));
                        break;
                }
            }
        }
    }
}
