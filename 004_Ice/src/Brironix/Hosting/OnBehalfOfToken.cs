/*
 * Call header naming the user a call is made for; Username is serialized first, and AccountType is
 * left out of the message when it is null.
 */
using System.Runtime.Serialization;

namespace Brironix.Hosting
{
    [DataContract]
    public class OnBehalfOfToken : Brironix.ServiceModel.Headers.ICallHeader
    {
        public string Name { get { return @"OnBehalfOfToken"; } }
        public string Namespace { get { return @"urn:epic:headers:OnBehalfOfToken"; } }

        [DataMember(Order = 0)]
        public string Username { get; set; }

        [DataMember(Order = 1, IsRequired = false, EmitDefaultValue = false)]
        public string AccountType { get; set; }
    }
}
