/*
 * Defines the abstract contract for writing trace XML, plus a contributor that holds a ready
 * XElement. That element is either given directly or captured by running another contributor's
 * Write into memory and parsing the result.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Brironix.ServiceModel.Trace
{
    public abstract class TraceContributor
    {
        public abstract void Write(XmlWriter writer);
    }

    public class XmlTraceContributor : TraceContributor
    {
        public XmlTraceContributor(XElement content)
        {
            Content = content;
        }

        public XElement Content { get; private set; }

        private readonly XmlWriterSettings xmlWriterSettings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };

        public XmlTraceContributor(TraceContributor content)
        {
            // Field initializers run before the constructor body, so xmlWriterSettings is already
            // set here. The captured output must form a single root element, or XElement.Load
            // fails.
            using (var ms = new MemoryStream())
            {
                using (var xw = XmlWriter.Create(ms, xmlWriterSettings))
                {
                    content.Write(xw);
                }
                ms.Position = 0;
                Content = XElement.Load(ms);
            }
        }

        public override void Write(XmlWriter writer)
        {
            Content?.WriteTo(writer);
        }

    }
}
