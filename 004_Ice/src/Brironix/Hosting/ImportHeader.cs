/*
 * Call header carrying a list of string-keyed values; only Properties is a data member, so Name
 * and Namespace come from the constants rather than from the message.
 */
namespace Brironix.Hosting
{
    using Brironix.ServiceModel.Headers;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class ImportHeader : ICallHeader
    {
        public const string ImportHeaderName = "ImportHeader";
        public const string ImportHeaderNamespace = "urn:epic:headers:ImportHeader";
        public string Name { get { return ImportHeaderName; } }
        public string Namespace { get { return ImportHeaderNamespace; } }
        [DataMember()]
        public IEnumerable<KeyValuePair<string, object>> Properties { get; set; }
    }
}
