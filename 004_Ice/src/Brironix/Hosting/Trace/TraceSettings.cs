/*
 * Call header carrying a trace Category and a Level, both serialized; Name and Namespace identify
 * the header.
 */
using System.Runtime.Serialization;

using Brironix.ServiceModel.Headers;

namespace Brironix.Hosting.Trace
{
    [DataContract]
    public class TraceSettings : ICallHeader
    {
        public string Name { get { return @"TraceSettings"; } }
        public string Namespace { get { return @"urn:epic:headers:TraceSettings"; } }
        [DataMember]
        public Category TraceCategorySetting { get; set; }
        [DataMember]
        public Level TraceLevelSetting { get; set; }
    }
}
