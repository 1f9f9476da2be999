using System.Runtime.Serialization;
using Ice.Tablesets;
using Brironix.ServiceModel.Headers;

namespace Ice.Bpm
{
    #region ContextHeader

    /// <summary>
    /// Call header that carries a Context tableset with a service call. Context is created on
    /// construction, so callers can fill it without a null check unless it is set to null.
    /// </summary>
    [DataContract]
    public class ContextHeader : ICallHeader
    {
        /// <summary>
        /// Gets the SOAP header name that is mapped to this object.
        /// </summary>
        public string Name { get { return "ContextHeader"; } }

        /// <summary>
        /// Gets the SOAP header namespace that applies to this object. 
        /// </summary>
        public string Namespace { get { return "urn:epic:headers:ContextHeader"; } }

        /// <summary>
        /// Object holding the Context tableset available in a Context header.
        /// </summary>
        [DataMember]
        public ContextTableset Context { get; set; } = new ContextTableset();
    }

    #endregion ContextHeader
}
