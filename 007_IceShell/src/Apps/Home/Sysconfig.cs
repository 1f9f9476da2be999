/*
 * Serializable root configuration whose only member nests the EddAppConfig addresses.
 */
using System.Runtime.Serialization;

namespace IceShell.Apps.Home
{
    [DataContract]
    public class Sysconfig
    {
        [DataMember]
        public EddAppConfig eddAppConfig { get; set; }
    }
}
