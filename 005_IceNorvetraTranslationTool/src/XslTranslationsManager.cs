/*
 * Produces JavaScript text from XML by running XSLT stylesheets that are embedded in the executing
 * assembly as manifest resources. One stylesheet turns a controls metadata document into a toolbar
 * structure, filtered by a BelongsTo parameter. The other turns a datasets document into dataset
 * definitions, preceded by a standard or custom header. Each stylesheet is compiled on first use
 * and kept in a static field for later calls.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;

namespace Ice.Norvetra.TranslationTool
{
    class XslTranslationsManager
    {
        public static string DSHeader = "//------------------------------------" + Environment.NewLine +
                          "// DataSet definitions" + Environment.NewLine +
                          "//------------------------------------";

        public static string DSCustomHeader = "//------------------------------------" + Environment.NewLine +
                          "// Custom DataSet definitions" + Environment.NewLine +
                          "//------------------------------------";
    

        private static XslCompiledTransform ToolbarXsl;

        private static XslCompiledTransform DataSetXsl;

        /// <summary>
        /// If the resource name is not found, the stream is null and the transform is returned with
        /// no stylesheet loaded. TrustedXslt enables the document() function and embedded script
        /// blocks in the stylesheet.
        /// </summary>
        private static XslCompiledTransform LoadXsl(string resourceString)
        {
            XslCompiledTransform xsl = new XslCompiledTransform();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceString))
            {
                if (stream != null)
                {
                    XmlTextReader xmlReader = new XmlTextReader(stream);
                    xsl.Load(xmlReader, XsltSettings.TrustedXslt, null);
                }
            }
            return xsl;
        }


        public static StringBuilder GetToolsBarStruct(ControlsMetadataDoc metadata, string belongsTo)
        {
            StringBuilder sb = new StringBuilder();
            // A null metadata document yields an empty builder, and the toolbar stylesheet is not
            // loaded in that case.
            if (metadata != null)
            {
                if (ToolbarXsl == null)
                {
                    ToolbarXsl = LoadXsl("Ice.Norvetra.TranslationTool.StyleSheets.ToolsBarTransform.xslt");
                }

                StringWriter writer = new StringWriter();
                XsltArgumentList xslArgs = new XsltArgumentList();
                xslArgs.AddParam("BelongsTo", "", belongsTo);
                ToolbarXsl.Transform(metadata.Document, xslArgs, writer);
                sb.Append(writer.ToString());
            }
            return sb;
        }

        public static StringBuilder BuildDataSets(XmlDocument datasetsDoc, bool isCustom = false)
        {
            StringBuilder sb = new StringBuilder();

            if (DataSetXsl == null)
            {
                DataSetXsl = LoadXsl("Ice.Norvetra.TranslationTool.StyleSheets.VantageDatasetTransform.xslt");
            }

            StringWriter writer = new StringWriter();
            XsltArgumentList xslArgs = new XsltArgumentList();
            // The stylesheet receives the custom flag as the string "True" or "False".
            xslArgs.AddParam("customDataSet", "", isCustom ? "True" : "False");
            DataSetXsl.Transform(datasetsDoc, xslArgs, writer);

            // Empty transform output yields an empty builder with no header. Otherwise the builder
            // gets a blank line, the chosen header, and then the output followed by a newline.
            if (writer.ToString().Length > 0)
            {
                sb.AppendLine();
                if (isCustom)
                {
                    sb.Append(DSCustomHeader);
                }
                else
                {
                    sb.Append(DSHeader);
                }
                sb.AppendLine(writer.ToString());
            }

            return sb;
        }
    }
}
