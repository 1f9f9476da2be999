/*
 * Call header carrying a session GUID and a user ID, both serialized; Name and Namespace identify
 * the header and are not data members.
 */
using System;
using System.Runtime.Serialization;

namespace Brironix.Hosting
{
    [DataContract]
    public class SessionInfo : Brironix.ServiceModel.Headers.ICallHeader
    {
        public string Name { get { return @"SessionInfo"; } }
        public string Namespace { get { return @"urn:epic:headers:SessionInfo"; } }

        [DataMember]
        public Guid SessionID { get; set; }
        [DataMember]
        public string UserID { get; set; }
    }
}
