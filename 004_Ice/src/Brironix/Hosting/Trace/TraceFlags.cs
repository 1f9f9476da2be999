/*
 * Call header carrying a list of trace flag strings; the constructor starts it empty, and the
 * private setter lets the data contract serializer fill it.
 */
using Brironix.ServiceModel.Headers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brironix.Hosting.Trace
{
    [DataContract]
    public class TraceFlags : ICallHeader
    {
        public TraceFlags()
        {
            FlagList = new List<string>();
        }
        public string Name { get { return @"TraceFlags"; } }
        public string Namespace { get { return @"urn:epic:headers:TraceFlags"; } }
        [DataMember]
        public List<string> FlagList { get; private set; }
    }
}
