/*
 * Call header carrying an XML trace that can travel compressed: the element's inner XML is UTF-8
 * encoded, deflated and replaced by one Base64 text node, and decompression reverses these steps.
 * The _decoded flag limits decompression to at most once, on the first read of Trace.
 * CompressTraceElementBeforeSend must run before the header is serialized, because it also sets
 * the flag, so the serializer's read of Trace returns the compressed form instead of expanding it
 * again. Failures in either direction are swallowed and leave the element unchanged.
 */
using Brironix.ServiceModel.Headers;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Brironix.Hosting.Trace
{
    [DataContract]
    public class CallerTrace : ICallHeader
    {
        public string Name { get { return @"CallerTrace"; } }
        public string Namespace { get { return @"urn:epic:headers:CallerTrace"; } }

        private static readonly XmlWriterSettings xwSettings =
            new XmlWriterSettings { Indent = true };

        private XElement _trace;
        /// <summary>
        /// False after construction or deserialization, so the first Trace read decompresses; it is
        /// set once compression or decompression has run, even if that run failed.
        /// </summary>
        private bool _decoded;

        [DataMember]
        public XElement Trace
        {
            get
            {
                DecompressTraceElement();
                return _trace;
            }
            set
            {
                _trace = value;
            }
        }

        public void CompressTraceElementBeforeSend()
        {
            // With a null _trace this does nothing, because the exception inside
            // CompressElementContent is swallowed.
            CompressElementContent(_trace);
            _decoded = true;
        }

        public void DecompressTraceElement()
        {
            if (_decoded)
                return;

            DecompressElementContent(_trace);
            _decoded = true;
        }

        public string GetTrace()
        {
            var sb = new StringBuilder();
            // Reading Trace decompresses it first; a null trace gives an empty string.
            if (Trace != null)
            {
                using (var writer = XmlWriter.Create(sb, xwSettings))
                {
                    Trace.WriteTo(writer);
                    writer.Flush();
                }
            }
            return sb.ToString();
        }

        public static void CompressElementContent(XElement el)
        {
            try
            {
                string rawContent;
                using (var r1 = el.CreateReader())
                {
                    r1.MoveToContent();
                    rawContent = r1.ReadInnerXml();
                }

                // Empty content is left as it is, so no Base64 node is created for it.
                if (string.IsNullOrEmpty(rawContent))
                    return;

                // The DeflateStream and writer are disposed before ToArray so all compressed bytes
                // are flushed; ToArray still works after the memory stream is closed.
                using (var ms = new MemoryStream())
                {
                    using (var compressionWriter = new DeflateStream(ms, CompressionMode.Compress))
                    using (var streamWriter = new StreamWriter(compressionWriter, new UTF8Encoding()))
                    {
                        streamWriter.Write(rawContent);
                    }

                    var compressedContent = Convert.ToBase64String(ms.ToArray());

                    el.ReplaceNodes(new XText(compressedContent));
                }
            }
            catch (Exception)
            {
                //swallow exceptions if unable to compress data, they are only for supplemental tracing
            }
        }

        public static void DecompressElementContent(XElement el)
        {
            try
            {
                var r1 = el.CreateReader();
                r1.MoveToContent();

                // Content that is not Base64 or not deflate data throws here, and the element
                // keeps its text.
                using (var ms = new MemoryStream(Convert.FromBase64String(r1.ReadInnerXml())))
                {
                    using (var compressionStream = new DeflateStream(ms, CompressionMode.Decompress))
                    using (var streamReader = new StreamReader(compressionStream, Encoding.UTF8))
                    {
                        // The content is wrapped in a c element so that several top-level nodes or
                        // bare text can be parsed, and the wrapper's children then replace the
                        // element's children.
                        var x = XElement.Parse("<c>" + streamReader.ReadToEnd() + "</c>");
                        el.ReplaceNodes(x.Nodes());
                    }
                }
            }
            catch (Exception)
            {
                //swallow exceptions if unable to decompress data, they are only for supplemental tracing
            }
        }
    }
}
