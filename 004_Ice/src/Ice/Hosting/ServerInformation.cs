/*
 * Carries a hosting type and a production flag, both fixed at construction. It supports
 * serialization by writing and reading them under the keys "HostingType" and "IsProduction".
 */
using System;
using System.Runtime.Serialization;

namespace Ice.Hosting
{
    [Serializable]
    public class ServerInformation : IServerInformation, ISerializable
    {
        public HostingType HostingType { get; }

        public bool IsProduction { get; }

        public ServerInformation(HostingType hostingType, bool isProduction = false)
        {
            HostingType = hostingType;
            IsProduction = isProduction;
        }

        /// <summary>
        /// This deserialization constructor must use the same keys as GetObjectData, because
        /// SerializationInfo throws when a requested key is missing.
        /// </summary>
        public ServerInformation(SerializationInfo info, StreamingContext context)
        {
            HostingType = (HostingType)info.GetValue("HostingType", typeof(HostingType));
            IsProduction = info.GetBoolean("IsProduction");
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("HostingType", HostingType);
            info.AddValue("IsProduction", IsProduction);
        }
    }
}
