/*
 * Call header carrying a claimed license type, stored as a hyphenated GUID string, and a session
 * GUID.
 */
using Brironix.ServiceModel.Headers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Brironix.Hosting
{
    [DataContract]
    public class License : ICallHeader
    {
        public License()
        {

        }

        public License(Guid licenseType)
        {
            Claimedlicense = licenseType.ToString("D");
        }

        public string Name { get { return @"License"; } }
        public string Namespace { get { return @"urn:epic:headers:License"; } }

        /// <summary>
        /// Returns the License from headers. If it is missing or its SessionID is Guid.Empty, it is
        /// stamped with sessionId and put back by removing and re-adding it. A header that already
        /// has a session keeps it and sessionId is ignored, and a newly created header has no
        /// claimed license.
        /// </summary>
        public static License SetSessionOnLicenseHeader(KeyedCollection<Type, ICallHeader> headers, Guid sessionId)
        {
            var lh = headers.Find<License>();
            if (lh == null || lh.SessionID.Equals(Guid.Empty))
            {
                if(lh != null)
                    headers.Remove(lh);
                else
                    lh = new Hosting.License();

                lh.SessionID = sessionId;
                headers.Add(lh);
            }

            return lh;
        }

        [DataMember]
        public string Claimedlicense { get; internal set; }
        [DataMember]
        public Guid SessionID { get; set; }
    }
}
