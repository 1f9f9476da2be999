// Stand-in for Mvp.Xml's DynamicContext (Mvp.Xml.Common.XPath): an XsltContext that holds XPath
// variables ($name) for compiled expressions. Own code on System.Xml.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Mvp.Xml.Common.XPath
{
    public class DynamicContext : XsltContext
    {
        private readonly Dictionary<string, IXsltContextVariable> variables = new Dictionary<string, IXsltContextVariable>();

        public DynamicContext() : base(new NameTable())
        {
        }

        /// <summary>Compiles an expression that may name variables; give it a context with
        /// SetContext before it is evaluated.</summary>
        public static XPathExpression Compile(string xpath)
        {
            return XPathExpression.Compile(xpath);
        }

        /// <summary>Sets $name to value (a string, number, boolean or node set), replacing an
        /// earlier value.</summary>
        public void AddVariable(string name, object value)
        {
            variables[name] = new Variable(name, value);
        }

        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            IXsltContextVariable variable;
            if (variables.TryGetValue(name, out variable))
            {
                return variable;
            }
            throw new XPathException("Variable $" + name + " is not defined.");
        }

        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] argTypes)
        {
            throw new XPathException("Function " + name + "() is not defined.");
        }

        public override bool Whitespace
        {
            get { return true; }
        }

        public override bool PreserveWhitespace(XPathNavigator node)
        {
            return true;
        }

        public override int CompareDocument(string baseUri, string nextbaseUri)
        {
            return string.CompareOrdinal(baseUri, nextbaseUri);
        }

        private class Variable : IXsltContextVariable
        {
            private readonly string name;
            private readonly object value;

            public Variable(string name, object value)
            {
                this.name = name;
                this.value = value;
            }

            public bool IsLocal
            {
                get { return false; }
            }

            public bool IsParam
            {
                get { return false; }
            }

            public XPathResultType VariableType
            {
                get
                {
                    if (value is string) return XPathResultType.String;
                    if (value is bool) return XPathResultType.Boolean;
                    if (value is XPathNodeIterator) return XPathResultType.NodeSet;
                    if (value is IConvertible) return XPathResultType.Number;
                    return XPathResultType.Any;
                }
            }

            public object Evaluate(XsltContext xsltContext)
            {
                if (value is IConvertible && !(value is string) && !(value is bool))
                {
                    return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                }
                XPathNodeIterator nodes = value as XPathNodeIterator;
                return nodes != null ? nodes.Clone() : value;
            }
        }
    }
}
