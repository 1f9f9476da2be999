/*
 * Exposes three operations of the DMT service contract as plain methods. Each wraps its contract
 * call in a lambda and passes it, with the operation's name and a return-type string, to the
 * inherited Call, which runs it through CallOperation.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Brironix.DMT.Lib.Contracts;

namespace Brironix.DMT.Lib.Proxy
{
    /// <summary>
    /// Client of the application server's DMT service.
    /// </summary>
    public class DMTImpl : DMTImplBase<DMTSvcContract>
    {
        public DMTImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
            : base(address, binding, credentials, useCachedChannel)
        {
        }

        public bool IsSecurityManager()
        {
            return this.Call("IsSecurityManager", "System.Boolean", svc => svc.IsSecurityManager());
        }

        public string[] GetMenusWithoutAccess(string[] menuIDs)
        {
            // menuIDs is captured by the lambda, so the contract call gets this same array when
            // CallOperation invokes it.
            return this.Call("GetMenusWithoutAccess", "System.String[]", svc => svc.GetMenusWithoutAccess(menuIDs));
        }

        public BAQResultPage ExecuteBAQ(string queryID, int pageSize, int absolutePage)
        {
            return this.Call("ExecuteBAQ", "BAQResultPage", svc => svc.ExecuteBAQ(queryID, pageSize, absolutePage));
        }
    }
}
