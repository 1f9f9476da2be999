using System.Xml;
using System.Xml.XPath;
using Mvp.Xml.Common.XPath;
using Xunit;

namespace CMicroParser.Tests
{
    public class DynamicContextTests
    {
        [Fact]
        public void VariablesSelectTheMatchingNode()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<DatasetDoc><Dataset DataSetName='A'><Tables><Table Name='T1' Like='x'/><Table Name='T2' Like='y'/></Tables></Dataset></DatasetDoc>");
            XPathExpression expression = DynamicContext.Compile("DatasetDoc/Dataset[@DataSetName=$dsName]/Tables/Table[@Name=$tblName]");

            DynamicContext ctx = new DynamicContext();
            ctx.AddVariable("dsName", "A");
            ctx.AddVariable("tblName", "T2");
            XPathExpression compiled = expression.Clone();
            compiled.SetContext(ctx);

            XPathNodeIterator iter = doc.CreateNavigator().Select(compiled);
            Assert.True(iter.MoveNext());
            Assert.Equal("y", iter.Current.GetAttribute("Like", ""));
            Assert.False(iter.MoveNext());
        }

        [Fact]
        public void AnUndefinedVariableIsAnError()
        {
            XPathExpression expression = DynamicContext.Compile("Table[@Name=$missing]");
            Assert.Throws<XPathException>(() => expression.SetContext(new DynamicContext()));
        }
    }
}
