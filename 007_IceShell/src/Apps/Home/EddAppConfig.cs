/*
 * Serializable pair of service address strings, one for REST and one for OData, nested in
 * Sysconfig.
 */
using System.Runtime.Serialization;

namespace IceShell.Apps.Home
{
    [DataContract]
    public class EddAppConfig
    {
        [DataMember]
        public string restUri {get; set;}
        [DataMember]
        public string odataUri {get; set;}
    }
}
