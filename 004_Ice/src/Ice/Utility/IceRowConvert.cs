/*
 * Converts Ice rows and tables to XML documents and back using XmlSerializer. Every single-row
 * conversion goes through the private ToXDocument, which wraps WriteIceRow's output in a Table
 * element carrying Name and Type attributes. The public overloads then append extra child elements
 * to the row element: dynamic column values for an IceRow, or table column values for an
 * ExtensionRow. The table overload builds one Table root and moves each row's element into it.
 * ToIceRow and ToIceTable go the other way, deserializing elements named after TRow's type name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Brironix.Data;
using Ice.Extensions;
using Ice.ExtendedData;
using Ice.Lib;

namespace Ice.Utility
{
    /// <summary>
    /// The IceRowConvert class converts an Ice.BO.rowset/row to an XDocument,
    /// and also allows serialization from an XDocument to an Ice.BO.IceRow.
    /// </summary>
    public class IceRowConvert
    {
        /// <summary>
        /// When addUDFields is false the serialized row comes back unchanged. Otherwise each
        /// dynamic column key/value pair is appended as a child element of the row element.
        /// </summary>
        public static XDocument ToXDocument(IceRow row, bool removeEmptyNodes, bool addUDFields = false)
        {
            var xDoc = ToXDocument(row, removeEmptyNodes, WriteIceRow);

            if (!addUDFields)
            {
                return xDoc;
            }

            var dynamicColumnValues = row.GetDynamicColumnValues();

            if (dynamicColumnValues == null || !dynamicColumnValues.ColumnValuesList.Any())
            {
                return xDoc;
            }

            // The row element is looked up by the runtime type's short name. If no descendant has
            // that name, the dynamic values are silently skipped.
            var rootNode = xDoc.Descendants(row.GetType().Name).FirstOrDefault();

            if (rootNode == null)
            {
                return xDoc;
            }

            foreach (var columnValue in dynamicColumnValues.ColumnValuesList)
            {
                // The key becomes the element name, so a key that is not a valid XML name throws
                // here.
                var element = new XElement(columnValue.Key, columnValue.Value);
                rootNode.Add(element);
            }

            return xDoc;
        }

        public static XDocument ToXDocument(ExtensionRow row, bool removeEmptyNodes)
        {
            var xDoc = ToXDocument(row, removeEmptyNodes, WriteIceRow);

            if (row.Table == null)
            {
                return xDoc;
            }

            // This looks only for an element literally named "ExtensionRow". Any other name
            // returns the document without the column values.
            var rootNode = xDoc.Descendants("ExtensionRow").FirstOrDefault();

            if (rootNode == null)
            {
                return xDoc;
            }

            foreach (IceColumn column in row.Table.Columns)
            {
                // Every table column is added except SysRowID and RowMod.
                if (column.ColumnName != "SysRowID" && column.ColumnName != "RowMod")
                {
                    rootNode.Add(new XElement(column.ColumnName, row[column.ColumnName]));
                }
            }

            return xDoc;
        }

        private static void WriteIceRow(IceRow row, XmlWriter xmlWriter)
        {
            var xmlNs = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the xsi and xsd declarations
            // off the serialized row element.
            xmlNs.Add("", "");
            var newType = row.GetType();
            var serializer = new XmlSerializer(newType);
            serializer.Serialize(xmlWriter, row, xmlNs);
        }

        private static XDocument ToXDocument(IceRow row, bool removeEmptyNodes, Action<IceRow, XmlWriter> rowWriter)
        {
            using (var stringWriter = new StringWriter())
            {
                System.Xml.XmlWriter xmlWriter = new XmlTextWriter(stringWriter);

                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("Table");
                xmlWriter.WriteAttributeString("Name", row.GetTableName());
                xmlWriter.WriteAttributeString("Type", row.GetType().FullName);

                rowWriter(row, xmlWriter);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                // The text is parsed from stringWriter below, so the writer must be flushed first
                // or the string can be incomplete.
                xmlWriter.Flush();

                var xDoc = XDocument.Parse(stringWriter.ToString());

                // Descendants includes the Table root, and Value concatenates all nested text.
                // Example: for a row whose only child is <A> </A>, A, the row and Table are all
                // blank and all removed, which leaves a document with no root.
                if (removeEmptyNodes)
                {
                    xDoc
                        .Descendants()
                        .Where(descendant => descendant.IsEmpty || string.IsNullOrWhiteSpace(descendant.Value))
                        .Remove();
                }

                return xDoc;
            }
        }

        /// <summary>
        /// Serializes an IceTable Object of types defined in Ice.BO namespace to an XML document
        /// </summary>
        public static XDocument ToXDocument(IIceTable iceTable, bool removeEmptyNodes, bool addUDFields = false)
        {
            // A null or empty table yields an XDocument with no root element.
            if (iceTable == null || iceTable.Count < 1)
            {
                return new XDocument();
            }

            var xDoc = new XDocument();

            // root level <Table>
            var root = new XElement("Table");
            root.Add(new XAttribute("Name", iceTable.TableName));
            // Type comes from the table's row type, not from each individual row.
            root.Add(new XAttribute("Type", iceTable.GetRowType().FullName));

            foreach (IceRow row in iceTable)
            {
                XDocument stringDoc;

                // ExtensionRow instances use their own overload, so addUDFields has no effect on
                // them.
                if (row is ExtensionRow)
                {
                    stringDoc = ToXDocument((ExtensionRow)row, removeEmptyNodes);

                }
                else
                {
                    stringDoc = ToXDocument(row, removeEmptyNodes, addUDFields);
                }

                // A row stripped to nothing by removeEmptyNodes has no Root and is skipped.
                if (stringDoc == null || stringDoc.Root == null)
                {
                    continue;
                }

                // The per-row document's first node is its Table wrapper, and that wrapper's first
                // node is the serialized row element.
                var e = (XElement)stringDoc.FirstNode;
                var rowElement = e.FirstNode;

                // add the table row to the document
                root.Add(rowElement);
            }

            //add the root with the table row to the document
            xDoc.Add(root);

            return xDoc;
        }

        /// <summary>
        /// Converts an XElement Object into an IceRow Object
        /// Where elements in the XML string are not in Xml(Root) Object, the converter 
        /// will fail
        /// </summary>
        public static TRow ToIceRow<TRow>(XDocument xDoc)
            where TRow : IceRow
        {
            if (xDoc == null)
            {
                // A null document, or one with no matching element, gives null.
                return default(TRow);
            }

            // Only the first element named after TRow is deserialized; any later matches are
            // ignored.
            var nodes = xDoc.Descendants(typeof(TRow).Name).Select((nd) => nd);
            XElement node = nodes.FirstOrDefault();

            if (node == null)
            {
                return default(TRow);
            }

            TRow ts;

            using (var stream = new MemoryStream())
            {
                // The element is saved alone and the stream is rewound, so Deserialize reads from
                // the start of that single element.
                node.Save(stream);
                stream.Position = 0;
                var ser = new XmlSerializer(typeof(TRow));
                ts = (TRow)ser.Deserialize(stream);
            }

            return ts;
        }

        /// <summary>
        /// Deserializes a well defined xDocument of root object Ice.BO.IceRow into the given IceTable
        /// </summary>
        public static void ToIceTable<TRow>(XDocument xDoc, IIceTable iceTable)
            where TRow : IceRow
        {
            // One serializer is reused for every matching element. Each deserialized row is added
            // to iceTable in document order.
            var serializer = new XmlSerializer(typeof(TRow));
            IEnumerable<XElement> nodes = xDoc.Descendants(typeof(TRow).Name).Select((nd) => nd);

            foreach (var node in nodes)
            {
                TRow ts;

                using (var stream = new MemoryStream())
                {
                    node.Save(stream);
                    stream.Position = 0;
                    ts = (TRow)serializer.Deserialize(stream);
                    iceTable.Add(ts);
                }
            }
        }
    }
}
