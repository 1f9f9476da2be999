/*
 * Describes one traced method call: business object, method, start time, execution time, parameter
 * and return values as TracePacketElement lists, return type, server trace and app server URI,
 * plus a settable DiagnosticPacket and correlation id. The two shorter constructors chain to the
 * full one, passing empty strings for server trace and URI, and the shortest also passes null
 * return values. ConvertTraceXmlToTracePacket rebuilds a packet from an XML element by reading
 * named descendant nodes and turning each parameter's text into a typed value through
 * ParseParameterValue. TracePacketElement pairs a parameter's name, type name and io type with a
 * value that can be replaced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

namespace Ice.Diagnostics
{
    /// <summary>
    /// Provides tracing information on a method call including information about the executing routine, the 
    /// parameter values, the result, the execution time, and the server side trace data.
    /// /// </summary>
    [Serializable]
    public struct TracePacket
    {
        private readonly string blFullName;
        private readonly DateTime initialCallTime;
        private readonly double methodExecutionTime;
        private readonly string methodName;
        /// <summary>
        /// The readonly modifier fixes only the list references; the lists' contents can still
        /// change after construction.
        /// </summary>
        private readonly List<TracePacketElement> parameterValues;
        private readonly string returnType;
        private readonly List<TracePacketElement> returnValues;

        /// <summary>
        /// These hold empty strings, not null, when a packet is built without server data.
        /// </summary>
        private readonly string serverTrace;
        private readonly string appServerUri;

        /// <summary>
        /// Unlike the fields above, these two stay settable through their properties after
        /// construction.
        /// </summary>
        private DiagnosticPacket diagnosticPacket;
        private Guid correlationId;

        /// <summary>
        /// For calls with no return values: ReturnValues becomes null, and an omitted correlationId
        /// gives Guid.Empty.
        /// </summary>
        public TracePacket(string blFullName, string methodName, DateTime initialCallTime, double methodExecutionTime,
            List<TracePacketElement> parameterValues, string returnObjType, Guid correlationId = default) 
            : this(blFullName, methodName, initialCallTime, methodExecutionTime, parameterValues, 
                  null, returnObjType, string.Empty, string.Empty, correlationId)
        {
        }

        public TracePacket(string blFullName, string methodName, DateTime initialCallTime, double methodExecutionTime,
            List<TracePacketElement> parameterValues, List<TracePacketElement> returnValues, string returnObjType,
            Guid correlationId = default)
            : this(blFullName, methodName, initialCallTime, methodExecutionTime, parameterValues, returnValues, returnObjType,
                string.Empty, string.Empty, correlationId)
        {
        }

        /// <summary>
        /// The diagnostic packet always starts null; it can be attached only afterwards through the
        /// DiagnosticPacket setter.
        /// </summary>
        public TracePacket(string blFullName, string methodName, DateTime initialCallTime, double methodExecutionTime,
            List<TracePacketElement> parameterValues, List<TracePacketElement> returnValues, string returnObjType,
            string serverTrace, string appServerUri, Guid correlationId = default)
        {
            this.blFullName = blFullName;
            this.methodName = methodName;
            this.initialCallTime = initialCallTime;
            this.methodExecutionTime = methodExecutionTime;
            this.parameterValues = parameterValues;
            this.returnValues = returnValues;
            this.returnType = returnObjType;
            this.serverTrace = serverTrace;
            this.appServerUri = appServerUri;
            diagnosticPacket = null;
            this.correlationId = correlationId;
        }

        public string BlFullName
        {
            get { return blFullName; }
        }



        public string ReturnType
        {
            get { return returnType; }
        }


        public string MethodName
        {
            get { return methodName; }
        }

        public string InitialCallTime
        {
            // Joins the culture's short date with a 24-hour time holding seven fractional-second
            // digits and the AM/PM designator; for example 3:05:07.1234567 PM prints the short
            // date followed by 15:05:07:1234567 PM, with a colon before the fraction.
            get { return initialCallTime.ToShortDateString() + " " + initialCallTime.ToString("HH:mm:ss:fffffff tt"); }
        }

        public List<TracePacketElement> ParameterValues
        {
            get { return parameterValues; }
        }

        public List<TracePacketElement> ReturnValues
        {
            get { return returnValues; }
        }

        public double MethodExecutionTime
        {
            get { return methodExecutionTime; }
        }

        public string ServerTrace
        {
            get { return serverTrace; }
        }

        public string AppServerUri
        {
            get { return appServerUri; }
        }

        public DiagnosticPacket DiagnosticPacket
        {
            get { return diagnosticPacket; }
            set { diagnosticPacket = value; }
        }

        public Guid CorrelationId
        {
            get { return correlationId; }
            set { correlationId = value; }
        }

        /// <summary>
        /// Converts an Xml representation of a trace packet to a trace packet.  Used when parsing a server trace file
        /// or when dealing with a server trace embedded in a returndata trace for a ReturnError.
        /// </summary>
        /// <param name="tracePacket">The Xml representation of a tracepacket</param>
        public static TracePacket ConvertTraceXmlToTracePacket(XmlElement tracePacket)
        {
            // No start time is read from the XML, so the current time fills this slot.
            var initialCallTime = DateTime.Now; //Do not care

            var parameters = new List<TracePacketElement>();
            // SelectSingleNode returns null for a missing node, so these four reads throw unless
            // returnType, businessObject, methodName and executionTime all appear somewhere
            // beneath the element.
            var returnObjectType = tracePacket.SelectSingleNode("descendant::returnType").InnerText;
            var blFullName = tracePacket.SelectSingleNode("descendant::businessObject").InnerText;
            var methodName = tracePacket.SelectSingleNode("descendant::methodName").InnerText;
            // double.Parse uses the current culture, so the text must use that culture's decimal
            // separator.
            var executionTime = double.Parse(tracePacket.SelectSingleNode("descendant::executionTime").InnerText);

            var correlationIdNode = tracePacket.SelectSingleNode("descendant::correlationId");
            // Only correlationId is optional: when absent the packet gets Guid.Empty, while a
            // present but malformed value makes Guid.Parse throw.
            var correlationId = correlationIdNode == null ? Guid.Empty : Guid.Parse(correlationIdNode.InnerText);

            var parametersNode = tracePacket.SelectSingleNode("descendant::parameters");
            // A missing parameters node leaves the parameter list empty instead of failing.
            if (parametersNode != null)
            {
                foreach (XmlNode node in parametersNode.ChildNodes)
                {
                    // Each child must carry name and type attributes; if either is missing the
                    // indexer gives null and reading Value throws.
                    var paramName = node.Attributes["name"].Value;
                    var paramType = node.Attributes["type"].Value;
                    // InnerXml is the default value, so dataset types keep the full markup that
                    // DataSet.ReadXml needs.
                    var tempValue = node.InnerXml;
                    // For any type name without "dataset" in any casing, the first CDATA child, if
                    // there is one, replaces that default so its raw text is parsed without
                    // markup.
                    if (paramType.IndexOf("dataset", StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode is XmlCDataSection)
                            {
                                tempValue = ((XmlCDataSection)childNode).Data;
                                break;
                            }
                        }
                    }

                    object paramValue = ParseParameterValue(paramType, tempValue);
                    // The io type is not read from the XML and is set to an empty string.
                    TracePacketElement parameter = new TracePacketElement(paramName, paramType, string.Empty, paramValue);
                    parameters.Add(parameter);
                }
            }

            // Uses the constructor without return values, so the result has null ReturnValues and
            // empty ServerTrace and AppServerUri.
            TracePacket newTracePacket = new TracePacket(blFullName, methodName, initialCallTime, executionTime, parameters, returnObjectType, correlationId);

            return newTracePacket;
        }

        /// <summary>
        /// Parses the type of the Xml element to correctly transform the object to its real type
        /// </summary>
        /// <param name="dataType">The data type being referenced </param>
        /// <param name="tempValue">The actual value </param>
        /// <returns>The properly typed object passed.</returns>
        public static object ParseParameterValue(string dataType, string tempValue)
        {
            object paramValue = null;

            // Type names are compared exactly and case-sensitively; a name not listed and not
            // containing "dataset" in any casing returns null.
            switch (dataType)
            {
                case "System.Byte":
                    // For the numeric cases, empty text gives a zero of the matching type instead
                    // of a parse error, while non-empty text is parsed with the current culture
                    // and throws on bad input.
                    paramValue = tempValue.Length > 0 ? byte.Parse(tempValue) : (byte)0;
                    break;
                case "System.Char":
                    // Empty text here gives the digit character '0', not the null character.
                    paramValue = tempValue.Length > 0 ? char.Parse(tempValue) : '0';
                    break;
                case "System.Boolean":
                    paramValue = tempValue.Length > 0 ? bool.Parse(tempValue) : false;
                    break;
                case "System.Sbyte":
                    paramValue = tempValue.Length > 0 ? sbyte.Parse(tempValue) : (sbyte)0;
                    break;
                case "System.Int16":
                    paramValue = tempValue.Length > 0 ? short.Parse(tempValue) : (short)0;
                    break;
                case "System.Uint16":
                    paramValue = tempValue.Length > 0 ? ushort.Parse(tempValue) : (ushort)0;
                    break;
                case "System.Int32":
                    paramValue = tempValue.Length > 0 ? int.Parse(tempValue) : 0;
                    break;
                case "System.Uint32":
                    paramValue = tempValue.Length > 0 ? uint.Parse(tempValue) : (uint)0;
                    break;
                case "System.Single":
                    // The conditional takes the type of the parsed branch, float here and likewise
                    // double, decimal or long below, so the literal 0 still boxes as a zero of
                    // that type rather than an int.
                    paramValue = tempValue.Length > 0 ? float.Parse(tempValue) : 0;
                    break;
                case "System.Double":
                    paramValue = tempValue.Length > 0 ? double.Parse(tempValue) : 0;
                    break;
                case "System.Decimal":
                    paramValue = tempValue.Length > 0 ? decimal.Parse(tempValue) : 0;
                    break;
                case "System.Int64":
                    paramValue = tempValue.Length > 0 ? long.Parse(tempValue) : 0;
                    break;
                case "System.Uint64":
                    paramValue = tempValue.Length > 0 ? ulong.Parse(tempValue) : (ulong)0;
                    break;
                case "System.String":
                    // Only &gt; and &lt; are decoded; other entities stay as they are.
                    paramValue = tempValue.Replace("&gt;", ">").Replace("&lt;", "<");
                    break;
                case "System.DateTime":
                    // Empty text gives the current time instead of a zero value.
                    paramValue = tempValue.Length > 0 ? DateTime.Parse(tempValue) : DateTime.Now;
                    break;
                case "System.Void":
                    // Void leaves paramValue null.
                    break;
                default:
                    // Any other name containing "dataset" in any casing is loaded as DataSet XML,
                    // so the text must be XML that DataSet.ReadXml can read.
                    if (dataType.IndexOf("dataset", StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        var dataSet = new DataSet();
                        using (TextReader tr = new StringReader(tempValue))
                        {
                            dataSet.ReadXml(tr);
                        }
                        paramValue = dataSet;
                    }

                    break;

            }
            return paramValue;
        }
    }

    #region TracePacketElement

    /// <summary>
    /// Provides tracing information about a specific param
    /// </summary>
    public struct TracePacketElement
    {
        /// <summary>
        /// Name, data type and io type are fixed at construction and only the value can be
        /// replaced; as this is a struct, setting ParamValue on a copy does not change an element
        /// held in a list.
        /// </summary>
        private readonly string paramDataType;
        private readonly string paramIoType;
        private readonly string paramName;
        private object paramValue;

        public TracePacketElement(string name, string dataType, string ioType, object initialValue)
        {
            paramName = name;
            paramDataType = dataType;
            paramIoType = ioType;
            paramValue = initialValue;
        }

        public string ParamDataType
        {
            get { return paramDataType; }
        }

        public string ParamIoType
        {
            get { return paramIoType; }
        }

        public string ParamName
        {
            get { return paramName; }
        }

        public object ParamValue
        {
            get { return paramValue; }
            set { paramValue = value; }
        }
    }

    #endregion TracePacketElement
}
