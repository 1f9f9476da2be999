using System.ServiceModel;

namespace Brironix.ServiceModel.Headers
{
    /// <summary>
    /// Describes a call header interface, used by a call header handler to
    /// declares namespace and name of an header it can dispatch
    /// </summary>
    public interface ICallHeader
    {
        /// <summary>
        /// Gets the header name that handler can dispatch
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Gets the namespace of the eader name that handler can dispatch
        /// </summary>
        string Namespace { get; }

    }
}
